/*
 * Runs the upgrade panel for one character's equip slot. It has an enchant tab, which levels the
 * item or raises its quality to lift the level cap, and an upgrade tab, which raises or lowers its
 * star level. SetEquipInfo is the entry point: it stores the equip, switches the tab views and
 * calls SetEnchantInfo or SetStarUpInfo, which read master tables through GameAPI and fill pooled
 * material slots. Button handlers check costs locally and send a GameAPI request; their callbacks
 * deduct from the cached inventory, change m_EquipInfo, write it back with SyncEquipInfo and
 * redraw. Medal and Seal items level by eating exp items, one per click or repeatedly while a slot
 * is held, with Update timing the hold. Nearly every method reads m_EquipInfo, so SetEquipInfo
 * must run before any handler fires.
 */
using System.Collections.Generic;
using UnityEngine;
using ElneRo;
using static ElneRo.ApiGenerator;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;

public class Equip_Upgrade : MonoBehaviourExtend
{
	#region Constant And Readonly
	/// <summary>
	/// Sprite names for the tab backgrounds: SetEquipInfo gives the selected tab the SHOW sprite
	/// and the other tab the HIDE sprite.
	/// </summary>
	private const string SHOWTABSPRITENAME = "common_tab_horizontal02";
	private const string HIDETABSPRITENAME = "common_tab_horizontal01";
	/// <summary>
	/// Pool key for the star objects in m_StarObjList, which SetEquipInfo despawns each time it
	/// runs.
	/// </summary>
	private readonly string STAR_OBJ_NAME = "Equip_Upgrade_TopStar"; // Star PoolObjName
	/// <summary>
	/// TextPic tag placed before a gold amount, e.g. "[gold] 12,000" on the enhance and level-break
	/// cost labels.
	/// </summary>
	private readonly string COIN_NAME = "[gold]";
	/// <summary>
	/// Besides tagging honor cost text, this is used as the object name of the honor-currency slot
	/// for both Medal and Seal.
	/// </summary>
	private readonly string HONOR_GOLD_SPRITE_NAME = "[honor_gold]";
	private readonly string HONOR_SILVER_SPRITE_NAME = "[honor_silver]";
	private readonly string TOKEN = "token";
	private readonly string SEAL = "seal";
	/// <summary>
	/// Joined to "token" or "seal" and a 1-based slot index to build exp item ids, e.g. "seal" +
	/// "_exp_0" + 3 gives "seal_exp_03".
	/// </summary>
	private readonly string EXP = "_exp_0";
	/// <summary>
	/// Item id of the stones checked and deducted on star-up, and shown in the second star-up
	/// material slot.
	/// </summary>
	private readonly string RARITY_STONE = "rarity_stone";
	#endregion

	#region Before Prefab
	// Tab
	[Header("Tab")]
	public GameObject enchantTab_Obj;
	public GameObject upgradeTab_Obj;

	// Exp Node
	[Header("Exp Node")]
	public GameObject expNode;

	/// <summary>
	/// Selects which tab SetEquipInfo draws. Until a tab is clicked it holds the enum's default
	/// value.
	/// </summary>
	private ENUM.EquipTabType mTabType;
	/// <summary>
	/// The equip being edited. Callbacks change its fields in place, and SyncEquipInfo then copies
	/// them into the player unit cache.
	/// </summary>
	private CLASS.EquipInfo m_EquipInfo;
	private APIClass.Master_Data.Equip_Data m_EquipData;
	/// <summary>
	/// Master tables cached by GetMasterRelatedData. LevelUpCost and QualityUpGoldCost read the
	/// level and quality tables again before they use them.
	/// </summary>
	private Dict<APIClass.Master_Data.Equip_Level_Data> m_EquipLevelData;
	private Dict<APIClass.Master_Data.Equip_Quality_Data> m_EquipQualityData;
	private Dict<APIClass.Master_Data.Equip_Rarity_Data> m_EquipRarityData;
	private Dict<APIClass.Player_Unit.Unit_Data> m_UnitData;
	private Dict<APIClass.Master_Data.Item_Data> m_ItemData;
	private List<GameObject> m_StarObjList = new List<GameObject>();

	// Level Up
	[Header("Level Up")]
	public GameObject oneKeyLvBtn_Obj;
	public GameObject levelUpBtn_Obj;
	public GameObject limitBreakBtn_Obj;
	public GameObject upgradeBtn_Obj;
	public GameObject NeedCost_obj;

	//make item eat
	float press_time = 0;
	float press_startTime = 1f;
	float speedTime = 0.15f;
	bool isPressing;

	/// <summary>
	/// Object name of the held slot, which is also the exp item id to eat.
	/// </summary>
	string onPressMaterialName;


	#endregion

	#region After Prefab
	// Enhance
	[Header("Enhance")]

	// UI Main
	[Header("Enhance_Main")]
	public GameObject enhance_Obj;
	public GameObject enhanceNormal_Obj;
	public GameObject enhanceSpecial_Obj;
	public GameObject enhanceLimitBreak_Obj;

	// Star up
	[Header("Enhance_Star Up")]
	public GameObject starUp_Obj;

	// Equip Control
	[Header("Enhance_Equip Control")]
	public EquipControl enhanceEquipControl;
	public Text enhanceEquipName_Text;
	public GameObject enhanceEquipLv_Obj;
	public GameObject enhanceEquipEffect_Obj;

	// Star Up Before Equip Control
	[Header("Enhance_Star Up Before Equip Control")]
	public EquipControl starUpBeforeEquipControl;
	// Star Up After Equip Control
	[Header("Enhance_Star Up After Equip Control")]
	public EquipControl starUpAfterEquipControl;

	// Enhance Specific
	[Header("Enhance_Enhance Specific")]
	public GameObject enhance_Btn;
	public GameObject oneKeyEnhance_Btn;
	public GameObject enhanceCost_Obj;

	// Enhance Special
	[Header("Enhance_Enhance Special")]
	public GameObject enhanceSpecialItem;
	/// <summary>
	/// Pool key for the four exp-item slots shown for Medal and Seal.
	/// </summary>
	public const string SPECIALITEM = "enhanceSpecialItem";
	private List<GameObject> specialitemlist = new List<GameObject>();
	public GameObject levelBreak_Btn;
	public GameObject enhanceLevelBreakItem;
	/// <summary>
	/// Pool key for the material slots shown when the equip is at its level cap.
	/// </summary>
	public const string LEVELBREAK = "enhanceLevelBreakItem";
	public GameObject levelbreakCost_Obj;
	/// <summary>
	/// Units eaten per item during one hold. The whole dictionary is sent in a single request when
	/// the slot is released.
	/// </summary>
	private Dictionary<string, int> tempLoopEatMaterialDict = new Dictionary<string, int>();
	private List<GameObject> levelbreakitemlist = new List<GameObject>();


	// Level Break

	// Star Up
	[Header("Enhance_Star Up")]
	public GameObject starUpEffectBefore_Obj;
	public GameObject starUpEffectAfter_Obj;

	public GameObject starUpItem1;
	public GameObject starUpItem2;
	public GameObject starUp_Btn;
	public GameObject starDown_Btn;

	public GameObject notMaxRarity_Obj;
	public GameObject MaxRarity_Obj;

	public Text starUpbeforeName;
	public Text starUpafterName;

	// Others
	public Text topTip_Text;
	public Text maxRarity_Text;

	public ParticleSystem levleUpN_Particle;

	public ParticleSystem eatExp_Particle;
	#endregion
	/// <summary>
	/// Equip type the exp-item slots were last spawned for. When the type matches, SetEnchantInfo
	/// keeps the slots and only updates their counts.
	/// </summary>
	ENUM.EquipType tempType;

	/// <summary>
	/// Slot being held, kept so the eat loop can end the hold itself once the cap is reached.
	/// </summary>
	GameObject pressbtn;
	#region Get Hero Info
	public CLASS.EquipInfo UpgradeEquip()
	{
		return m_EquipInfo;
	}
	#endregion

	#region Initial
	/// <summary>
	/// Master data and button hooks are set up first, then the fixed labels are filled from
	/// localization keys.
	/// </summary>
	void Start()
	{
		GetMasterRelatedData();
		RegisterButtonEvent();
		// Language
		topTip_Text.text = Localization.GetString("036000079");
		maxRarity_Text.text = Localization.GetString("015000036");

		Utility.GetComponent<Text>(enchantTab_Obj, "Tab_Text").text = Localization.GetString("036000081");
		Utility.GetComponent<Text>(upgradeTab_Obj, "Tab_Text").text = Localization.GetString("036000080");
		Utility.GetComponent<Text>(oneKeyEnhance_Btn, "Text").text = Localization.GetString("036000082");
		Utility.GetComponent<Text>(enhance_Btn, "Text").text = Localization.GetString("036000081");
		Utility.GetComponent<Text>(levelBreak_Btn, "Text").text = Localization.GetString("036000049");
		Utility.GetComponent<Text>(starUp_Btn, "Text").text = Localization.GetString("036000080");
		Utility.GetComponent<Text>(starDown_Btn, "Text").text = Localization.GetString("036000088");
	}

	/// <summary>
	/// Clears both tab backgrounds; SetEquipInfo assigns them again on the next draw.
	/// </summary>
	public void Reset()
	{
		Utility.GetComponent<Image>(enchantTab_Obj, "TabBg_Image").sprite = null;
		Utility.GetComponent<Image>(upgradeTab_Obj, "TabBg_Image").sprite = null;
	}

	void Update()
	{
		// Polled every frame so that hold timing can use Time.deltaTime.
		ProcessLongPressMaterial();
	}

	private void RegisterButtonEvent()
	{
		// Tab clicks go to OnClicked, the enhance, one-key and level-break buttons to
		// OnClickFunction, and star up and star down to OnClickStarUp.
		EventListener.Get(enchantTab_Obj).onClick = OnClicked;
		EventListener.Get(upgradeTab_Obj).onClick = OnClicked;

		EventListener.Get(enhance_Btn).onClick = OnClickFunction;
		EventListener.Get(oneKeyEnhance_Btn).onClick = OnClickFunction;
		EventListener.Get(levelBreak_Btn).onClick = OnClickFunction;
		EventListener.Get(starUp_Btn).onClick = OnClickStarUp;
		EventListener.Get(starDown_Btn).onClick = OnClickStarUp;
	}
	private void GetMasterRelatedData()
	{
		// Caches the master tables and the player's unit data from GameAPI.
		m_EquipLevelData = GameAPI.Instance.GetMaster_Data().equip_level_data;
		m_EquipQualityData = GameAPI.Instance.GetMaster_Data().equip_quality_data;
		m_EquipRarityData = GameAPI.Instance.GetMaster_Data().equip_rarity_data;
		m_ItemData = GameAPI.Instance.GetMaster_Data().item_data;
		m_UnitData = GameAPI.Instance.GetPlayer_Unit().unit_data;
	}
	#endregion
	#region Data Process

	// 切換觀看裝備及任何資料設定開這裡(initial)

	void ProcessLongPressMaterial()
	{
		// Only accumulates while a slot is held, because press_time is otherwise left unchanged.
		if (isPressing)
		{
			press_time += Time.deltaTime;
		}
		// Each time the wait runs out, one unit is eaten and the wait shortens by 0.15 seconds
		// while it is still above 0.15: 1, 0.85, 0.70, 0.55, 0.40, 0.25, then about 0.10, where it
		// stays. Eating speeds up the longer the slot is held.
		if (press_time > press_startTime)
		{
			press_time = 0;
			if (press_startTime > speedTime)
			{
				press_startTime -= speedTime;
			}
			SpecialEquipStrengthenLoop();

		}


	}

	/// <summary>
	/// Eats one unit of the held item per tick and adds the count to tempLoopEatMaterialDict. No
	/// request goes out here: the total is sent on release in OnPressedSpecial.
	/// </summary>
	void SpecialEquipStrengthenLoop()
	{
		if (!IsMaxLevel())
		{
			// Stock is read from GameAPI's item cache, which EatMaterialExp deducts from. The slot
			// counts below are read from DataManager.
			if (GetPlayerItem(onPressMaterialName) > 0)
			{
				if (tempLoopEatMaterialDict.ContainsKey(onPressMaterialName))
				{
					tempLoopEatMaterialDict[onPressMaterialName] += EatMaterialExp(onPressMaterialName, 1);
				}
				else
				{
					tempLoopEatMaterialDict.Add(onPressMaterialName, EatMaterialExp(onPressMaterialName, 1));
				}

				// Builds the same item-id prefix that SetEnchantInfo used to name the slots, so
				// slot i shows the count for index i + 1.
				string tempstr = string.Empty;

				if (m_EquipInfo.type == ENUM.EquipType.Medal)
				{
					tempstr = "token" + EXP;
				}
				else
				{
					tempstr = "seal" + EXP;
				}

				for (int i = 0; i < specialitemlist.Count; i++)
				{
					specialitemlist[i].GetComponent<Item_OneSlot2>().UpdateCountText(DataManager.Instance.GetPlayerItem(tempstr + (i + 1)), true);
				}
				RefreshSpecialEquipExpUI();
				// SetEquipInfo redraws the level text and stat preview after the eat may have
				// changed the level.
				SetEquipInfo(m_EquipInfo);
				if (IsMaxLevel())
				{
					// Passing false ends the hold and sends the accumulated request, so the loop
					// stops at the cap without the player letting go.
					OnPressedSpecial(pressbtn, false);
				}
			}

		}

	}

	/// <summary>
	/// Fill is current exp over the cost of the next level, e.g. exp 30 with a next-level cost of
	/// 120 gives 0.25 and the label "30/120".
	/// </summary>
	void RefreshSpecialEquipExpUI()
	{
		Utility.GetComponent<Image>(expNode, "ExpBar_Sprite").fillAmount = (float)m_EquipInfo.exp / (float)LevelUpCost();
		Utility.GetComponent<Text>(expNode, "ExpValue_Text").text = m_EquipInfo.exp + "/" + LevelUpCost();
	}

	/// <summary>
	/// Redraws the whole panel for info. Every handler that changes the equip calls it again to
	/// refresh.
	/// </summary>
	public void SetEquipInfo(CLASS.EquipInfo info)
	{
		PoolManager.Instance.DespawnList(STAR_OBJ_NAME, m_StarObjList);

		m_EquipInfo = info;
		// Looked up by the equip's own name; SetStarUpInfo and OnClickStarUp read rarity_material
		// from it.
		m_EquipData = GameAPI.Instance.GetMaster_Data().equip_data.GetData(m_EquipInfo.name);

		enhance_Obj.SetActive(mTabType == ENUM.EquipTabType.Enchant);
		starUp_Obj.SetActive(mTabType == ENUM.EquipTabType.Upgrade);
		// The exp bar is refreshed whichever tab is open.
		RefreshSpecialEquipExpUI();

		switch (mTabType)
		{
			case ENUM.EquipTabType.Enchant:
				// Sibling index 2 places the selected tab after the other one, so the UI draws it
				// on top.
				enchantTab_Obj.transform.SetSiblingIndex(2);
				upgradeTab_Obj.transform.SetSiblingIndex(0);
				Utility.GetComponent<Image>(enchantTab_Obj, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(SHOWTABSPRITENAME);
				Utility.GetComponent<Image>(upgradeTab_Obj, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(HIDETABSPRITENAME);
				break;
			case ENUM.EquipTabType.Upgrade:
				enchantTab_Obj.transform.SetSiblingIndex(0);
				upgradeTab_Obj.transform.SetSiblingIndex(2);
				Utility.GetComponent<Image>(enchantTab_Obj, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(HIDETABSPRITENAME);
				Utility.GetComponent<Image>(upgradeTab_Obj, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite(SHOWTABSPRITENAME);
				break;
		}
		if (mTabType == ENUM.EquipTabType.Enchant)
		{
			SetEnchantInfo();
		}
		else
		{
			SetStarUpInfo();
		}
	}

	/// <summary>
	/// Fills the enchant tab. Below the level cap it compares the stat at this level with the next
	/// level and shows the cost. At the cap it compares the stat at this quality with the next
	/// quality and lists the level-break materials.
	/// </summary>
	private void SetEnchantInfo()
	{
		enhanceEquipControl.SetEquip(m_EquipInfo);
		// The quality tag from quality_disp_data is appended to the localized name only when
		// Utility.StringCheck accepts it.
		enhanceEquipName_Text.text = Localization.GetString(GameAPI.Instance.GetMaster_Data().equip_data.GetData(m_EquipInfo.name).name) + (Utility.StringCheck(GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(m_EquipInfo.quality_level.ToString()).quality_tag) ?
			GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(m_EquipInfo.quality_level.ToString()).quality_tag : string.Empty); // Quality Name
		enhanceEquipName_Text.color = Utility.HexToColor(GameAPI.Instance.GetMaster_Data().quality_disp_data.GetData(m_EquipInfo.quality_level.ToString()).color); // Quality Color

		Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevelTitle_Text").text = Localization.GetString("036000083");
		// Shows "level / cap", e.g. level 12 at quality 3 shows "12 / 20".
		Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevel_Text").text = m_EquipInfo.level + " / " + GetEquipLevelLimit();

		// Equip Effect
		string id = GetEquipId();
		// id is the character's equip id from GetEquipId, taking the awake variant once star_level
		// is above 0. Stat lookups use it, not m_EquipInfo.name.
		Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectTitle_Text").text = DataManager.Instance.GetValueTypeString(GameAPI.Instance.GetMaster_Data().equip_data.GetData(id).value_type);

		// All three sub-views are hidden first so that exactly one of them is switched on below.
		enhanceLimitBreak_Obj.SetActive(false);
		enhanceNormal_Obj.SetActive(false);
		enhanceSpecial_Obj.SetActive(false);

		if (m_EquipInfo.level < GetEquipLevelLimit())
		{
			// Normal Equip
			if ((int)m_EquipInfo.type < 4)
			{
				Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectBefore_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(id).value_type, Mathf.FloorToInt(EquipStatManager.Instance.StatValue(id, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level, ENUM.StatType.none)));
				Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectAfter_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(id).value_type, Mathf.FloorToInt(EquipStatManager.Instance.StatValue(id, m_EquipInfo.level + 1, m_EquipInfo.star_level, m_EquipInfo.quality_level, ENUM.StatType.none)));
			}
			// Special Equip
			else
			{
				Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectBefore_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(id).value_type, EquipStatManager.Instance.MSStatValue(id, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level, ENUM.StatType.none));
				Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectAfter_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(id).value_type, EquipStatManager.Instance.MSStatValue(id, m_EquipInfo.level + 1, m_EquipInfo.star_level, m_EquipInfo.quality_level, ENUM.StatType.none));
			}


			// Types other than Medal and Seal pay gold per level. Medal and Seal level by eating
			// exp items, so they get the special view with item slots.
			if (m_EquipInfo.type != ENUM.EquipType.Medal && m_EquipInfo.type != ENUM.EquipType.Seal)
			{
				enhanceNormal_Obj.SetActive(true);
				enhanceCost_Obj.GetComponent<TextPic>().text = COIN_NAME + " " + LevelUpCost();
			}
			else
			{
				enhanceSpecial_Obj.SetActive(true);
				// Slots are respawned only when the type differs from the last spawn. Otherwise
				// the existing four slots just get new counts.
				if (tempType != m_EquipInfo.type)
				{
					tempType = m_EquipInfo.type;
					string useitemhead = string.Empty;
					if (m_EquipInfo.type == ENUM.EquipType.Medal)
					{
						useitemhead = "token" + EXP;
					}
					else
					{
						useitemhead = "seal" + EXP;
					}
					PoolManager.Instance.DespawnList(SPECIALITEM, specialitemlist);
					// Spawns four slots for indices 1 to 4. Each is named with its item id, so the
					// click and press handlers can read btn.name as the item to eat.
					for (int i = 0; i < 4; i++)
					{
						GameObject gObj = PoolManager.Instance.SpawnInList(SPECIALITEM, enhanceSpecialItem, specialitemlist);
						gObj.GetComponent<Item_OneSlot2>().SetInfo(useitemhead + (i + 1), DataManager.Instance.GetPlayerItem(useitemhead + (i + 1)));
						gObj.name = useitemhead + (i + 1);
						// A click eats one unit; pressing and releasing starts and ends the timed
						// hold.
						EventListener.Get(gObj).onClick = OnClickSpecial;
						EventListener.Get(gObj).onPress = OnPressedSpecial;
						gObj.SetActive(true);
					}
				}
				else
				{
					string useitemhead = string.Empty;
					if (m_EquipInfo.type == ENUM.EquipType.Medal)
					{
						useitemhead = "token" + EXP;
					}
					else
					{
						useitemhead = "seal" + EXP;
					}
					for (int i = 0; i < specialitemlist.Count; i++)
					{
						specialitemlist[i].GetComponent<Item_OneSlot2>().UpdateCountText(DataManager.Instance.GetPlayerItem(useitemhead + (i + 1)), true);
					}
				}

			}

		}
		else
		{
			// Level-break view: the effect preview holds the level and raises quality by one.
			enhanceLimitBreak_Obj.SetActive(true);
			if ((int)m_EquipInfo.type < 4)
			{
				Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectBefore_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(id).value_type, Mathf.FloorToInt(EquipStatManager.Instance.StatValue(id, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level, ENUM.StatType.none)));
				Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectAfter_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(id).value_type, Mathf.FloorToInt(EquipStatManager.Instance.StatValue(id, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level + 1, ENUM.StatType.none)));
			}
			else
			{
				Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectBefore_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(id).value_type, EquipStatManager.Instance.MSStatValue(id, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level, ENUM.StatType.none));
				Utility.GetComponent<Text>(enhanceEquipEffect_Obj, "EquipEffectAfter_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(id).value_type, EquipStatManager.Instance.MSStatValue(id, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level + 1, ENUM.StatType.none));
			}

			// Old slots go back to the pool before one slot is spawned per material in the next
			// quality row. Each slot shows the owned count against the required count.
			PoolManager.Instance.DespawnList(LEVELBREAK, levelbreakitemlist);
			foreach (var v in GameAPI.Instance.GetMaster_Data().equip_quality_data.GetData((m_EquipInfo.quality_level + 1).ToString()).materials.Keys)
			{
				GameObject gObj = PoolManager.Instance.SpawnInList(LEVELBREAK, enhanceLevelBreakItem, levelbreakitemlist);
				gObj.name = v;
				gObj.GetComponent<Item_OneSlot2>().SetInfo(v, DataManager.Instance.GetPlayerItem(v), GameAPI.Instance.GetMaster_Data().equip_quality_data.GetData((m_EquipInfo.quality_level + 1).ToString()).materials[v]);
				EventListener.Get(gObj).onClick = OnClickMaterial;
				gObj.SetActive(true);
			}
			// Medal adds a slot showing honor_gold and Seal a slot showing honor_silver, each
			// against QualityUpGoldCost with getGoldCost false. Other types add nothing here.
			switch (m_EquipInfo.type)
			{
				case ENUM.EquipType.Medal:
					{
						GameObject gObj = PoolManager.Instance.SpawnInList(LEVELBREAK, enhanceLevelBreakItem, levelbreakitemlist);
						gObj.name = HONOR_GOLD_SPRITE_NAME;
						gObj.GetComponent<Item_OneSlot2>().SetInfo(((int)ENUM.ItemOneSlotType.Currency).ToString(), ENUM.ItemOneSlotType.Currency,
							GameAPI.Instance.GetPlayer_Me().user_data.honor_gold, QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1, false));
						EventListener.Get(gObj).onClick = OnClickMaterial;
						gObj.SetActive(true);
						break;
					}

				case ENUM.EquipType.Seal:
					{
						GameObject gObj = PoolManager.Instance.SpawnInList(LEVELBREAK, enhanceLevelBreakItem, levelbreakitemlist);
						gObj.name = HONOR_GOLD_SPRITE_NAME;
						gObj.GetComponent<Item_OneSlot2>().SetInfo(((int)ENUM.ItemOneSlotType.Currency).ToString(), ENUM.ItemOneSlotType.Currency,
							GameAPI.Instance.GetPlayer_Me().user_data.honor_silver, QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1, false));
						EventListener.Get(gObj).onClick = OnClickMaterial;
						gObj.SetActive(true);
						break;
					}
			}
			// The gold cost comes from the next quality row and is formatted with N0 group
			// separators, e.g. 12000 becomes "12,000" under a culture that uses commas.
			levelbreakCost_Obj.GetComponent<TextPic>().text = COIN_NAME + " " + QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1).ToString("N0");


		}
	}

	/// <summary>
	/// Maps the slot type to the character's equip id in char_equip_data, using the awake field
	/// once star_level is above 0. A type not covered returns an empty string.
	/// </summary>
	private string GetEquipId()
	{
		string id = string.Empty;
		switch (m_EquipInfo.type)
		{
			case ENUM.EquipType.Weapon:
				if (m_EquipInfo.star_level > 0)
				{
					id = GameAPI.Instance.GetMaster_Data().char_equip_data.GetData(m_EquipInfo.charID).weapon_awake;
				}

				else
				{
					id = GameAPI.Instance.GetMaster_Data().char_equip_data.GetData(m_EquipInfo.charID).weapon;
				}

				break;
			case ENUM.EquipType.Cloth:
				if (m_EquipInfo.star_level > 0)
				{
					id = GameAPI.Instance.GetMaster_Data().char_equip_data.GetData(m_EquipInfo.charID).clothes_awake;
				}
				else
				{
					id = GameAPI.Instance.GetMaster_Data().char_equip_data.GetData(m_EquipInfo.charID).clothes;
				}

				break;
			case ENUM.EquipType.Artifact_A:
				if (m_EquipInfo.star_level > 0)
				{
					id = GameAPI.Instance.GetMaster_Data().char_equip_data.GetData(m_EquipInfo.charID).artifact_a_awake;
				}
				else
				{
					id = GameAPI.Instance.GetMaster_Data().char_equip_data.GetData(m_EquipInfo.charID).artifact_a;
				}

				break;
			case ENUM.EquipType.Artifact_B:
				if (m_EquipInfo.star_level > 0)
				{
					id = GameAPI.Instance.GetMaster_Data().char_equip_data.GetData(m_EquipInfo.charID).artifact_b_awake;
				}
				else
				{
					id = GameAPI.Instance.GetMaster_Data().char_equip_data.GetData(m_EquipInfo.charID).artifact_b;
				}

				break;
			case ENUM.EquipType.Medal:
				if (m_EquipInfo.star_level > 0)
				{
					id = GameAPI.Instance.GetMaster_Data().char_equip_data.GetData(m_EquipInfo.charID).medal_awake;

				}
				else
				{
					id = GameAPI.Instance.GetMaster_Data().char_equip_data.GetData(m_EquipInfo.charID).medal;
				}


				break;
			case ENUM.EquipType.Seal:
				if (m_EquipInfo.star_level > 0)
				{
					id = GameAPI.Instance.GetMaster_Data().char_equip_data.GetData(m_EquipInfo.charID).seal_awake;
				}
				else
				{
					id = GameAPI.Instance.GetMaster_Data().char_equip_data.GetData(m_EquipInfo.charID).seal;
				}


				break;
		}
		return id;
	}

	/// <summary>
	/// Fills the upgrade tab with a before/after preview. The after side uses the next star level,
	/// capped at the maximum, so at max rarity both sides match.
	/// </summary>
	private void SetStarUpInfo()
	{
		MaxRarity_Obj.SetActive(IsMaxRarity());
		notMaxRarity_Obj.SetActive(!IsMaxRarity());

		m_EquipData = GameAPI.Instance.GetMaster_Data().equip_data.GetData(m_EquipInfo.name);
		// Two new EquipInfo objects are built so the after preview can carry a different
		// star_level without changing m_EquipInfo.
		CLASS.EquipInfo beforeInfo = new CLASS.EquipInfo(m_EquipInfo.charID, m_EquipInfo.type, m_EquipInfo.name, m_EquipInfo.level, m_EquipInfo.quality_level, m_EquipInfo.star_level, m_EquipInfo.exp, m_EquipInfo.pic_name);
		CLASS.EquipInfo afterInfo = new CLASS.EquipInfo(m_EquipInfo.charID, m_EquipInfo.type, m_EquipInfo.name, m_EquipInfo.level, m_EquipInfo.quality_level, GetRarityUpLevel(m_EquipInfo.star_level), m_EquipInfo.exp, m_EquipInfo.pic_name);

		starUpBeforeEquipControl.SetEquip(beforeInfo);
		starUpAfterEquipControl.SetEquip(afterInfo);

		// Equip Effect
		string id = GetEquipId();
		// As in the enchant tab, types numbered below 4 have their stat floored and higher types
		// use MSStatValue.
		if ((int)m_EquipInfo.type < 4)
		{
			Utility.GetComponent<Text>(starUpEffectBefore_Obj, "EquipEffectTitle_Text").text = DataManager.Instance.GetValueTypeString(GameAPI.Instance.GetMaster_Data().equip_data.GetData(id).value_type);
			Utility.GetComponent<Text>(starUpEffectAfter_Obj, "EquipEffectTitle_Text").text = DataManager.Instance.GetValueTypeString(GameAPI.Instance.GetMaster_Data().equip_data.GetData(id).value_type);
			Utility.GetComponent<Text>(starUpEffectBefore_Obj, "EquipEffect_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(id).value_type, Mathf.FloorToInt(EquipStatManager.Instance.StatValue(id, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level, ENUM.StatType.none)));
			Utility.GetComponent<Text>(starUpEffectAfter_Obj, "EquipEffect_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(id).value_type, Mathf.FloorToInt(EquipStatManager.Instance.StatValue(id, m_EquipInfo.level, GetRarityUpLevel(m_EquipInfo.star_level), m_EquipInfo.quality_level, ENUM.StatType.none)));
		}
		else
		{
			Utility.GetComponent<Text>(starUpEffectBefore_Obj, "EquipEffectTitle_Text").text = DataManager.Instance.GetValueTypeString(GameAPI.Instance.GetMaster_Data().equip_data.GetData(id).value_type);
			Utility.GetComponent<Text>(starUpEffectBefore_Obj, "EquipEffect_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(id).value_type, EquipStatManager.Instance.MSStatValue(id, m_EquipInfo.level, m_EquipInfo.star_level, m_EquipInfo.quality_level, ENUM.StatType.none));
			Utility.GetComponent<Text>(starUpEffectAfter_Obj, "EquipEffectTitle_Text").text = DataManager.Instance.GetValueTypeString(GameAPI.Instance.GetMaster_Data().equip_data.GetData(id).value_type);
			Utility.GetComponent<Text>(starUpEffectAfter_Obj, "EquipEffect_Text").text = DataManager.Instance.GetValueString(DataManager.Instance.GetEquipData(id).value_type, EquipStatManager.Instance.MSStatValue(id, m_EquipInfo.level, GetRarityUpLevel(m_EquipInfo.star_level), m_EquipInfo.quality_level, ENUM.StatType.none));
		}

		// Rarity(Quartz) Material
		if (m_EquipInfo.type == ENUM.EquipType.Weapon || m_EquipInfo.type == ENUM.EquipType.Seal || m_EquipInfo.type == ENUM.EquipType.Medal)
		{
			starUpItem1.GetComponent<Item_OneSlot2>().SetInfo(m_EquipData.rarity_material, DataManager.Instance.GetPlayerItem(m_EquipData.rarity_material),
				GetRarityUpCost(m_EquipInfo.type, GetRarityUpLevel(m_EquipInfo.star_level))).EnableLongPressShowItemDetail();
			EventListener.Get(starUpItem1).onClick = OnClickMaterial;
			starUpItem1.SetActive(true);
		}
		else
		{
			starUpItem1.SetActive(false);
		}

		// Name Text
		starUpbeforeName.text = Localization.GetString(GameAPI.Instance.GetMaster_Data().equip_data.GetData(beforeInfo.name).name);
		starUpafterName.text = Localization.GetString(GameAPI.Instance.GetMaster_Data().equip_data.GetData(afterInfo.name).name);

		// Star Btn
		starUpItem2.GetComponent<Item_OneSlot2>().SetInfo(RARITY_STONE, DataManager.Instance.GetPlayerItem(RARITY_STONE), GetRarityUpCost(m_EquipInfo.type, GetRarityUpLevel(m_EquipInfo.star_level))).EnableLongPressShowItemDetail();
		EventListener.Get(starUpItem2).onClick = OnClickMaterial;
	}
	#endregion

	#region Method
	/// <summary>
	/// Cap is 10 plus 5 per quality above 1: quality 1 gives 10, quality 3 gives 20.
	/// </summary>
	private int GetEquipLevelLimit()
	{
		return 10 + (m_EquipInfo.quality_level - 1) * 5;
	}

	private string GetMedalOrSealName()
	{
		return (m_EquipInfo.type == ENUM.EquipType.Medal) ? TOKEN : SEAL;
	}

	/// <summary>
	/// Count from GameAPI's cached player items. It returns 0 for a null or empty name, a null or
	/// empty dictionary, or an unknown item.
	/// </summary>
	private int GetPlayerItem(string itemName)
	{
		int count = 0;
		Dictionary<string, int> item_data = GameAPI.Instance.GetPlayer_Item().item_data;

		if (string.IsNullOrEmpty(itemName))
		{
			return count;
		}

		if (item_data != null && item_data.Count > 0 && item_data.ContainsKey(itemName))
		{
			count = (int)item_data[itemName];
		}

		return count;
	}

	/// <summary>
	/// Changes only the local cache, and only when the full amount is held. A count under 1, an
	/// unknown item or too little stock leaves the cache unchanged rather than partly deducting.
	/// </summary>
	private void DeductPlayerItem(string itemName, int count)
	{
		Dictionary<string, int> item_data = GameAPI.Instance.GetPlayer_Item().item_data;

		if (string.IsNullOrEmpty(itemName) || count < 1)
		{
			return;
		}

		if (item_data != null && item_data.Count > 0 && item_data.ContainsKey(itemName) && item_data[itemName] >= count)
		{
			item_data[itemName] -= count;
		}
	}

	/// <summary>
	/// Next star level, clamped to equip_rarity_max. With a max of 5: 2 gives 3, 4 gives 5, and 5
	/// stays 5.
	/// </summary>
	private int GetRarityUpLevel(int level)
	{
		int rarityLevel = 0;

		if (level + 1 >= (int)GameAPI.Instance.GetMaster_Data().game_settings_table_data.equip_rarity_max)
		{
			rarityLevel = (int)GameAPI.Instance.GetMaster_Data().game_settings_table_data.equip_rarity_max;
		}
		else
		{
			rarityLevel = level + 1;
		}

		return rarityLevel;
	}

	/// <summary>
	/// Returns false for null, empty, or the literal text "null".
	/// </summary>
	private bool HasSpecialMaterial(string name)
	{
		return (string.IsNullOrEmpty(name) || name == "null") ? false : true;
	}

	/// <summary>
	/// Reads the row for starLevel. Weapon uses w_material_cost, Seal and Medal use
	/// ts_material_cost, and any other type, including None, uses stone_cost. OnClickStarUp passes
	/// None to get the stone count.
	/// </summary>
	private int GetRarityUpCost(ENUM.EquipType type, int starLevel)
	{
		switch (type)
		{
			case ENUM.EquipType.Weapon:
				return (int)m_EquipRarityData.GetData(starLevel.ToString()).w_material_cost;
			case ENUM.EquipType.Seal:
			case ENUM.EquipType.Medal:
				return (int)m_EquipRarityData.GetData(starLevel.ToString()).ts_material_cost;
			default:
				return (int)m_EquipRarityData.GetData(starLevel.ToString()).stone_cost;
		}
	}

	/// <summary>
	/// Required count of one material at the given quality level.
	/// </summary>
	private int GetQualityUpCost(int level, string name)
	{
		return (int)m_EquipQualityData.GetData(level.ToString()).materials[name];
	}

	/// <summary>
	/// Fills a material slot in one of two layouts. In level-up mode it shows the owned count and
	/// "+exp" and greys the slot when none are owned. Otherwise it shows "owned/required" and greys
	/// the slot when short, e.g. owning 3 of 5 gives "&lt;color=red&gt;3/5&lt;/color&gt;".
	/// </summary>
	private void SetMaterialCost(GameObject go, string name, int requiredAmount, bool isLevelUp = false)
	{
		int playerHaveItem = GetPlayerItem(name);
		string countText = isLevelUp ? playerHaveItem.ToString("N0") : playerHaveItem.ToString("N0") + '/' + requiredAmount.ToString("N0");
		string expText = isLevelUp ? m_ItemData.GetData(name).exp.ToString("N0") : string.Empty;
		bool isEmptyItem = isLevelUp ? (GetPlayerItem(name) == 0) : (GetPlayerItem(name) < requiredAmount);

		if (isEmptyItem)
		{
			countText = '<' + "color=red" + '>' + countText + '<' + '/' + "color" + '>';
			Utility.GetComponent<Image>(go, "ItemFrame_Image").color = Color.gray;
			Utility.GetComponent<RawImage>(go, "ItemIcon_Image").color = Color.gray;
		}
		else
		{
			Utility.GetComponent<Image>(go, "ItemFrame_Image").color = Color.white;
			Utility.GetComponent<RawImage>(go, "ItemIcon_Image").color = Color.white;
		}

		if (isLevelUp)
		{
			go.transform.Find("Normal").gameObject.SetActive(false);
			go.transform.Find("Special").gameObject.SetActive(true);
			Utility.GetComponent<Text>(go, "Special/Count_Text").text = countText;
			Utility.GetComponent<Text>(go, "Special/Exp_Text").text = '+' + expText;
		}
		else
		{
			go.transform.Find("Normal").gameObject.SetActive(true);
			go.transform.Find("Special").gameObject.SetActive(false);
			Utility.GetComponent<Text>(go, "Normal/Count_Text").text = countText;
			Utility.GetComponent<Text>(go, "Normal/Exp_Text").text = expText;
		}
		go.SetActive(true);
	}

	/// <summary>
	/// Medal and Seal show the honor amount from QualityUpGoldCost with getGoldCost false; other
	/// types show the next quality's gold cost.
	/// </summary>
	private void SetHonorGold()
	{
		switch (m_EquipInfo.type)
		{
			case ENUM.EquipType.Medal:
				NeedCost_obj.GetComponent<TextPic>().text = HONOR_GOLD_SPRITE_NAME + " " + QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1, false).ToString("N0");
				break;

			case ENUM.EquipType.Seal:
				NeedCost_obj.GetComponent<TextPic>().text = HONOR_GOLD_SPRITE_NAME + " " + QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1, false).ToString("N0");
				break;

			default:
				NeedCost_obj.GetComponent<TextPic>().text = COIN_NAME + " " + QualityUpGoldCost(m_EquipInfo.type, m_EquipInfo.quality_level + 1).ToString("N0");
				break;
		}
	}
	#endregion

	#region Setting And Syncing Equipment
	/// <summary>
	/// Eats units one at a time from the local cache. Each unit's exp goes through
	/// CheckMedalSealLevel, which may raise the level. It stops when stock runs out, the cap is
	/// reached, or eatCount units are eaten; an eatCount of 0 or less sets no count limit. The
	/// return value is the count reported to the server.
	/// </summary>
	private int EatMaterialExp(string name, int eatCount = -1)
	{

		int addedExp = m_ItemData.GetData(name).exp;

		int eatedAmount = 0;
		eatExp_Particle.Play();
		while (GetPlayerItem(name) > 0 && m_EquipInfo.level < GetEquipLevelLimit())
		{
			DeductPlayerItem(name, 1);
			eatedAmount++;
			// CheckMedalSealLevel returns the number of levels gained, and adding it keeps level
			// in step with the exp it used up.
			m_EquipInfo.level += CheckMedalSealLevel(addedExp);

			if (eatCount > 0 && eatedAmount == eatCount)
			{
				break;
			}

		}

		return eatedAmount;
	}
	/// <summary>
	/// Called on press (state true) and on release (false). On release, if this item was eaten
	/// during the hold, one request carries all the counts, then the unit cache and main panel are
	/// refreshed. Timers and the dictionary are reset only when the dictionary holds the released
	/// item.
	/// </summary>
	private void OnPressedSpecial(GameObject go, bool state)
	{
		pressbtn = go;
		isPressing = state;
		onPressMaterialName = go.name;
		if (!state)
		{
			if (tempLoopEatMaterialDict.ContainsKey(onPressMaterialName))
			{
				if (tempLoopEatMaterialDict.Count > 0 && tempLoopEatMaterialDict[onPressMaterialName] > 0)
				{
					// A null callback means nothing runs on the response; the local changes made
					// while eating stand as they are.
					GameAPI.Instance.Player_Special_Equip_Strengthen(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, tempLoopEatMaterialDict, null);
					SyncEquipInfo();
					PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
				}
				press_time = 0;
				press_startTime = 1f;
				tempLoopEatMaterialDict.Clear();
			}
		}

	}
	/// <summary>
	/// Eats one unit and reports it in a one-entry dictionary. The full redraw runs only when a
	/// level was gained; otherwise only the exp bar updates. Sync and the main-panel refresh run
	/// even when nothing was owned.
	/// </summary>
	private void OnClickSpecial(GameObject btn)
	{

		Dictionary<string, int> matrialSlotList = new Dictionary<string, int>();
		int currentLevel = m_EquipInfo.level;
		string itemname = btn.name;
		// Stock is checked in DataManager's inventory, while EatMaterialExp deducts from GameAPI's
		// cache via GetPlayerItem.
		if (DataManager.Instance.GetPlayerItem(itemname) > 0)
		{
			AudioManager.Instance.PlayEffect("sys_ui_su01");
			matrialSlotList[itemname] = EatMaterialExp(itemname, 1);
			RefreshSpecialEquipExpUI();
			GameAPI.Instance.Player_Special_Equip_Strengthen(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, matrialSlotList, null);
			if (m_EquipInfo.level > currentLevel)
			{
				SetEquipInfo(m_EquipInfo);
			}

		}
		else
		{
			PanelManager.Instance.ShowToastMessage(Localization.GetString("015000043"), 1f);
		}

		SyncEquipInfo();
		PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
	}
	/// <summary>
	/// Adds exp, then spends it level by level while it covers the next cost and the level is under
	/// the cap. Example: level 3, exp 50, +100 gives 150; a level-4 cost of 120 leaves 30 at level
	/// 4; a level-5 cost of 200 stops the loop; it returns 1. Level is not written here, and exp
	/// left over at the cap stays stored.
	/// </summary>
	private int CheckMedalSealLevel(int exp)
	{
		int currentLevel = m_EquipInfo.level;
		m_EquipInfo.exp += exp;
		int eatenNextLevelUpCost = LevelUpCost(m_EquipInfo.type, currentLevel, currentLevel + 1);
		while (m_EquipInfo.exp >= eatenNextLevelUpCost && currentLevel < GetEquipLevelLimit())
		{
			m_EquipInfo.exp -= eatenNextLevelUpCost;
			currentLevel++;
			levleUpN_Particle.Play();
			OnSpecialLevelUp();
			eatenNextLevelUpCost = LevelUpCost(m_EquipInfo.type, currentLevel, currentLevel + 1);
		}
		return currentLevel - m_EquipInfo.level;
	}
	/// <summary>
	/// Reloads master data on each call. It returns gold_consumpt when getGoldCost is true;
	/// otherwise honor_gold for Medal, honor_silver for Seal and 0 for any other type.
	/// </summary>
	private int QualityUpGoldCost(ENUM.EquipType type, int level, bool getGoldCost = true)
	{
		GetMasterRelatedData();
		if (getGoldCost)
		{
			return (int)m_EquipQualityData.GetData(level.ToString()).gold_consumpt;
		}
		else
		{
			switch (type)
			{
				case ENUM.EquipType.Medal: return (int)(m_EquipQualityData.GetData(level.ToString()).honor_gold);
				case ENUM.EquipType.Seal: return (int)(m_EquipQualityData.GetData(level.ToString()).honor_silver);
				default: return 0;
			}
		}

	}
	/// <summary>
	/// Highest level reachable with limitAmount, found by adding each next level's cost to a
	/// running total. Example: level 5, costs 100, 150, 300 for levels 6 to 8, and 300 gold: 100
	/// reaches 6, 250 reaches 7, 550 is too much, so it returns 7. It is clamped to the cap. A
	/// total of 0 or less returns 0, so callers see no gain.
	/// </summary>
	private int LevelUpLimit(ENUM.EquipType type, int limitAmount)
	{

		int targetLevel = m_EquipInfo.level;
		int cost = LevelUpCost(type, targetLevel, targetLevel + 1);
		bool getLimit = true;
		while (getLimit)
		{

			if (limitAmount >= cost)
			{
				targetLevel++;
				cost += LevelUpCost(type, targetLevel, targetLevel + 1);
				if (targetLevel >= GetEquipLevelLimit())
				{
					getLimit = false;
					targetLevel = GetEquipLevelLimit();
				}
			}
			else
			{
				getLimit = false;
			}
		}

		if (cost <= 0)
		{
			targetLevel = 0;
		}

		return targetLevel;

	}

	/// <summary>
	/// Cost of going from the current level to the next one.
	/// </summary>
	private int LevelUpCost()
	{
		return LevelUpCost(m_EquipInfo.type, m_EquipInfo.level, m_EquipInfo.level + 1);
	}

	/// <summary>
	/// Sums the per-level rows from from+1 through targetLevel, e.g. 3 to 5 adds rows 4 and 5; a
	/// target at or below from gives 0. Medal adds medal_exp, Seal adds seal_exp, type 0 adds
	/// gold_cost, and any other type adds half of gold_cost passed through Utility.LoadInt.
	/// </summary>
	private int LevelUpCost(ENUM.EquipType type, int from, int targetLevel)
	{
		m_EquipLevelData = GameAPI.Instance.GetMaster_Data().equip_level_data;
		int gold = 0;

		for (int x = from + 1; x < targetLevel + 1; x++)
		{
			switch (type)
			{
				case ENUM.EquipType.Medal: gold += (int)m_EquipLevelData.GetData(x.ToString()).medal_exp; break;
				case ENUM.EquipType.Seal: gold += (int)m_EquipLevelData.GetData(x.ToString()).seal_exp; break;
				default: gold += ((int)type == 0) ? (int)m_EquipLevelData.GetData(x.ToString()).gold_cost : Utility.LoadInt((int)m_EquipLevelData.GetData(x.ToString()).gold_cost * 0.5f); break;
			}
		}

		return gold;
	}

	/// <summary>
	/// True at or above the cap for the current quality.
	/// </summary>
	private bool IsMaxLevel()
	{
		return m_EquipInfo.level >= GetEquipLevelLimit();
	}

	/// <summary>
	/// True once star_level reaches equip_rarity_max.
	/// </summary>
	private bool IsMaxRarity()
	{
		return m_EquipInfo.star_level >= (int)GameAPI.Instance.GetMaster_Data().game_settings_table_data.equip_rarity_max;
	}

	/// <summary>
	/// Totals every entry in quartz_data and sends the star-down request only when the total is
	/// strictly greater than the current star row's quartz_cost; otherwise a toast is shown.
	/// OnPlayerEquipStarDown handles the result.
	/// </summary>
	public void AcceptDownGrade()
	{
		int starCost = (int)m_EquipRarityData.GetData(m_EquipInfo.star_level.ToString()).quartz_cost;
		APIClass.Player_Query_Quartz quartzData = GameAPI.Instance.GetPlayer_Query_Quartz();
		int totalQuartz = 0;
		foreach (string quatrz in quartzData.quartz_data.Keys)
		{
			totalQuartz += quartzData.quartz_data[quatrz];
		}
		if (totalQuartz > starCost)
		{
			GameAPI.Instance.Player_Equip_Star_Down(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, OnPlayerEquipStarDown, true);
		}
		else
		{
			PanelManager.Instance.ShowToastMessage(Localization.GetString("1007"), 1f);
		}
	}

	/// <summary>
	/// On success, star_level drops by one locally before the redraw and the write to the unit
	/// cache.
	/// </summary>
	public void OnPlayerEquipStarDown(bool isSuccess, int errorCode, object userData)
	{
		if (isSuccess)
		{
			m_EquipInfo.star_level--;
			SetEquipInfo(m_EquipInfo);
			SyncEquipInfo();
			PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
		}
	}
	#endregion

	#region Button Event

	// 點擊按鈕事件寫這裡

	/// <summary>
	/// Clicked for Star Up
	/// </summary>
	/// <param name="btn"></param>
	private void OnClickStarUp(GameObject btn)
	{

		// Star up: not at max rarity, enough rarity stones (stone_cost via None), and enough
		// rarity material if the equip has one. inputData carries the stone count, the material
		// name and the material count to OnEquipStarUp, which deducts them in that index order.
		if (btn == starUp_Btn)
		{
			if (!IsMaxRarity())
			{
				int rarityLevel = GetRarityUpLevel(m_EquipInfo.star_level);
				string rarityMaterial = m_EquipData.rarity_material;
				int rarityCost = GetRarityUpCost(ENUM.EquipType.None, rarityLevel);
				int materialCost = HasSpecialMaterial(rarityMaterial) ? GetRarityUpCost(m_EquipInfo.type, rarityLevel) : 0;
				bool canStarUp = GetPlayerItem(RARITY_STONE) >= rarityCost && !(GetPlayerItem(rarityMaterial) < materialCost);

				string[] inputData = new string[3] { rarityCost.ToString(), rarityMaterial, materialCost.ToString() };

				if (canStarUp)
				{
					GameAPI.Instance.Player_Equip_Star_Up(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, OnEquipStarUp, true, inputData);
				}
				else
				{
					PanelManager.Instance.ShowToastMessage(Localization.GetString("015000043"), 1f);
				}
			}
			else
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString("1514"), 1f);
			}
		}
		else if (btn == starDown_Btn)
		{
			// Star down needs at least one star. This branch sends no request: it opens the
			// confirm popup with the quartz cost from the star-1 row and the current star's costs,
			// and Player_Equip_Star_Down is sent from AcceptDownGrade.
			if (m_EquipInfo.star_level < 1)
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString("1515"), 1f);
				return;
			}

			string rarityMaterial = m_EquipData.rarity_material;
			int rarityCost = GetRarityUpCost(ENUM.EquipType.None, m_EquipInfo.star_level);
			int materialCost = HasSpecialMaterial(rarityMaterial) ? GetRarityUpCost(m_EquipInfo.type, m_EquipInfo.star_level) : 0;
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.EquipDowngradeConfirm);
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.EquipDowngradeConfirm, m_EquipRarityData.GetData((m_EquipInfo.star_level - 1).ToString()).quartz_cost, RARITY_STONE, rarityCost, rarityMaterial, materialCost);
		}
	}

	/// <summary>
	/// Clicked for Function
	/// </summary>
	/// <param name="btn"></param>
	private void OnClickFunction(GameObject btn)
	{
		// Enhance adds one level for types other than Medal and Seal when the equip is below the
		// cap and gold covers the next level. The request maps the character id to a four-slot
		// array with 1 at the type's index.
		if (btn == enhance_Btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			if (m_EquipInfo.type != ENUM.EquipType.Medal && m_EquipInfo.type != ENUM.EquipType.Seal && !IsMaxLevel())
			{
				bool goldEnough = GameAPI.Instance.GetPlayer_Me().user_data.gold >= LevelUpCost();
				if (goldEnough)
				{
					Dictionary<string, int[]> charList = new Dictionary<string, int[]>();
					int[] charEquipSlotList = new int[] { 0, 0, 0, 0 };
					charEquipSlotList[(int)m_EquipInfo.type] = 1;
					charList.Add(m_EquipInfo.charID, charEquipSlotList);

					GameAPI.Instance.Player_Equip_Strengthen(charList, OnEquipStrengthen, true);
				}
				else
				{
					PanelManager.Instance.ShowToastMessage(Localization.GetString("1009"), 1f);
				}
			}
		}
		else if (btn == oneKeyEnhance_Btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");
			// One-key finds the highest level current gold allows and requests that many levels in
			// the type's slot. A result not above the current level, including the 0 that
			// LevelUpLimit returns on a zero cost, shows the not-enough-gold toast.
			int targetLv = LevelUpLimit(m_EquipInfo.type, GameAPI.Instance.GetPlayer_Me().user_data.gold);
			if (targetLv > m_EquipInfo.level)
			{
				Dictionary<string, int[]> charList = new Dictionary<string, int[]>();
				int[] charEquipSlotList = new int[] { 0, 0, 0, 0 };
				charEquipSlotList[(int)m_EquipInfo.type] = targetLv - m_EquipInfo.level;
				charList.Add(m_EquipInfo.charID, charEquipSlotList);
				GameAPI.Instance.Player_Equip_Strengthen(charList, OnEquipStrengthenOneKey, true);
			}
			else
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString("1009"), 1f);
			}
		}
		else if (btn == levelBreak_Btn)
		{
			AudioManager.Instance.PlayEffect("sys_ui_con02");

			// Level break needs the unit's level to reach max_lv of the next quality row, then
			// every material and the currency for this type.
			int targetLevel = m_EquipInfo.quality_level + 1;
			// Judge Limit Level
			//讀Table 檢查
			bool canBreak = m_UnitData.GetData(m_EquipInfo.charID).lv >= m_EquipQualityData.GetData(targetLevel.ToString()).max_lv;

			if (canBreak)
			{
				// Check Have Material	
				bool canStarUp = false;
				Dictionary<string, int> materialItems = new Dictionary<string, int>();
				foreach (string materialName in m_EquipQualityData.GetData(targetLevel.ToString()).materials.Keys)
				{
					canStarUp = GetPlayerItem(materialName) >= GetQualityUpCost(targetLevel, materialName);
					// The required counts travel as user data to OnEquipQualityUp, which deducts
					// them locally on success.
					materialItems.Add(materialName, GetQualityUpCost(targetLevel, materialName));
					if (!canStarUp)
					{
						break;
					}
				}

				if (m_EquipInfo.type == ENUM.EquipType.Medal)
				{
					canStarUp = canStarUp ? GameAPI.Instance.GetPlayer_Me().user_data.honor_gold >= QualityUpGoldCost(m_EquipInfo.type, targetLevel, false) : false;
				}
				else if (m_EquipInfo.type == ENUM.EquipType.Seal)
				{
					canStarUp = canStarUp ? GameAPI.Instance.GetPlayer_Me().user_data.honor_silver >= QualityUpGoldCost(m_EquipInfo.type, targetLevel, false) : false;
				}
				else
				{
					canStarUp = canStarUp ? GameAPI.Instance.GetPlayer_Me().user_data.gold >= QualityUpGoldCost(m_EquipInfo.type, targetLevel, true) : false;
				}


				if (canStarUp)
				{
					// Types numbered 4 and up use the special quality-up request; lower types send
					// a four-slot array with 1 at the type's index.
					if ((int)m_EquipInfo.type >= 4)
					{
						GameAPI.Instance.Player_Special_Equip_Quality_Up(Utility.LoadInt(m_EquipInfo.charID), (int)m_EquipInfo.type, OnEquipQualityUp, true, materialItems);
					}
					else
					{
						int[] typelist = new int[4] { 0, 0, 0, 0 };
						typelist[(int)m_EquipInfo.type] = 1;
						GameAPI.Instance.Player_Equip_Quality_Up(Utility.LoadInt(m_EquipInfo.charID), typelist, OnEquipQualityUp, true, materialItems);
					}
				}

			}

			// Runs after the request step either way and reports the first failing check, in this
			// order: unit level, honor gold (Medal), honor silver (Seal), gold (types under 4,
			// with a buy-gold message), quality already at max, then the first short material,
			// which opens its get-way popup.
			if ((int)m_UnitData.GetData(m_EquipInfo.charID).lv < m_EquipQualityData.GetData(targetLevel.ToString()).max_lv)
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString("015000032", m_EquipQualityData.GetData(targetLevel.ToString()).max_lv), 1f);
			}
			else if (m_EquipInfo.type == ENUM.EquipType.Medal && GameAPI.Instance.GetPlayer_Me().user_data.honor_gold < QualityUpGoldCost(m_EquipInfo.type, targetLevel, false))
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString("015000034"), 1f);
			}
			else if (m_EquipInfo.type == ENUM.EquipType.Seal && GameAPI.Instance.GetPlayer_Me().user_data.honor_silver < QualityUpGoldCost(m_EquipInfo.type, targetLevel, false))
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString("015000035"), 1f);
			}
			else if ((int)m_EquipInfo.type < 4 && GameAPI.Instance.GetPlayer_Me().user_data.gold < QualityUpGoldCost(m_EquipInfo.type, targetLevel))
			{
				PanelManager.Instance.ShowCommonMessage(Localization.GetString(string.Empty), Localization.GetString("810000001"), ElneRo.MessageType.GotoBuyGold);
			}
			else if ((int)GameAPI.Instance.GetMaster_Data().game_settings_table_data.equip_quality_max <= m_EquipInfo.quality_level)
			{
				PanelManager.Instance.ShowToastMessage(Localization.GetString("015000033"), 1f);
			}
			else
			{
				foreach (string mName in m_EquipQualityData.GetData(targetLevel.ToString()).materials.Keys)
				{
					if (GetPlayerItem(mName) < GetQualityUpCost(targetLevel, mName))
					{
						if (GameAPI.Instance.GetMaster_Data().item_data.ContainsKey(mName))
						{
							PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, mName);
							PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
						}
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Slot names are item ids. The get-way popup opens only for ids found in the master item data.
	/// </summary>
	private void OnClickMaterial(GameObject btn)
	{
		if (GameAPI.Instance.GetMaster_Data().item_data.ContainsKey(btn.name))
		{
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.ItemGetWay, btn.name);
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.ItemGetWay);
		}
	}

	/// <summary>
	/// Switches mTabType and redraws the current equip for that tab.
	/// </summary>
	private void OnClicked(GameObject go)
	{
		Debug.Log(go.name);
		if (go == enchantTab_Obj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_bo");
			mTabType = ENUM.EquipTabType.Enchant;
			SetEquipInfo(m_EquipInfo);
		}
		else if (go == upgradeTab_Obj)
		{
			AudioManager.Instance.PlayEffect("sys_ui_bo");
			mTabType = ENUM.EquipTabType.Upgrade;
			SetEquipInfo(m_EquipInfo);
		}
	}
	#endregion

	#region Show Animation
	/// <summary>
	/// Writes level, quality, star and exp, in that order, into the unit cache's equip_info at the
	/// type's index. Nothing is written if the character is not in unit_data.
	/// </summary>
	private void SyncEquipInfo()
	{
		if (GameAPI.Instance.GetPlayer_Unit().unit_data.ContainsKey(m_EquipInfo.charID))
		{
			ObscuredInt[] tempslot = new ObscuredInt[4] { m_EquipInfo.level, m_EquipInfo.quality_level, m_EquipInfo.star_level, m_EquipInfo.exp };
			GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(m_EquipInfo.charID).equip_info[(int)m_EquipInfo.type] = tempslot;
		}
	}

	/// <summary>
	/// Opens the LimitBreakSuccess popup with the current equip and the given power strings.
	/// </summary>
	private void ShowSuccessAnimation(ENUM.LevelUpType type, string[] power)
	{
		PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.LimitBreakSuccess, m_EquipInfo.charID, type, m_EquipInfo, power);
		PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.LimitBreakSuccess);
	}


	/// <summary>
	/// On success, buttons are locked until NormalLevelUpShow finishes; it applies the level and
	/// unlocks at the end. A failure shows the error code's localized text.
	/// </summary>
	private void OnEquipStrengthen(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			GameManager.Instance.SetButtonLock(true);
			NormalLevelUpShow();
		}
		else
		{
			PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
		}
	}

	/// <summary>
	/// Same as OnEquipStrengthen, but the new level is worked out inside OneKeyNormalLevelUpShow.
	/// </summary>
	private void OnEquipStrengthenOneKey(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			GameManager.Instance.SetButtonLock(true);
			OneKeyNormalLevelUpShow();
		}
		else
		{
			PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
		}
	}

	/// <summary>
	/// mobj is the inputData array built in OnClickStarUp. Stones are deducted first, then the
	/// rarity material when its name passes StringCheck. The redraw is left to DoneForStarUpShow.
	/// </summary>
	private void OnEquipStarUp(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			string[] inputData = (string[])mobj;

			DeductPlayerItem(RARITY_STONE, Utility.LoadInt(inputData[0]));

			if (Utility.StringCheck(Utility.LoadString(inputData[1])))
			{
				DeductPlayerItem(Utility.LoadString(inputData[1]), Utility.LoadInt(inputData[2]));
			}
			m_EquipInfo.star_level++;
			SyncEquipInfo();

			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.EquipStarUp, m_EquipInfo.charID, m_EquipInfo);
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.EquipStarUp);
		}
		else
		{
			PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
		}
	}

	/// <summary>
	/// A 0.5 second pop on the level text: particle at the start, scale up over 0.25 s and back
	/// over 0.25 s. At 0.1 s the text is tinted, the level rises by one and everything redraws. The
	/// last callback restores the color and unlocks the buttons locked by OnEquipStrengthen.
	/// </summary>
	private void NormalLevelUpShow()
	{
		Sequence seq = DOTween.Sequence();
		seq.PrependCallback(() =>
		{
			levleUpN_Particle.Play();
		});
		seq.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.25f).SetEase(Ease.Linear));
		seq.InsertCallback(0.1f, () =>
		{
			Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevel_Text").color = new Color(0.1411765f, 0.8117647f, 0.3803922f);
			m_EquipInfo.level++;
			SetEquipInfo(m_EquipInfo);
			SyncEquipInfo();
			PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
		});
		seq.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.Linear));
		seq.AppendCallback(() =>
		{
			Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevel_Text").color = new Color(0.1450981f, 0.3411765f, 0.2196078f);
			GameManager.Instance.SetButtonLock(false);
		});
	}

	private void OneKeyNormalLevelUpShow()
	{
		Sequence seq = DOTween.Sequence();
		seq.PrependCallback(() =>
		{
			levleUpN_Particle.Play();
		});
		seq.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.25f).SetEase(Ease.Linear));
		seq.InsertCallback(0.1f, () =>
		{
			Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevel_Text").color = new Color(0.1411765f, 0.8117647f, 0.3803922f);
			// The target level is recomputed here from the gold cached at 0.1 s into the
			// animation, not taken from the value sent in the request.
			int tmpLevel = LevelUpLimit(m_EquipInfo.type, GameAPI.Instance.GetPlayer_Me().user_data.gold);
			m_EquipInfo.level = tmpLevel;
			SetEquipInfo(m_EquipInfo);
			SyncEquipInfo();
			PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
		});
		seq.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.Linear));
		seq.AppendCallback(() =>
		{
			Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevel_Text").color = new Color(0.1450981f, 0.3411765f, 0.2196078f);
			GameManager.Instance.SetButtonLock(false);
		});
	}

	/// <summary>
	/// The same pop and tint without the particle or any data change. CheckMedalSealLevel plays it
	/// once per level gained.
	/// </summary>
	private void OnSpecialLevelUp()
	{
		Sequence seq = DOTween.Sequence();
		seq.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1.2f, 1.2f, 1f), 0.25f).SetEase(Ease.Linear));
		seq.InsertCallback(0.1f, () =>
		{
			Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevel_Text").color = new Color(0.1411765f, 0.8117647f, 0.3803922f);
		});
		seq.Append(enhanceEquipLv_Obj.transform.DOScale(new Vector3(1f, 1f, 1f), 0.25f).SetEase(Ease.Linear));
		seq.AppendCallback(() =>
		{
			Utility.GetComponent<Text>(enhanceEquipLv_Obj, "EquipLevel_Text").color = new Color(0.1450981f, 0.3411765f, 0.2196078f);
		});
	}


	/// <summary>
	/// Redraws the panel and the main equip panel once the star-up popup is done.
	/// </summary>
	public void DoneForStarUpShow()
	{
		SetEquipInfo(m_EquipInfo);
		PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
	}

	/// <summary>
	/// mobj is the materialItems dictionary from OnClickFunction; each entry is deducted from the
	/// local cache. Quality rises by one, and the redraw is left to DoneForQualityUpShow.
	/// </summary>
	private void OnEquipQualityUp(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			Dictionary<string, int> usedMaterials = (Dictionary<string, int>)mobj;
			foreach (string name in usedMaterials.Keys)
			{
				DeductPlayerItem(name, usedMaterials[name]);
			}

			m_EquipInfo.quality_level++;
			PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.EquipQualityUp, m_EquipInfo.charID, m_EquipInfo);
			PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.EquipQualityUp);
		}
		else
		{
			PanelManager.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1f);
		}
	}
	/// <summary>
	/// A higher quality raises the cap, so stored exp may now buy levels. Example: quality 3 to 4
	/// moves the cap from 20 to 25; level 20 with exp 500 and a level-21 cost of 300 reaches 21
	/// with 200 left, then stops if level 22 costs 250.
	/// </summary>
	public void DoneForQualityUpShow()
	{
		
		// Holds for every type whose enum value is not negative, so the exp conversion runs for
		// all of them.
		if ((int)m_EquipInfo.type >= 0)
		{
			int cost = LevelUpCost(m_EquipInfo.type, m_EquipInfo.level, m_EquipInfo.level + 1);
			while (m_EquipInfo.exp >= cost && m_EquipInfo.level < GetEquipLevelLimit())
			{
				m_EquipInfo.exp -= cost;
				m_EquipInfo.level++;
				cost = LevelUpCost(m_EquipInfo.type, m_EquipInfo.level, m_EquipInfo.level + 1);
			}
		}
		
		SetEquipInfo(m_EquipInfo);
		SyncEquipInfo();
		PanelManager.Instance.GetPanelScript<Equip_Main>(ENUM.GamePanelType.Equip, ENUM.PanelType.Main).ShowCharEquipInfo(m_EquipInfo.charID);
	}
	#endregion

	private enum GET_POWER_TYPE
	{
		LVUP = 0,
		LIMITBREAK = 1,
		STARUP = 2,
	}
}
