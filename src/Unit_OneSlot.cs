/*
 * One entry in a unit selection list, showing a unit's name, power, icon and a select button.
 * SetInfo stores the unit id, mode and callback, fills the display, and styles the button for the
 * given SelectType. It then sets the "in use" overlay by asking the SelectUnit popup whether the
 * unit is in the party. The overlay has two states: hidden at scale 1.5 with alpha 0, and shown at
 * scale 0.75 with alpha 1. UseAnimation animates between these states, and OnDisable restores the
 * hidden state. A click plays a sound and passes the unit id to the stored callback.
 */
using APIClass;
using CodeStage.AntiCheat.ObscuredTypes;
using DG.Tweening;
using ENUM;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Unit_OneSlot : MonoBehaviour,IReset{
	public GameObject leaderIcon_obj;
	public GameObject select_btn;
	public CharacterFrame UnitIcon_image;
	public Image use_image;
	public Image bounsEffect_image;
	public Text name_text;
	public Text power_text;
    /// <summary>
    /// Satisfies IReset with no work; all visual resetting happens in OnDisable.
    /// </summary>
    public void Reset() { }
	ENUM.SelectType selectMode;
	System.Action<int> buttonAction;
	int unitId;
	int nowpartyIndex = 1;
	Sequence useSequence;
	/// <summary>
	/// Hex outline colors. Index 0 goes with blue buttons, index 1 with red buttons, and index 3
	/// with the exploring state.
	/// </summary>
	string[] outLine_colors = { "1F4C74FF", "6D2319FF", "134610FF","000000FF" };

	/// <summary>
	/// Restores the default look when the row is disabled. This clears the bonus effect, button
	/// colors, the gray material and the use overlay, so a reused row starts clean.
	/// </summary>
	void OnDisable()
	{
		bounsEffect_image.gameObject.SetActive(false);
		select_btn.GetComponent<UnityEngine.UI.Text>("Btn_Text").color = Color.white;
		select_btn.GetComponent<Image>("Bg_Image").color = Color.white;
		select_btn.GetComponent<Image>("Bg_Image").material = null;
		use_image.transform.localScale = new Vector3(1.5f, 1.5f, 1);
		use_image.color = new Color(1,1,1,0);
	}
	

	void Start()
	{
		// Subscribed once, in Start, so the click handler is attached a single time for the
		// object's lifetime.
		EventListenerScroll.Get(select_btn).onClick += OnClickFunction;
	}
	
	
	/// <summary>
	/// 設定
	/// </summary>
	/// <param name="unit_id"></param>
	/// <param name="_type">隊伍類型</param>
	public void SetInfo(int unit_id ,int partyIndex, SelectType _type, System.Action<int> action = null)
	{
		unitId = unit_id;
		selectMode = _type;
		nowpartyIndex = partyIndex;
		// A null action keeps the earlier callback. A reused row therefore still calls its
		// previous handler, and OnClickFunction calls buttonAction without a check.
		if(action != null)
		{
			buttonAction = action;	
		}

		SetUnitInfo();	
		// Types not listed here get only the unit info and the use overlay, with no button
		// styling.
		switch(_type)
		{
			case SelectType.Leader:
				SetLeader(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.leader_unit);
				break;
			case SelectType.SPParty:
			case SelectType.PvP:
			case SelectType.PvPDef:
			case SelectType.Cave:
				SetEffect();	
				SetPartyUnit();
				break;
			case SelectType.Explore:
				SetExploreUnit(unitId.ToString());
				break;
		}
		SetUse(unitId);
	}

	void SetUnitInfo()
	{
		var unitData = MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(unitId.ToString());
		name_text.text = Localization.GetString((unitData.name).ToString());
		GetUnitPower();
		UnitIcon_image.SetInfo(unitId.ToString());
	}

	void SetEffect(){
		if (selectMode == SelectType.SPParty)
		{
			// The bonus highlight applies only when the SPStage main panel reports a Challenge
			// stage.
			bool isChallenge = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SPStage_Main>(GamePanelType.SPStage, PanelType.Main).GetStageType() == StageType.Challenge ? true : false;
			//高強度挑戰關卡界面
			if (isChallenge)
			{
				// Scans the dungeon stage list. The effect is hidden for each non-matching stage
				// and shown on the first stage whose boss_tag_img equals this unit's id. An empty
				// list leaves the effect as it was.
				for (int i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().stage_list.Count; i++)
				{
					if (MonoBehaviourSingleton<GameAPI>.Instance.GetDungeon_List().stage_list.GetDataByIndex(i).boss_tag_img == (ObscuredString)unitId.ToString())
					{
						ShowBounsEffect();
						break;
					}
					else
					{
						bounsEffect_image.gameObject.SetActive(false);
					}
				}
			}
		}
	}

	public void SetUse(int id){
		// CheckUnitInParty returning -1 means the unit is not in the party; any other value shows
		// the overlay as used.
		if (MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SelectUnit>(PopPanelType.SelectUnit).CheckUnitInParty(id) != -1)
		{
			use_image.transform.localScale = new Vector3(.75f, .75f, 1);
			use_image.color = new Color(1, 1, 1, 1);
		}
		else
		{
			use_image.transform.localScale = new Vector3(1.5f, 1.5f, 1);
			use_image.color = new Color(1, 1, 1, 0);
		}
	}
	/// <summary>
	/// An id of 0 completes the current sequence and forces the hidden state. Any other id builds a
	/// new sequence: it resets to hidden, then scales to 0.75 and fades to full alpha together over
	/// 0.5 seconds.
	/// </summary>
	public void UseAnimation(int unitID)
	{
		if(unitID == 0)
		{
			useSequence.Complete();
			use_image.transform.localScale = new Vector3(1.5f, 1.5f, 1);
			use_image.color = new Color(1, 1, 1, 0);
		}
		else
		{
			useSequence = DOTween.Sequence();
			useSequence
				.PrependCallback(delegate () {
					use_image.transform.localScale = new Vector3(1.5f, 1.5f, 1);
					use_image.color = new Color(1,1,1,0);
				})
				.Append(use_image.GetComponent<RectTransform>().DOScale(new Vector3(.75f,.75f,1),.5f).SetEase(Ease.InExpo))
				.Join(use_image.DOColor(new Color(1,1,1,1),.5f).SetEase(Ease.InExpo))
				;
		}
	}

	void ShowBounsEffect(){
		bounsEffect_image.gameObject.SetActive(true);
		Sequence allSq = DOTween.Sequence();
		// SetLoops(-1, Yoyo) makes the pulse between full and half alpha repeat without end.
		allSq.Append(bounsEffect_image.DOColor(new Color(1, 1, 1, 0.5f), 0.5f)).SetLoops(-1, LoopType.Yoyo);
	}

	/// <summary>
	/// 戰力
	/// </summary>
	void GetUnitPower()
	{
		string srt_TWhp = Localization.GetString("010000062");//戰力
		Player_Unit.Unit_Data unitData = MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(unitId.ToString());
		// Power is computed from the unit's stored data converted by CharacterStatManager. It is
		// shown directly after the localized label, with no separator.
		var power = MonoBehaviourSingleton<CharacterStatManager>.Instance.Power(MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(unitId.ToString(),unitData));
		power_text.text = srt_TWhp + power;
	}

	/// <summary>
	/// 設置隊長鈕
	/// </summary>
	public void SetLeader(string leader_id){
		// The leader id arrives as a string, so it is compared with the unit id converted to a
		// string.
		if(leader_id == unitId.ToString())
		{
			SetButtonUI(CONST.COMMON_BUTTON_BLUE_TYPE_TWO, Localization.GetString("026000051"),outLine_colors[0]);
		}
		else
		{
			SetButtonUI(CONST.COMMON_BUTTON_RED_TYPE_TWO, Localization.GetString("026000052"), outLine_colors[1]);
		}

		leaderIcon_obj.SetActive(leader_id == unitId.ToString());
	}

	/// <summary>
	/// 設定探索中女神的ＵＩ
	/// </summary>
	public void SetExploreUnit(string unit_id)
	{
		//如果在探索中 顯示探索中  Material_"Gray.mat"
		if (MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SelectUnit>(ENUM.PopPanelType.SelectUnit).CheckIsExploring(int.Parse(unit_id)))
		{
			SetButtonUI(CONST.COMMON_BUTTON_BLUE_TYPE_TWO, Localization.GetString("034000018"), outLine_colors[3], "b4fc07", Resources.Load("Materials/Gray") as Material);
		}
		//如果已有被選取  顯示選擇
		else if (MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SelectUnit>(ENUM.PopPanelType.SelectUnit).CheckUnitInParty(int.Parse(unit_id)) != -1)
		{
			SetButtonUI(CONST.COMMON_BUTTON_BLUE_TYPE_TWO, Localization.GetString("026000045"), outLine_colors[0]);
		}
		//如果未被選取  顯示替換
		else
		{
			SetButtonUI(CONST.COMMON_BUTTON_RED_TYPE_TWO, Localization.GetString("026000046"), outLine_colors[1]);
		}
	}

	/// <summary>
	/// 設定隊伍
	/// </summary>
	public void SetPartyUnit()
	{
		//如果已有被選取  顯示選擇
		if (MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_SelectUnit>(ENUM.PopPanelType.SelectUnit).CheckUnitInParty(unitId) != -1)
		{
			SetButtonUI(CONST.COMMON_BUTTON_BLUE_TYPE_TWO, Localization.GetString("026000045"), outLine_colors[0]);
		}
		//如果未被選取  顯示替換
		else
		{
			SetButtonUI(CONST.COMMON_BUTTON_RED_TYPE_TWO, Localization.GetString("026000046"), outLine_colors[1]);
		}
	}

	/// <summary>
	/// The material is assigned on every call. Callers that pass no material therefore clear a gray
	/// material left from an earlier exploring state. The text color defaults to opaque white.
	/// </summary>
	void SetButtonUI(string btnBg, string btnText,string outLineColor, string textColor = "FFFFFFFF" , Material btnMat = null)
	{
		select_btn.GetComponent<Image>("Bg_Image").material = btnMat;
		select_btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(btnBg);
		select_btn.GetComponent<UnityEngine.UI.Text>("Btn_Text").text = btnText;
		select_btn.GetComponent<UnityEngine.UI.Text>("Btn_Text").color = Utility.HexToColor(textColor);
		select_btn.GetGameObject("Btn_Text").GetComponent<BetterOutline>().effectColor = Utility.HexToColor(outLineColor);
	}
	/// <summary>
	/// 選擇鈕
	/// </summary>
	public void OnClickFunction(GameObject btn)
	{
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
		buttonAction(unitId);
	}
}
