/*
 * Runs a panel that shows one character's six soul-weapon slots and their summed bonuses beside a
 * grid of the player's soul weapons, and lets the player equip, remove or combine the selected
 * weapon. In() queues the background, icons and character assets, then requests the weapon list;
 * only a successful reply fills in the character and calls base.In(). Picking a weapon stores it
 * in mFocusData, CheckStatus turns its holder and the character's free slots into focusStatus, and
 * SetButtonStatus shows the matching buttons. Equip and remove requests end in callbacks that
 * patch the cached list entry, rebuild the character view and grid, and reselect the weapon.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ElneRo;

public class SoulWeapon_Main : GamePanel
{
	public RawImage bg_RawImage;
	public RawImage character_RawImage;
	public Text characterName_Text;
	public int nowFocusCharacter;
	public GameObject alphaMask_Image;
	/// <summary>
	/// Slot boards, indexed by slot position. SetMainCharacterInfo indexes it with every position
	/// of GetUnitSoulWeaponData, so it needs at least that many entries.
	/// </summary>
	public GameObject[] soulWeaponBoard_Obj = new GameObject[6];
	public GameObject soulWeaponList_Obj;
	/// <summary>
	/// Pool key for grid entries. Spawning and despawning must use the same key so entries return
	/// to the right pool.
	/// </summary>
	public const string SOULWEAPONLISTOBJ = "soulWeaponList_Obj";

	/// <summary>
	/// Moved vertically by SetScorll to bring a grid row into view.
	/// </summary>
	public GameObject RootMove;
	public LayoutGroup mLayout;
	public GameObject remove_Btn;
	public GameObject equip_Btn;
	public GameObject combine_Btn;
	List<GameObject> soulWeaponList = new List<GameObject>();
	/// <summary>
	/// The selected weapon. CheckStatus, the click handlers and the equip callbacks all read it,
	/// and it stays unset until the first WeaponSelect call.
	/// </summary>
	public APIClass.Player_Get_Lng_List.Lng_Data mFocusData;
	public Text weaponName_Text;
	public GameObject nowEquipOn_Obj;
	public GameObject plusValue_Obj;
	/// <summary>
	/// Set by ReplaceMove and cleared by RefreshInfo and CloseReplaceMove; nothing in this class
	/// reads it.
	/// </summary>
	public bool inReplace;
	/// <summary>
	/// Number of cached weapon entries, refreshed after each grid rebuild.
	/// </summary>
	public int maxCount;
	public Text infoTitle_Text;
	public GameObject totalPlusValue_Obj;
	const string TOTALPLUSVALUEOBJ = "totalPlusValue_Obj";
	/// <summary>
	/// -1 means nothing is selected and hides all three action buttons. CheckStatus sets 0 to 4.
	/// </summary>
	public int focusStatus = -1;
	List<GameObject> totalPlusValueList = new List<GameObject>();

	public GameObject sort_Btn;
	public GameObject sortMask_Obj;
	/// <summary>
	/// Open/closed state of the sort list. OnClickSort flips it, and OnOut resets it to closed.
	/// </summary>
	bool isOpenSort;

	public GameObject sortlist_obj;
	public GameObject allSort_Btn;
	public GameObject lvSort_Btn;
	public GameObject helpBtnObj;

	/// <summary>
	/// Character image position, reapplied on every SetMainCharacterInfo so a moved image starts
	/// from the same place.
	/// </summary>
	Vector2 defaultPosi = new Vector2(-140, -170);


	/// <summary>
	/// Wires listeners and button captions. Remove, equip, combine, the mask and help all share
	/// OnClickFunction, which tells them apart by comparing references. The sort button and its
	/// mask share one toggle.
	/// </summary>
	void Start ()
	{
		EventListener.Get(remove_Btn).onClick = OnClickFunction;
		remove_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000007");
		EventListener.Get(equip_Btn).onClick = OnClickFunction;
		equip_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000006");
		EventListener.Get(combine_Btn).onClick = OnClickFunction;
		combine_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString ("030000009");
		infoTitle_Text.text = Localization.GetString ("030000025");
		allSort_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString ("020000001");
		lvSort_Btn.GetComponent<Text>("Btn_Text").text = Localization.GetString ("036000045");
		EventListener.Get (alphaMask_Image).onClick = OnClickFunction;
		EventListener.Get (sort_Btn).onClick = OnClickSort;
		EventListener.Get (sortMask_Obj).onClick = OnClickSort;
		EventListener.Get(allSort_Btn).onClick = OnClickSortBtn;
		EventListener.Get(lvSort_Btn).onClick = OnClickSortBtn;
		EventListener.Get(helpBtnObj).onClick = OnClickFunction;
	}

	void Update ()
	{
	}

	public override void In ()
	{
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("gacha_bg", bg_RawImage);
		// Queues the icon of every soul weapon in master data, looking up each item's icon by its
		// soul-weapon key.
		foreach (var item in MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().soul_weapon_data.data_Dict)
		{
			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().item_data.GetData(item.Key).icon_resource);
		}
		// Queues every owned unit's character asset so switching characters later doesn't wait on
		// loads.
		foreach (var item in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.data_Dict)
		{
			MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(item.Key);
		}
		// The callback runs after the queued loads. It starts the list request and resets the
		// detail area to the unselected state before any weapon can be picked.
		MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(()=>
			{
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Lng_List(OnGetLngList);
				weaponName_Text.text = string.Empty;
				nowEquipOn_Obj.SetActive(false);
				plusValue_Obj.SetActive(false);
				focusStatus = -1;
				SetButtonStatus();
			}
		);

	}

	/// <summary>
	/// Shows the character and finishes entering the panel only on success. On failure nothing is
	/// shown and base.In() is never reached.
	/// </summary>
	void OnGetLngList(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess)
		{
			SetMainCharacterInfo(nowFocusCharacter);
			base.In();
		}
	}

	/// <summary>
	/// Returns all pooled grid and bonus rows and drops the textures, so the next entry rebuilds
	/// from an empty state.
	/// </summary>
	protected override void OnOut ()
	{
		isOpenSort = false;
		character_RawImage.texture = null;
		bg_RawImage.texture = null;
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SOULWEAPONLISTOBJ, soulWeaponList);
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(TOTALPLUSVALUEOBJ, totalPlusValueList);
	}

	/// <summary>
	/// Builds the grid and scrolls to the top. Index 0 gives row 1, which SetScorll maps to y 0.
	/// </summary>
	protected override void OnIn ()
	{
		PopulateWeapon();
		SetScorll(0);
	}

	/// <summary>
	/// Takes the unit id as the first argument. It must be set before In(), because OnGetLngList
	/// reads nowFocusCharacter.
	/// </summary>
	public override void SetInfo (params object[] _data)
	{
		nowFocusCharacter = _data [0].LoadInt();
	}

	/// <summary>
	/// Hides the image until the character load callback shows it again, so the old character isn't
	/// shown in the meantime.
	/// </summary>
	public void SetMainCharacterInfo(int unit_id)
	{
		character_RawImage.gameObject.SetActive(false);
		nowFocusCharacter = unit_id;
		MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadCharacter(nowFocusCharacter.LoadString(), character_RawImage, false, ()=>
			{
				character_RawImage.gameObject.SetActive(true);
			});
		character_RawImage.GetComponent<RectTransform>().anchoredPosition = defaultPosi;
		MonoBehaviourSingleton<GameManager>.Instance.SetCharTexture(ENUM.CharDisplayType.wide, unit_id.ToString(), character_RawImage);
		// The display name is the localized character name plus a quality tag. The tag comes from
		// the unit's quality_lv and is appended only when StringCheck accepts it.
		string name = Localization.GetString(MonoBehaviourSingleton<DataManager>.Instance.GetCharacterData(nowFocusCharacter.LoadString()).name.ToString());
		string tag = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(nowFocusCharacter.LoadString()).quality_lv.ToString()).quality_tag;
		characterName_Text.text = name + (tag.StringCheck()?tag:string.Empty);
		// The name colour is looked up from the same quality entry's equip_frame, cast to
		// CharacterQuality and used as a key into CONST.characterQualityDic.
		Color color = CONST.characterQualityDic[(ENUM.CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(nowFocusCharacter.LoadString()).quality_lv.ToString()).equip_frame];
		characterName_Text.color = color;
		// Each slot gets one of three states. A filled slot shows its weapon. An empty slot below
		// lng_number shows as open. Any other slot shows as locked, with the user_lv read from
		// soul_weapon_number_data under its 1-based number. Example: with lng_number 3, an empty
		// slot i=4 is locked and uses key "5".
		for (int i = 0; i < MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulWeaponData(nowFocusCharacter).Length; i++) 
		{
			if (MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulWeaponData (nowFocusCharacter) [i] != null) {
				soulWeaponBoard_Obj [i].GetComponent<SoulWeaponBoard> ().SetInfo (true, 0, i+1, MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulWeaponData (nowFocusCharacter) [i]);
			} else {
				if (i < MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_number) {
					soulWeaponBoard_Obj [i].GetComponent<SoulWeaponBoard> ().SetInfo (true, 0, i+1, null);
				} else {
					soulWeaponBoard_Obj [i].GetComponent<SoulWeaponBoard> ().SetInfo (false, MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().soul_weapon_number_data.GetData((i+1).ToString()).user_lv, i+1, null);
				}
			}
		}
		// Clears the previous character's bonus rows before spawning new ones, otherwise rows
		// would build up on each switch.
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(TOTALPLUSVALUEOBJ, totalPlusValueList);
		// Spawns one row per entry of the unit's bonus data, showing its value_type and
		// value_addition.
		foreach (var item in MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulWeaponValueData(nowFocusCharacter).Keys) 
		{
			GameObject game = 
				MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(TOTALPLUSVALUEOBJ, totalPlusValue_Obj, totalPlusValueList);
			game.GetComponent<PlusvalueControl>().SetPlusValue(MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulWeaponValueData(nowFocusCharacter)[item].value_type,
																MonoBehaviourSingleton<DataManager>.Instance.GetUnitSoulWeaponValueData(nowFocusCharacter)[item].value_addition,
																0f, true, false);
			game.SetActive(true);
		}
	}

	/// <summary>
	/// Rebuilds the grid in the cache dictionary's enumeration order. The sequential _listindex
	/// given to each entry is what SetScorll later turns into a row.
	/// </summary>
	public void PopulateWeapon()
	{
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SOULWEAPONLISTOBJ, soulWeaponList);
		int _listindex = 0;
		foreach (var item in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.data_Dict) 
		{
			GameObject game = 
				MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SOULWEAPONLISTOBJ, soulWeaponList_Obj, soulWeaponList);
			game.GetComponent<SoulWeaponListObj>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(item.Key), _listindex);
			game.SetActive(true);
			_listindex++;
		}
		maxCount = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.Count;
	}

	/// <summary>
	/// Reloads the character view and leaves replace mode; the equip callbacks use it after a
	/// change.
	/// </summary>
	public void RefreshInfo(int unitID)
	{
		nowFocusCharacter = unitID;
		SetMainCharacterInfo(nowFocusCharacter);
		alphaMask_Image.SetActive(false);
		inReplace = false;
	}
		
	/// <summary>
	/// Enters replace mode. It shows the mask and closes the confirm popup, because it also runs as
	/// the confirm callback for status 4. Clicking the mask leaves this mode through
	/// CloseReplaceMove.
	/// </summary>
	public void ReplaceMove()
	{
		alphaMask_Image.SetActive(true);
		MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
		inReplace = true;
	}

	public void CloseReplaceMove()
	{
		alphaMask_Image.SetActive(false);
		inReplace = false;
	}

	/// <summary>
	/// Clears every selection frame and highlights the entry whose id matches. If no entry matches,
	/// index stays 0 and an optional scroll goes to the top.
	/// </summary>
	public void WeaponSelect(APIClass.Player_Get_Lng_List.Lng_Data mdata, bool setScroll = false)
	{
		int index = 0;
		foreach (GameObject game in soulWeaponList) 
		{
			game.GetComponent<SoulWeaponListObj>().selectFrame_Obj.SetActive(false);
			if(game.GetComponent<SoulWeaponListObj>().mfocusdata.id == mdata.id)
			{
				game.GetComponent<SoulWeaponListObj>().selectFrame_Obj.SetActive(true);
				index = game.GetComponent<SoulWeaponListObj>().listindex;
			}
		}
		mFocusData = mdata;
		weaponName_Text.text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().item_data.GetData(mdata.item_id).name);
		// A unit_id of 0 marks a weapon held by nobody; the remove callbacks write 0 for this.
		if (mdata.unit_id == 0) {
			nowEquipOn_Obj.SetActive (false);
		} else {
			nowEquipOn_Obj.SetActive (true);
			nowEquipOn_Obj.GetComponent<Text>("Title_Text").text = Localization.GetString ("030000011");
			nowEquipOn_Obj.GetComponent<Text>("Value_Text").text = Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(mdata.unit_id.ToString()).name);
			nowEquipOn_Obj.GetComponent<Text>("Value_Text").color = CONST.characterQualityDic[(ENUM.CharacterQuality)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().quality_disp_data.GetData(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit().unit_data.GetData(mdata.unit_id.LoadString()).quality_lv.ToString()).equip_frame];
		}
		plusValue_Obj.SetActive(true);
		int _valuetype = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().soul_weapon_data.GetData(mdata.item_id).value_type;
		// value_addition is keyed by the weapon's level as a string, so the bonus shown grows with
		// mdata.lv.
		float _valueplus = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().soul_weapon_data.GetData(mdata.item_id).value_addition[mdata.lv.ToString()];
		plusValue_Obj.GetComponent<PlusvalueControl>().SetPlusValue(_valuetype, 
																	MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().soul_weapon_data.GetData(mdata.item_id).value_addition[mdata.lv.ToString()], 
																	0f, true, false);
		CheckStatus();
		if (setScroll) 
		{
			SetScorll(index);
		}
	}

	/// <summary>
	/// Assumes 4 entries per row and 140 units per row. Rows 1 and 2 keep y at 0, and later rows
	/// shift by 140 for each row past 2. Example: listindex 13 gives row 4 and y 280, while index 7
	/// gives row 2 and y 0.
	/// </summary>
	void SetScorll(int listindex)
	{
		int row = (listindex / 4) + 1;
		if (row < 3) {
			RootMove.transform.localPosition = new Vector2 (RootMove.transform.localPosition.x, 0f);
		} else {
			RootMove.transform.localPosition = new Vector2 (RootMove.transform.localPosition.x, 140.0f*(row-2));
		}
	}

	/// <summary>
	/// Derives focusStatus from who holds the selected weapon and whether this character has an
	/// empty slot. 0 means unheld with a free slot and 1 unheld with none. 2 means it is held by
	/// this character. 3 means another character holds it and a slot is free, and 4 the same with
	/// no slot free.
	/// </summary>
	private void CheckStatus()
	{
		if (mFocusData.unit_id == 0) {
			if (MonoBehaviourSingleton<DataManager>.Instance.isSoulWeaponEmptySpace (nowFocusCharacter)) {
				focusStatus = 0;
			} else {
				focusStatus = 1;
			}
		} else if (mFocusData.unit_id == nowFocusCharacter) {
			focusStatus = 2;
		} else if (MonoBehaviourSingleton<DataManager>.Instance.isSoulWeaponEmptySpace (nowFocusCharacter)) {
			focusStatus = 3;
		} else {
			focusStatus = 4;
		}
		SetButtonStatus ();
	}

	/// <summary>
	/// Shows, captions and colours the remove, equip and combine buttons for the current
	/// focusStatus.
	/// </summary>
	private void SetButtonStatus()
	{
		switch(focusStatus)
		{
		case -1:
			remove_Btn.SetActive (false);
			equip_Btn.SetActive (false);
			combine_Btn.SetActive (false);
			break;
		case 0:
			remove_Btn.SetActive (false);
			equip_Btn.SetActive (true);
			combine_Btn.SetActive (true);
			equip_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000006");
			equip_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
			combine_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000009");
			combine_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
			break;
		case 1:
			remove_Btn.SetActive (false);
			equip_Btn.SetActive (true);
			combine_Btn.SetActive (true);
			equip_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000026");
			equip_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
			combine_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000009");
			combine_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
			break;
		case 2:
			remove_Btn.SetActive (true);
			equip_Btn.SetActive (false);
			combine_Btn.SetActive (true);
			remove_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000007");
			remove_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
			combine_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000009");
			combine_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
			break;
		case 3:
			remove_Btn.SetActive (true);
			equip_Btn.SetActive (true);
			combine_Btn.SetActive (true);
			remove_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000007");
			remove_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
			equip_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000006");
			equip_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
			combine_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000009");
			combine_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
			break;
		case 4:
			remove_Btn.SetActive (true);
			equip_Btn.SetActive (true);
			combine_Btn.SetActive (true);
			remove_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000007");
			remove_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
			equip_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000026");
			equip_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
			combine_Btn.GetComponent<Text>("Title_Text").text = Localization.GetString("030000009");
			combine_Btn.GetComponent<Image>("Bg_Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(CONST.COMMON_BUTTON_GREEN_TYPE_TWO);
			break;
		}
		// Rebuilds the layout right away so the group repositions after buttons are turned on or
		// off.
		LayoutRebuilder.ForceRebuildLayoutImmediate(mLayout.GetComponent<RectTransform>());
	}

	void OnClickFunction(GameObject btn)
	{
		if (btn == remove_Btn) 
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			// The third argument to Player_Lng_Equipped is 2 on every removal path here and 1 on
			// every equip path.
			switch(focusStatus)
			{
			case 2:
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(nowFocusCharacter, mFocusData.id, 2, mFocusData.space, OnEquipRemove, true);
				break;
			case 3:
				// Status 3 removes the weapon from the character that holds it, taken from
				// mFocusData.unit_id, not from the character on screen.
				MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(mFocusData.unit_id, mFocusData.id, 2, mFocusData.space, OnEquipRemove, true);
				break;
			case 4:
				break;
			}
		}
		else if (btn == equip_Btn) 
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			switch(focusStatus)
			{
			case 0:
				// Before equipping, CheckSameSoulWeapon is asked about the item and its
				// value_type. If it returns true, a toast is shown and no request is sent.
				if(MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoulWeapon(nowFocusCharacter, mFocusData.item_id, 0, MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().soul_weapon_data.GetData(mFocusData.item_id).value_type))
				{
					MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000009"), 1f);
				}
				else
				{
					// The target slot is whatever GetSoulWeaponEmptySpace reports for the
					// character.
					MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(nowFocusCharacter, mFocusData.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulWeaponEmptySpace(nowFocusCharacter), OnNormalEquip, true);
				}
				break;
			case 1:
				// Status 1 has no free slot, so it goes straight into replace mode.
				ReplaceMove ();
				break;
			case 3:
				// Status 3 asks for confirmation in a message naming the current holder and the
				// item. Confirming runs ConfirmEquip, and cancelling only closes the popup.
				MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("030000006"), 
					Localization.GetString("030000028", 
						Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(mFocusData.unit_id.ToString()).name.ToString()), 
						MonoBehaviourSingleton<DataManager>.Instance.GetItemName(mFocusData.item_id)),
					ConfirmEquip, ()=>{MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);});
				break;
			case 4:
				// Status 4 shows the same confirmation, but confirming enters replace mode because
				// the character has no free slot.
				MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("030000006"),
					Localization.GetString("030000028", 
						Localization.GetString(MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(mFocusData.unit_id.ToString()).name.ToString()), 
						MonoBehaviourSingleton<DataManager>.Instance.GetItemName(mFocusData.item_id)),
					ReplaceMove, ()=>{MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);});
				break;
			}
		} 
		else if (btn == combine_Btn) 
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			// The selected weapon data is handed to the combine popup before it is shown.
			MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.SoulWeaponCombine, mFocusData);
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.SoulWeaponCombine);
		}
		else if (btn == alphaMask_Image) 
		{
			 CloseReplaceMove();
		}
		else if(btn == helpBtnObj)
		{
			MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
			MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, "030000024");
			MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
		}
	}

	/// <summary>
	/// Shared by the sort button and its mask, so clicking either one flips the list between its in
	/// and out animations.
	/// </summary>
	private void OnClickSort(GameObject btn)
	{
		isOpenSort = !isOpenSort;
		MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
		if (isOpenSort) {
			sortlist_obj.GetComponent<Animation> ().Play ("CommonIn");
		} else {
			sortlist_obj.GetComponent<Animation> ().Play ("CommonOut");
		}
	}

	/// <summary>
	/// Repeats the same-weapon check, then removes the weapon from its current holder.
	/// OnEquipRemoveAndEquip then chains the equip onto the character on screen.
	/// </summary>
	private void ConfirmEquip()
	{
		if(MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoulWeapon(nowFocusCharacter, mFocusData.item_id, 0, MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().soul_weapon_data.GetData(mFocusData.item_id).value_type))
		{
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000009"), 1f);
		}
		else
		{
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(mFocusData.unit_id, mFocusData.id, 2, mFocusData.space, OnEquipRemoveAndEquip, true);
		}
	}

	/// <summary>
	/// The cached list entry is patched locally instead of fetched again. This must happen before
	/// PopulateWeapon, which builds the grid from that cache. WeaponSelect then recomputes
	/// focusStatus and the buttons.
	/// </summary>
	void OnEquipRemove(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess)
		{
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mFocusData.id).unit_id = 0;
			RefreshInfo(nowFocusCharacter);
			PopulateWeapon();
			WeaponSelect(mFocusData);
		}
		else
		{
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
		}
	}

	void OnNormalEquip(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess)
		{
			// Records the slot reported by GetSoulWeaponEmptySpace at callback time and the new
			// holder in the cached entry, then rebuilds the views as after a removal.
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mFocusData.id).space = MonoBehaviourSingleton<DataManager>.Instance.GetSoulWeaponEmptySpace(nowFocusCharacter);
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mFocusData.id).unit_id = nowFocusCharacter;
			RefreshInfo(nowFocusCharacter);
			PopulateWeapon();
			WeaponSelect(mFocusData);
		}
		else
		{
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
		}
	}

	/// <summary>
	/// Second step of moving a weapon between characters. It clears the holder in the cache, sends
	/// the equip request for the character on screen, and closes the confirm popup. OnNormalEquip
	/// finishes the update.
	/// </summary>
	void OnEquipRemoveAndEquip(bool isSuccess, int errorCode, object mobj)
	{
		if(isSuccess)
		{
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mFocusData.id).unit_id = 0;
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(nowFocusCharacter, mFocusData.id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulWeaponEmptySpace(nowFocusCharacter), OnNormalEquip, true);
			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
		}
		else
		{
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
		}
	}

	/// <summary>
	/// Rebuilds the grid in the order from SortSoulWeaponByType, using its strings as cache keys.
	/// mtype is 1 for the all button, 2 for the level button and 0 otherwise. The scroll position
	/// is not reset.
	/// </summary>
	private void OnClickSortBtn(GameObject btn)
	{
		MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(SOULWEAPONLISTOBJ, soulWeaponList);
		int mtype = 0;
		if (btn == allSort_Btn) {
			mtype = 1;
		} else if(btn == lvSort_Btn) {
			mtype = 2;
		}
		int _listindex = 0;
		foreach (string item in MonoBehaviourSingleton<DataManager>.Instance.SortSoulWeaponByType(mtype)) 
		{
			GameObject game = 
				MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(SOULWEAPONLISTOBJ, soulWeaponList_Obj, soulWeaponList);
			game.GetComponent<SoulWeaponListObj>().SetInfo(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(item), _listindex);
			game.SetActive(true);
			_listindex++;
		}
		maxCount = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.Count;
	}
}
