/*
 * A pooled UI row for one mission, showing its title, progress text and fill, a button driven by
 * status, and reward icons. SetInfo fills the row and stores the status, id and link target that
 * OnClick reads later. The click handler is wired once in Awake. With status 1, a click calls
 * Mission_Complete; on success the row reloads the mission list, which redraws the Mission panel's
 * current tab, and shows the rewards received. Reset returns the reward icons to the pool and
 * clears the button sprite so the row can be reused.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;

public class MissionObj : MonoBehaviour, IReset
{
    public const string BUTTONGO = "patron_saint_button_yellow";
    public const string BUTTONRECIVE = "patron_saint_button_red";
    public const string MISSIONREWARD = "MissionReward";

    public Text title_Text;
    public Text progress_Text;

    public GameObject reward_Obj;

    public GameObject confirm_Btn;
    public Text confirm_Text;

    public Image progress_Filled;
    public Image progress_Bar;
    
    public GameObject red_Point;
    /// <summary>
    /// Holds the reward icons spawned from reward_Obj under the pool key MISSIONREWARD. They are
    /// despawned on Reset and at the start of each SetInfo, so icons from an earlier mission never
    /// pile up.
    /// </summary>
    List<GameObject> rewardlist = new List<GameObject>();

    string mission_id;
    /// <summary>
    /// Set by SetInfo. SetButtonStatus and OnClick both switch on it, so the two must agree on what
    /// 1, 2 and 3 mean.
    /// </summary>
    int nowStatus;
    string linkto;
    // Use this for initialization
    void Start()
    {
    }

    void Awake()
    {
        EventListener.Get(confirm_Btn).onClick = OnClick;
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Reset()
    {
        PoolManager.Instance.DespawnList(MISSIONREWARD, rewardlist);
        Utility.GetComponent<Image>(confirm_Btn, "Bg_Image").sprite = null;
    }
    public void SetInfo(CLASS.MissionInfo mInfo)
    {
        PoolManager.Instance.DespawnList(MISSIONREWARD, rewardlist);
        title_Text.text = mInfo.title;
        progress_Text.text = Localization.GetString("019000052") + mInfo.nowprogress + "/" + mInfo.maxprogress;
        // Gives a fill of 0.3 for nowprogress 3 and maxprogress 10.
        progress_Filled.fillAmount = Utility.LoadFloat(mInfo.nowprogress) / Utility.LoadFloat(mInfo.maxprogress);

        nowStatus = mInfo.status;
        // This must run after nowStatus is assigned, because SetButtonStatus reads it.
        SetButtonStatus();
        linkto = mInfo.link_to;
        mission_id = mInfo.id;
        foreach (CLASS.ItemInfo item in mInfo.itemarray)
        {
            GameObject rewardItem = PoolManager.Instance.SpawnInList(MISSIONREWARD, reward_Obj, rewardlist);
            rewardItem.GetComponent<Item_OneSlot2>().SetInfo(item.id, item.count, item.type,null);
            rewardItem.SetActive(true);
        }
    }

    void SetButtonStatus()
    {
        // Hidden first so that only status 1 shows the red dot.
        red_Point.SetActive(false);
        switch (nowStatus)
        {
            case 1:
                confirm_Btn.SetActive(true);
                confirm_Text.text = Localization.GetString("005000026");
                Utility.GetComponent<Image>(confirm_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(BUTTONGO);
                red_Point.SetActive(true);
                break;
            case 2:
                confirm_Text.text = Localization.GetString("016000008");
                Utility.GetComponent<Image>(confirm_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(BUTTONGO);
                // Text and sprite are set, but the button itself is hidden for this status.
                confirm_Btn.SetActive(false);
                break;
            case 3:
                confirm_Btn.SetActive(true);
                confirm_Text.text = Localization.GetString("019000053");
                Utility.GetComponent<Image>(confirm_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(BUTTONRECIVE);
                break;
        }
    }
    void OnClick(GameObject mbtn)
    {
        switch (nowStatus)
        {
            case 1:
                AudioManager.Instance.PlayEffect("sys_ui_su02");
                GameAPI.Instance.Mission_Complete(mission_id, OnMission_Complete, true);
                // The dot is hidden as soon as the request is sent, before any reply.
                red_Point.SetActive(false);
                break;
            case 2:
                AudioManager.Instance.PlayEffect("sys_ui_con02");
                PanelManager.Instance.ShowToastMessage("前往 ＝＝>（之後做）" + linkto,1);
                break;
            case 3:
                break;
        }
    }

    void OnMission_Complete(bool isSuccess, int errorCode, object obj)
    {
        if (isSuccess)
        {
            API.EventLog("Mission", new string[] { "1", "1" });
            // The list is reloaded first; the reward popup then reads the response cached for the
            // completed call.
            GameAPI.Instance.Mission_List(OnMission_List, true);

            APIClass.Mission_Complete.Receive_List[] reward = GameAPI.Instance.GetMission_Complete().receive_list;
            CLASS.ItemInfo[] temp = new CLASS.ItemInfo[GameAPI.Instance.GetMission_Complete().receive_list.Length];
            for (int i = 0; i < GameAPI.Instance.GetMission_Complete().receive_list.Length; i++)
            {
                // Each received reward becomes an ItemInfo, with reward_type cast to
                // ItemOneSlotType.
                temp[i] = new CLASS.ItemInfo(reward[i].reward_id, (ENUM.ItemOneSlotType)reward[i].reward_type, reward[i].quantity, reward[i].reward_lv);
            }
            GameManager.Instance.ShowCommonObtain(temp, true);
        }
        else
        {
            // The error code is looked up as a localization key for the message body.
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
        }
    }

    void OnMission_List(bool isSuccess, int errorCode, object obj)
    {
        if (isSuccess)
        {
            // Calling ChangeTab with the panel's own nowType redraws the tab already shown using
            // the refreshed list.
            PanelManager.Instance.GetPanelScript<Mission_Main>(ENUM.GamePanelType.Mission, ENUM.PanelType.Main).ChangeTab(PanelManager.Instance.GetPanelScript <Mission_Main>(ENUM.GamePanelType.Mission, ENUM.PanelType.Main).nowType);
        }
        else
        {
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
        }
    }
}
