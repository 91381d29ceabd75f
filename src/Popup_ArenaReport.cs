/*
 * Shows a popup that lists the player's recent arena battles. In() requests the realtime ranking
 * data; on success it fills one pooled row per entry and then opens the panel, and on failure it
 * shows an error message. Each row shows the opponent's name, team power, rank, leader portrait
 * and a win or lose badge with a coloured gradient. OnOut clears the row images and returns the
 * rows to the pool. The scroll rect and slider mirror each other inversely, as in the bag panel.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Popup_ArenaReport : GamePanel
{
	public GameObject closeBtnObj;
	public GameObject reportObj;
	public Text titleText;
	public ScrollRect scrollRect;
	public Slider slider;

    private const string WIN_SPRITE_NAME = "common_icon_winner";
    private const string LOSE_SPRITE_NAME = "common_icon_fail";
    private readonly string REPORT_OBJ_TAG = "REPORT_OBJ_TAG";
    private List<GameObject> m_ReportObjList = new List<GameObject>();

    /// <summary>
    /// The values are compared with the server's integer battle_result, where Lose is 0 and Win is
    /// 1.
    /// </summary>
    private enum BattleResult
    {
        Lose, 
        Win, 
    }

    /// <summary>
    /// Top and bottom colours for the result text gradient, one pair for wins and one for losses.
    /// </summary>
    private Color winColorStart = Utility.HexToColor("ff7d02ff");
    private Color winColorEnd = Utility.HexToColor("ffff00ff");
    private Color loseColorStart = Utility.HexToColor("a7a7a7ff");
    private Color loseColorEnd = Utility.HexToColor("f8f8ff");

	private void Awake()
	{
        RegisterBtnsEvent();
        SetUILocalizationLabel();
	}

    public override void In()
    {
        // base.In() is called only after the rows are built, so the popup opens fully populated.
        // On failure the panel is never opened, and the error code's string form is used as the
        // localization key for the message body.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Ranking_Realtime_Dojo((isSuccess, errorCode, userData) => {
            if (isSuccess)
            {
                CreateReportAndSetInfo();

                base.In();
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
            }
        }, true, null);        
    }

    protected override void OnOut()
    {
        // Sprite and texture references are cleared before the rows go back to the pool, so reused
        // rows don't show stale portraits or badges.
        foreach (GameObject report in m_ReportObjList)
        {
            report.GetComponent<Image>("Result/Image").sprite = null;
            report.GetComponent<RawImage>("Character/CharHead_RawImage").texture = null;
        }

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(REPORT_OBJ_TAG, m_ReportObjList);
    }

    protected override void OnIn()
    {
        // Each time the popup opens, the list is reset to the top.
        scrollRect.verticalNormalizedPosition = 1f;
    }		

	private void RegisterBtnsEvent()
	{
        EventListener.Get(closeBtnObj).onClick = OnClickFunction;
        scrollRect.onValueChanged.AddListener((value) =>
        {
            ChangeScrollPos();
        });
        slider.onValueChanged.AddListener((value) =>
        {
            ChangeSliderPos();
        });
	}

    public void ChangeScrollPos()
    {
        // The slider is the inverse of the scroll position: 1 (top) maps to slider value 0.
        slider.value = 1f - scrollRect.verticalNormalizedPosition;
    }

    public void ChangeSliderPos()
    {
        scrollRect.verticalNormalizedPosition = 1f - slider.value;
    }

	private void SetUILocalizationLabel()
	{
		titleText.text = Localization.GetString("025000008");
        // These labels are written on the reportObj template itself in Awake, before any row is
        // spawned from it.
        reportObj.GetComponent<Text>("Power/Title_Text").text = Localization.GetString("036000033");
        reportObj.GetComponent<Text>("Rank/Title_Text").text = Localization.GetString("025000033");
	}

	public void OnClickFunction(GameObject clickedObj)
	{
		if (clickedObj == closeBtnObj)
		{
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.ArenaReport);
			return;
		}
	}

    private void CreateReportAndSetInfo()
    {
        List<APIClass.Player_Ranking_Realtime_Dojo.Dojo_List_Data> reportInfos = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Ranking_Realtime_Dojo().dojo_list_data;

        foreach (var reportInfo in reportInfos)
        {
            GameObject report = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(REPORT_OBJ_TAG, reportObj, m_ReportObjList);
            // Each row is named after the entry's uid.
            report.name = reportInfo.uid;
            report.GetComponent<Text>("PlayerName/Text").text = MonoBehaviourSingleton<DataManager>.Instance.GetNickName(reportInfo.nickname);
            report.GetComponent<Text>("Power/Value_Text").text = reportInfo.team_power.ToString();
            report.GetComponent<Text>("Rank/Value_Text").text = (reportInfo.rank).ToString();
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacterHead(reportInfo.leader_unit.unit_id, report.GetComponent<RawImage>("Character/CharHead_RawImage"), false, null);

            // Only battle_result equal to Win (1) is treated as a win; any other value gets the
            // lose sprite, text and colours.
            if (reportInfo.battle_result == (int)BattleResult.Win)
            {
                report.GetComponent<Image>("Result/Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(WIN_SPRITE_NAME);
                report.GetComponent<Text>("Result/Text").text = Localization.GetString("025000011");
                report.GetComponent<TextGradient>("Result/Text").topColor = winColorStart;
                report.GetComponent<TextGradient>("Result/Text").bottomColor = winColorEnd;
            }
            else
            {
                report.GetComponent<Image>("Result/Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(LOSE_SPRITE_NAME);
                report.GetComponent<Text>("Result/Text").text = Localization.GetString("025000010");
                report.GetComponent<TextGradient>("Result/Text").topColor = loseColorStart;
                report.GetComponent<TextGradient>("Result/Text").bottomColor = loseColorEnd;
            }
            report.SetActive(true);
        }     
    }
}
