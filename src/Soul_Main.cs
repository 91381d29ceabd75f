/*
 * Drives a soul-equipment panel for one focused character. It fetches the player's soul list and
 * shows the character's portrait, name and soul slots, totals the stat bonuses, and fills one of
 * two tabs: exclusive souls or quench groups. Control runs from In to the OnGetSoulList callback
 * to SetMainCharacterInfo, which rebuilds the slot boards, the bonus rows and, through
 * SwitchTabType, the active tab. Both tab builders pick the soul to show for each required item in
 * the same order: one equipped on this character, else the best-star unequipped one, else the
 * best-star one held anywhere, else a zero-star placeholder. Scrolling the quench grid snaps it to
 * one of three groups, and that group index selects which bonus tiers SetQuenchPower and
 * SetStarPower display.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Events;
using ElneRo;

/// <summary>
/// Inherits the panel lifecycle from GamePanel; In defers base.In until the soul list has arrived
/// and assets have preloaded.
/// </summary>
public class Soul_Main : GamePanel
{
	public RawImage Bg_RawImage;
	/// <summary>
	/// Unit id of the character on screen. SetInfo sets it first, each SetMainCharacterInfo call
	/// replaces it, and every builder in this class reads it.
	/// </summary>
	public int nowFocusCharacter;
	public RawImage character_RawImage;
	public Text characterName_Text;

	public Text soulPlus_Text;
	/// <summary>
	/// Pool key for the bonus rows; spawning and despawning must use the same key so rows return to
	/// the right pool.
	/// </summary>
	const string PLUSVALUEOBJ = "plusValue_Obj";
	public GameObject plusValue_Obj;
	public GameObject rightTab1_Obj;
	public GameObject rightTab2_Obj;
	public GameObject exclusiveTab_Obj;
	public GameObject exclusiveMain_Obj;
	public GameObject quenchTab_Obj;
	public GameObject quenchMain_Obj;
	public GameObject quenchGrid_Obj;
	public GameObject alphaMask_Image;
	public ScrollRect mQuenchScroll;
	/// <summary>
	/// One board per soul slot, indexed from zero. SetMainCharacterInfo writes slot i into element
	/// i, so a character's slot data must not have more entries than this array holds.
	/// </summary>
	public GameObject[] SoulBoard_Obj = new GameObject[6];
	/// <summary>
	/// Pooled bonus rows currently spawned; PopulateAddValue and OnOut hand them back to the pool.
	/// </summary>
	List<GameObject> plusValueList = new List<GameObject>();

	/// <summary>
	/// Active main tab as an ENUM.SoulTab value; it persists across character changes, so
	/// SetMainCharacterInfo reopens the same tab.
	/// </summary>
	public int tabType = 1;
	public GameObject[] exclusive_Obj = new GameObject[3];
	public GameObject quenchSoul_Obj;
	public List<GameObject> quenchSoulobjList;
	/// <summary>
	/// Pool key shared by SpawnQuench, SetQuench and OnOut for the quench objects.
	/// </summary>
	public const string QUENCHSOUL = "quenchSoul_Obj";
	/// <summary>
	/// Parent containers for quench objects, one per quench group, in the order SetQuench walks the
	/// groups.
	/// </summary>
	public GameObject[] quenchSoulList = new GameObject[3];
	public GameObject quenchTab1_Obj;
	public GameObject quenchTab2_Obj;
	public GameObject quenchPower_Obj;
	public GameObject starPower_Obj;
	public int quenchTabType = 1;
	/// <summary>
	/// Group picked by the latest SetQuenchPosition snap: 0, 1 or 2.
	/// </summary>
	public int quenchGroup;
	/// <summary>
	/// Group whose bonuses are on screen. A value of -1 means none yet: it makes SetQuenchPower and
	/// SetStarPower do nothing and forces the first snap to refresh.
	/// </summary>
	public int nowQuenchGroup = -1;
	public Text[] quenchPower_Text = new Text[3];
	public Text[] starPower_Text = new Text[3];
	public GameObject action_Btn;
	public GameObject SelectSoul;
	/// <summary>
	/// Set by StatusToReplace and cleared, together with the alpha mask, by either tab switch.
	/// </summary>
	public bool StatusReplace;
	int replaceItem;
	string replaceItemID;
	public GameObject helpBtnObj;
	int changeSpace;
	/// <summary>
	/// Origin unit recorded by StatusToReplace together with change_soul_id.
	/// </summary>
	public int originUnit_id;
	public string change_soul_id;
	/// <summary>
	/// Anchored position the portrait is reset to before each new character texture is applied.
	/// </summary>
	Vector2 defaultPosi = new Vector2(-140, -170);

	void Start()
	{
		// Every button routes to OnClickFunction, which tells them apart by comparing the sender
		// with these fields.
		EventListener.Get(rightTab1_Obj).onClick = OnClickFunction;
		EventListener.Get(rightTab2_Obj).onClick = OnClickFunction;
		EventListener.Get(action_Btn).onClick = OnClickFunction;
		EventListener.Get(quenchTab1_Obj).onClick = OnClickFunction;
		EventListener.Get(quenchTab2_Obj).onClick = OnClickFunction;
		EventListener.Get(helpBtnObj).onClick = OnClickFunction;
   	}

	public override void SetInfo(params object[] _data)
	{
		// Only the first argument is read, with 0 given to Utility.LoadInt as its fallback.
		nowFocusCharacter = Utility.LoadInt(_data[0], 0);
	}

	public override void In()
	{
		AssetBundleManager.Instance.LoadBackground ("gacha_bg", Bg_RawImage, true);
		// The rest of the setup, including base.In, waits for this request's OnGetSoulList
		// callback.
		GameAPI.Instance.Player_Get_Soul_List (OnGetSoulList, lockButton: true);
		tabType = 1;
		// Tab captions are localized each time the panel opens.
		Utility.GetComponent <Text> (rightTab1_Obj, "Tab_Text").text = Localization.GetString ("030000004");
		Utility.GetComponent <Text> (rightTab2_Obj, "Tab_Text").text = Localization.GetString ("030000005");
		Utility.GetComponent <Text> (quenchTab1_Obj, "Tab_Text").text = Localization.GetString ("030000019");
		Utility.GetComponent <Text> (quenchTab2_Obj, "Tab_Text").text = Localization.GetString ("030000020");
	}

	void Update()
	{
	}

	void OnGetSoulList(bool isSuccess,int errorCode,object mobj)
	{
		// Queues head images for every character whose master data marks it open, before the panel
		// becomes visible.
		foreach (string key in GameAPI.Instance.GetMaster_Data().character_data.data_Dict.Keys) 
		{
			if ((int)GameAPI.Instance.GetMaster_Data().character_data.GetData (key).char_open == (int)ENUM.IsOpen.ON)
			{
				AssetBundleManager.Instance.LoadCharacterHead (key);
			}
		}
		// Runs only once the soul list has arrived, because the slot boards and tab builders read
		// it.
		SetMainCharacterInfo(nowFocusCharacter);
		// base.In runs inside the preload callback, so the panel appears only after its assets are
		// ready.
		AssetBundleManager.Instance.Preload(() =>
			{
				base.In();
			}, true
		);
	}
		
	protected override void OnIn()
	{
	}

	protected override void OnOut()
	{
		// Drops texture references and returns both sets of pooled objects when the panel closes.
		Bg_RawImage.texture = null;
		character_RawImage.texture = null;
		PoolManager.Instance.DespawnList (PLUSVALUEOBJ, plusValueList);
		PoolManager.Instance.DespawnList (QUENCHSOUL, quenchSoulobjList);
		// Clears the icon sprite on each object still referenced by plusValueList after the
		// despawn call.
		foreach (GameObject i in plusValueList) 
		{
			Utility.GetComponent <Image> (i, "TypeIcon_Image").sprite = null;
		}
	}

	/// <summary>
	/// Rebuilds everything tied to the focused character: the portrait, the name with its quality
	/// tag and color, the six slot boards, the bonus rows and the active tab.
	/// </summary>
	public void SetMainCharacterInfo(int unit_id)
	{
		// The mask and portrait stay hidden until the new texture finishes loading; the load
		// callback then re-enables the portrait.
		alphaMask_Image.SetActive (false);
		character_RawImage.gameObject.SetActive (false);
		nowFocusCharacter = unit_id;
		AssetBundleManager.Instance.LoadCharacter (Utility.LoadString (nowFocusCharacter), character_RawImage, false, () => 
		{
			character_RawImage.gameObject.SetActive (true);
		}
		);
		// The position is reset before SetCharTexture applies the wide display texture.
		character_RawImage.GetComponent <RectTransform>().anchoredPosition = this.defaultPosi;
		GameManager.Instance.SetCharTexture (ENUM.CharDisplayType.wide,
			unit_id.ToString (),
			character_RawImage);
		
		string strName = Localization.GetString (DataManager.Instance.GetCharacterData (Utility.LoadString (nowFocusCharacter)).name.ToString ());
		// The quality tag comes from the quality display row matching the player's quality_lv for
		// this unit. It is appended to the name only when Utility.StringCheck accepts it.
		string qualityTag = GameAPI.Instance.GetMaster_Data ().quality_disp_data.GetData ( 
            GameAPI.Instance.GetPlayer_Unit ().unit_data.GetData (Utility.LoadString (nowFocusCharacter)).quality_lv.ToString ()).quality_tag;
        characterName_Text.text = strName + (Utility.StringCheck (qualityTag) ? qualityTag : string.Empty);
        // The name color is looked up in CONST.characterQualityDic using the same row's
        // equip_frame, cast to ENUM.CharacterQuality.
        characterName_Text.color = CONST.characterQualityDic[(ENUM.CharacterQuality) 
            GameAPI.Instance.GetMaster_Data ().quality_disp_data.GetData (
				GameAPI.Instance.GetPlayer_Unit ().unit_data.GetData ( 
					Utility.LoadString (nowFocusCharacter)).quality_lv.ToString()).equip_frame];
		soulPlus_Text.text = Localization.GetString ("030000001");
		// Each slot i is shown with number i + 1 in one of three states. It is filled with the
		// equipped soul, or open but empty while i is below the player's soul_number, or locked
		// with the user_lv stored in soul_number_data under key i + 1. For example, with
		// soul_number 4, an empty slot at i = 3 is open, and one at i = 4 is locked with the level
		// stored under key 5.
		for (int i = 0; i < DataManager.Instance.GetUnitSoulData (nowFocusCharacter).Length; i++) 
		{
			if (DataManager.Instance.GetUnitSoulData (nowFocusCharacter) [i] != null) 
			{
				SoulBoard_Obj [i].GetComponent<SoulBoardObj> ().SetInfo (true,DataManager.Instance.GetUnitSoulData (nowFocusCharacter) [i], 0, i + 1);
			} 
			else 
			{
				if (i < GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_number) {
					SoulBoard_Obj [i].GetComponent<SoulBoardObj> ().SetInfo (true,null, 0, i + 1);
				} 
				else 
				{
					SoulBoard_Obj [i].GetComponent<SoulBoardObj> ().SetInfo (false,null, GameAPI.Instance.GetMaster_Data ().soul_number_data.GetData((i + 1).ToString()).user_lv, i + 1);
				}
			}
		}
			
		// Bonus rows and the active tab are rebuilt last, since both read nowFocusCharacter and
		// the soul data prepared above.
		PopulateAddValue ();
		SwitchTabType (tabType);
	}

    /// <summary>
    /// Rebuilds one bonus row per key in the character's soul value data, after returning the
    /// previous rows to the pool.
    /// </summary>
    void PopulateAddValue()
    {
        PoolManager.Instance.DespawnList(PLUSVALUEOBJ, plusValueList);

        foreach (int i in DataManager.Instance.GetUnitSoulValueData(nowFocusCharacter).Keys)
        {
            GameObject gObj = PoolManager.Instance.SpawnInList(PLUSVALUEOBJ, plusValue_Obj, plusValueList);

            Utility.GetComponent<Text>(gObj, "Title_Text").text = DataManager.Instance.GetValueTypeString(DataManager.Instance.GetUnitSoulValueData(nowFocusCharacter)[i].value_type);
            // The icon sprite name is the fixed prefix followed by value_type, so each value type
            // needs a matching sprite.
            Utility.GetComponent<Image>(gObj, "TypeIcon_Image").sprite = SpriteManager.Instance.LoadSprite("member_icon_fightingValue_" + DataManager.Instance.GetUnitSoulValueData(nowFocusCharacter)[i].value_type);
            // The value is formatted by DataManager for its value_type and prefixed with a plus
            // sign.
            Utility.GetComponent<Text>(gObj, "Value_Text").text = "+" + DataManager.Instance.GetValueString(DataManager.Instance.GetUnitSoulValueData(nowFocusCharacter)[i].value_type,
                                                DataManager.Instance.GetUnitSoulValueData(nowFocusCharacter)[i].value_addition);
            gObj.SetActive(true);
        }
      
    }


	/// <summary>
	/// Rebuilds the quench objects for every group of the focused character, choosing for each
	/// required item which owned soul to show and with what ENUM.QuenchSoulBoard status.
	/// </summary>
	void SetQuench()
	{
		PoolManager.Instance.DespawnList (QUENCHSOUL, quenchSoulobjList);
		int index = 0;
		// Each key is one quench group. index counts groups, not souls: all souls of a group go
		// under quenchSoulList[index], and index advances only after the inner loop.
		foreach (string key in GameAPI.Instance.GetMaster_Data().soul_quench_data.GetData (nowFocusCharacter.ToString()).data_list.data_Dict.Keys) 
		{
			// eng_quench lists the item ids the group needs; one quench object is spawned for each
			// entry.
			foreach (string name in GameAPI.Instance.GetMaster_Data().soul_quench_data.GetData (nowFocusCharacter.ToString()).data_list.GetData(key).eng_quench)
			{
				APIClass.Player_Get_Soul_List.Soul_Data soulData = new APIClass.Player_Get_Soul_List.Soul_Data ();
				int status = 0;
				// Starts at -1 so that a zero-star soul still beats it in the strict comparisons
				// below.
				int starPower = -1;
				// First pass looks for a soul with this item id already equipped on the focused
				// character. If several match, the last one in dictionary order wins.
				foreach (string soulKey in GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.data_Dict.Keys) 
				{
					if (GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey).item_id == name &&
						GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey).unit_id == nowFocusCharacter) 
					{
						soulData = GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey);	
						status = (int)ENUM.QuenchSoulBoard.Equip;
					}
				}

				// Second pass runs only when the first found nothing. It takes the highest-star
				// unequipped soul (unit_id 0); the comparison is strict, so with stars 2, 5, 5 the
				// first 5 found stays. The status depends on whether the character still has a
				// free slot.
				if (!Utility.StringCheck (soulData.item_id)) 
				{
					foreach (string soulKey in GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.data_Dict.Keys) 
					{
						if (GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey).item_id == name &&
							GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey).unit_id == 0 &&
							GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey).star > starPower) 
						{
							soulData = GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey);
							starPower = soulData.star;
							if (DataManager.Instance.isSoulEmptySpace (nowFocusCharacter))
								status = (int)ENUM.QuenchSoulBoard.Empty;
							else
								status = (int)ENUM.QuenchSoulBoard.EquipReplace;
						}
					}	
				}

				// Third pass takes the highest-star soul with this item id held by any unit, again
				// split by whether a free slot exists.
				if (!Utility.StringCheck (soulData.item_id)) 
				{
					foreach (string soulKey in GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.data_Dict.Keys) 
					{
						if (GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey).item_id == name &&
							GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey).star > starPower) 
						{
							soulData = GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey);
							starPower = soulData.star;
							if(DataManager.Instance.isSoulEmptySpace (nowFocusCharacter))
								status = (int)ENUM.QuenchSoulBoard.EquipUnknown;
							else
								status = (int)ENUM.QuenchSoulBoard.EquipUnknownReplace;
						}
					}	
				}

				// Nothing owned: the object shows a placeholder carrying the item id with star 0
				// and status None.
				if (!Utility.StringCheck (soulData.item_id)) {
					soulData.item_id = name;
					soulData.star = 0;
					status = (int)ENUM.QuenchSoulBoard.None;
				}

				SpawnQuench (status, soulData, index);
			}
			index++;
		}
		// After spawning, the quench sub-tab is reapplied and the bonus texts are refreshed for
		// the last snapped group. The scroll then jumps back to the top.
		SwitchQuenchTabType (quenchTabType);
		SetQuenchPower (nowQuenchGroup);
		SetStarPower (nowQuenchGroup);
		mQuenchScroll.verticalNormalizedPosition = 1.0f;
    }

	/// <summary>
	/// 羁绊总融合数值
	/// </summary>
	public void SetQuenchPower(int quenchGrouptype)
	{
		// A value of -1 means no group has snapped yet; the texts then keep their previous
		// contents.
		if (quenchGrouptype != -1) 
		{
			// Three tier lines are built. The number passed to each localized string (2, 3, 4)
			// matches the power count that highlights that line below.
			quenchPower_Text [0].text = Localization.GetString ("030000021",2) + 
				DataManager.Instance.GetValueTypeString (DataManager.Instance.GetQuench_Data (nowFocusCharacter, quenchGrouptype) [0].value_type) + 
				DataManager.Instance.GetValueString(DataManager.Instance.GetQuench_Data (nowFocusCharacter, quenchGrouptype) [0].value_type, 
				DataManager.Instance.GetQuench_Data (nowFocusCharacter, quenchGrouptype) [0].value_addition);
			quenchPower_Text [1].text = Localization.GetString ("030000021",3) + 
				DataManager.Instance.GetValueTypeString (DataManager.Instance.GetQuench_Data (nowFocusCharacter, quenchGrouptype) [1].value_type) + 
				DataManager.Instance.GetValueString(DataManager.Instance.GetQuench_Data (nowFocusCharacter, quenchGrouptype) [1].value_type, 
					DataManager.Instance.GetQuench_Data (nowFocusCharacter, quenchGrouptype) [1].value_addition);
			quenchPower_Text [2].text = Localization.GetString ("030000021",4) + 
				DataManager.Instance.GetValueTypeString (DataManager.Instance.GetQuench_Data (nowFocusCharacter, quenchGrouptype) [2].value_type) + 
				DataManager.Instance.GetValueString(DataManager.Instance.GetQuench_Data (nowFocusCharacter, quenchGrouptype) [2].value_type,	
					DataManager.Instance.GetQuench_Data (nowFocusCharacter, quenchGrouptype) [2].value_addition);

			// Only the tier equal to the group's quench power count turns white. For example, a
			// count of 3 lights the second line, while 0, 1 or 5 leave all three gray.
			switch (DataManager.Instance.GetQuenchPowerCount (nowFocusCharacter, quenchGrouptype)) 
			{
			case 2:
				quenchPower_Text [0].color = Color.white;
				quenchPower_Text [1].color = Color.gray;
				quenchPower_Text [2].color = Color.gray;
				break;
			case 3:
				quenchPower_Text [0].color = Color.gray;
				quenchPower_Text [1].color = Color.white;
				quenchPower_Text [2].color = Color.gray;
				break;
			case 4:
				quenchPower_Text [0].color = Color.gray;
				quenchPower_Text [1].color = Color.gray;
				quenchPower_Text [2].color = Color.white;
				break;
			default:
				quenchPower_Text [0].color = Color.gray;
				quenchPower_Text [1].color = Color.gray;
				quenchPower_Text [2].color = Color.gray;
				break;
			}
		}
	}

	/// <summary>
	/// 羁绊总融合数值
	/// </summary>
	public void SetStarPower(int quenchGrouptype)
	{
		if (quenchGrouptype != -1) {
			// starStep holds this group's three star thresholds; they label the lines and decide
			// which line lights up.
			int[] starStep = DataManager.Instance.GetStar_DataKey (nowFocusCharacter, quenchGrouptype);
			starPower_Text [0].text = Localization.GetString ("030000022", starStep [0]) + 
				DataManager.Instance.GetValueTypeString (DataManager.Instance.GetStar_Data (nowFocusCharacter, quenchGrouptype) [0].value_type) +
				DataManager.Instance.GetValueString(DataManager.Instance.GetStar_Data (nowFocusCharacter, quenchGrouptype) [0].value_type, 
					DataManager.Instance.GetStar_Data (nowFocusCharacter, quenchGrouptype) [0].value_addition);
			starPower_Text [1].text = Localization.GetString ("030000022", starStep [1]) + 
				DataManager.Instance.GetValueTypeString (DataManager.Instance.GetStar_Data (nowFocusCharacter, quenchGrouptype) [1].value_type) +
				DataManager.Instance.GetValueString(DataManager.Instance.GetStar_Data (nowFocusCharacter, quenchGrouptype) [1].value_type, 
					DataManager.Instance.GetStar_Data (nowFocusCharacter, quenchGrouptype) [1].value_addition);
			starPower_Text [2].text = Localization.GetString ("030000022", starStep [2]) + 
				DataManager.Instance.GetValueTypeString (DataManager.Instance.GetStar_Data (nowFocusCharacter, quenchGrouptype) [2].value_type) +
				DataManager.Instance.GetValueString(DataManager.Instance.GetStar_Data (nowFocusCharacter, quenchGrouptype) [2].value_type, 
					DataManager.Instance.GetStar_Data (nowFocusCharacter, quenchGrouptype) [2].value_addition);

			// The highlighted tier is the highest threshold reached but not the next one. With
			// starStep {3, 6, 9} and a star count of 7, only the second line is white; below 3 all
			// stay gray, and 9 or more lights the third.
			if (DataManager.Instance.GetQuenchStarCount (nowFocusCharacter, quenchGrouptype) >= starStep [0] &&
				DataManager.Instance.GetQuenchStarCount (nowFocusCharacter, quenchGrouptype) < starStep [1]) 
			{
				starPower_Text [0].color = Color.white;
				starPower_Text [1].color = Color.gray;
				starPower_Text [2].color = Color.gray;
			} 
			else if (DataManager.Instance.GetQuenchStarCount (nowFocusCharacter, quenchGrouptype) >= starStep [1] &&
				DataManager.Instance.GetQuenchStarCount (nowFocusCharacter, quenchGrouptype) < starStep [2]) 
			{
				starPower_Text [0].color = Color.gray;
				starPower_Text [1].color = Color.white;
				starPower_Text [2].color = Color.gray;
			} 
			else if (DataManager.Instance.GetQuenchStarCount (nowFocusCharacter, quenchGrouptype) >= starStep [2]) 
			{
				starPower_Text [0].color = Color.gray;
				starPower_Text [1].color = Color.gray;
				starPower_Text [2].color = Color.white;
			} 
			else 
			{
				starPower_Text [0].color = Color.gray;
				starPower_Text [1].color = Color.gray;
				starPower_Text [2].color = Color.gray;
			}
		}
	}
		
	/// <summary>
	/// Takes a pooled quench object, places it under the container for its group, names it after
	/// the item id, applies the soul and status, calls its OnClick, and only then activates it.
	/// </summary>
	void SpawnQuench(int status, APIClass.Player_Get_Soul_List.Soul_Data soul_item, int index)
	{
		GameObject tempObj = PoolManager.Instance.SpawnInList(QUENCHSOUL, quenchSoul_Obj, quenchSoulobjList);
		// Reparenting into quenchSoulList[index] requires index to stay within its three
		// containers.
		tempObj.transform.parent = quenchSoulList [index].transform;
		tempObj.name = soul_item.item_id;
		tempObj.GetComponent<QuenchObj> ().SetQuenchInfo (soul_item, status);
		tempObj.GetComponent<QuenchObj> ().OnClick ();
		tempObj.SetActive(true);
	}

	public void CloseAllQuenchSelect()
	{
		foreach (GameObject i in quenchSoulobjList) 
		{
			i.GetComponent<QuenchObj> ().SetSelect (false);
		}
	}

	/// <summary>
	/// The stored object is what action_Btn acts on: a click calls ActionMove on its QuenchObj.
	/// </summary>
	public void SetSelectSoul(GameObject mselectobj)
	{
		SelectSoul = mselectobj;
	}
		
	/// <summary>
	/// Fills the exclusive slots using the same four-step choice as SetQuench, but with
	/// ENUM.ExclusiveSoulStatus. Each key of the character's soul_elc_data is an item id, and the
	/// n-th key goes to exclusive_Obj[n], so the data must not hold more keys than that array.
	/// </summary>
	void SetExclusive()
	{
		int index = 0;
		foreach (string key in GameAPI.Instance.GetMaster_Data().soul_elc_data.GetData (nowFocusCharacter.ToString()).soul_data.data_Dict.Keys) 
		{
			APIClass.Player_Get_Soul_List.Soul_Data soulData = new APIClass.Player_Get_Soul_List.Soul_Data ();
			int status = (int)ENUM.ExclusiveSoulStatus.None;
            int starPower = -1;
			foreach (string soulKey in GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.data_Dict.Keys) 
			{
				if (GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey).item_id == key &&
					GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey).unit_id == nowFocusCharacter) 
				{
					soulData = GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey);	
					status = (int)ENUM.ExclusiveSoulStatus.Equip;
				}
			}

			if (!Utility.StringCheck (soulData.item_id)) 
			{
				foreach (string soulKey in GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.data_Dict.Keys) 
				{
					if (GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey).item_id == key &&
						GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey).unit_id == 0 &&
						GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey).star > starPower) 
					{
						soulData = GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey);
						starPower = soulData.star;
						if (DataManager.Instance.isSoulEmptySpace (nowFocusCharacter))
							status = (int)ENUM.ExclusiveSoulStatus.Empty;
						else
							status = (int)ENUM.ExclusiveSoulStatus.EquipReplace;
					}
				}	
			}

			if (!Utility.StringCheck (soulData.item_id)) 
			{
				foreach (string soulKey in GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.data_Dict.Keys) 
				{
					if (GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey).item_id == key &&
						GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey).star > starPower) 
					{
						soulData = GameAPI.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soulKey);
						starPower = soulData.star;
						if(DataManager.Instance.isSoulEmptySpace (nowFocusCharacter))
							status = (int)ENUM.ExclusiveSoulStatus.EquipUnknown;
						else
							status = (int)ENUM.ExclusiveSoulStatus.EquipUnknownReplace;
					}
				}	
			}

			if (!Utility.StringCheck (soulData.item_id)) {
				soulData.item_id = key;
				soulData.star = 0;
				status = (int)ENUM.ExclusiveSoulStatus.None;
			}


			// Each slot receives the character id along with the chosen soul and its status.
			exclusive_Obj [index].GetComponent<ExclusiveObj> ().SetInfo (nowFocusCharacter, soulData, status);
			index++;
		}
	}

	/// <summary>
	/// Every switch leaves replace mode and hides the mask, so a pending StatusToReplace does not
	/// carry into the other tab.
	/// </summary>
	void SwitchTabType(int type)
	{
		tabType = type;
		StatusReplace = false;
		alphaMask_Image.SetActive (false);
		exclusiveTab_Obj.SetActive (type == (int)ENUM.SoulTab.Exlusive);
		exclusiveMain_Obj.SetActive (type == (int)ENUM.SoulTab.Exlusive);
		quenchTab_Obj.SetActive (type == (int)ENUM.SoulTab.Quench);
		quenchMain_Obj.SetActive (type == (int)ENUM.SoulTab.Quench);
		
		switch(type)
		{
			case (int)ENUM.SoulTab.Exlusive:
				Utility.GetComponent <Image> (rightTab1_Obj, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite (CONST.TAB_V_ON_SPRITE_NAME);
				Utility.GetComponent <Image> (rightTab2_Obj, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite (CONST.TAB_V_OFF_SPRITE_NAME);
				// Sibling index 2 places the active tab later in its parent's order, so Unity UI
				// draws it above the inactive one at index 0.
				rightTab1_Obj.transform.SetSiblingIndex (2);
				rightTab2_Obj.transform.SetSiblingIndex (0);
				// Tab content is rebuilt on each switch, not cached.
				SetExclusive ();
				break;
			case (int)ENUM.SoulTab.Quench:
				Utility.GetComponent <Image> (rightTab1_Obj, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite (CONST.TAB_V_OFF_SPRITE_NAME);
				Utility.GetComponent <Image> (rightTab2_Obj, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite (CONST.TAB_V_ON_SPRITE_NAME);
				rightTab1_Obj.transform.SetSiblingIndex (0);
				rightTab2_Obj.transform.SetSiblingIndex (2);
				SetQuench ();
				break;
		}
	}

	/// <summary>
	/// Only toggles which bonus panel is visible and restyles the two sub-tabs; the quench objects
	/// themselves are not rebuilt.
	/// </summary>
	void SwitchQuenchTabType(int type)
	{
		quenchTabType = type;
		StatusReplace = false;
		alphaMask_Image.SetActive (false);
		quenchPower_Obj.SetActive (type == (int)ENUM.QuenchTab.Power);
		starPower_Obj.SetActive (type == (int)ENUM.QuenchTab.StarPower);

		switch(type)
		{
			case (int)ENUM.QuenchTab.Power:
				Utility.GetComponent <Image> (quenchTab1_Obj, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite (CONST.TAB_V_ON_SPRITE_NAME);
				Utility.GetComponent <Image> (quenchTab2_Obj, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite (CONST.TAB_V_OFF_SPRITE_NAME);
				quenchTab1_Obj.transform.SetSiblingIndex (2);
				quenchTab2_Obj.transform.SetSiblingIndex (0);
				break;
			case (int)ENUM.QuenchTab.StarPower:
				Utility.GetComponent <Image> (quenchTab1_Obj, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite (CONST.TAB_V_OFF_SPRITE_NAME);
				Utility.GetComponent <Image> (quenchTab2_Obj, "TabBg_Image").sprite = SpriteManager.Instance.LoadSprite (CONST.TAB_V_ON_SPRITE_NAME);
				quenchTab1_Obj.transform.SetSiblingIndex (0);
				quenchTab2_Obj.transform.SetSiblingIndex (2);
				break;
		}
	}

	/// <summary>
	/// Enters replace mode: records the unit the soul comes from and the soul id, and shows the
	/// mask until a tab switch clears it.
	/// </summary>
	public void StatusToReplace(int origin_unit_id, string soul_id)
	{
		originUnit_id = origin_unit_id;
		change_soul_id = soul_id;
		StatusReplace = true;
		alphaMask_Image.SetActive (true);
	}

	void OnClickFunction(GameObject btn)
	{
		if (btn == this.rightTab1_Obj) 
		{
			AudioManager.Instance.PlayEffect ("sys_ui_bo");
			SwitchTabType ((int)ENUM.SoulTab.Exlusive);	
		} 
		else if (btn == this.rightTab2_Obj) 
		{
			AudioManager.Instance.PlayEffect ("sys_ui_bo");
			SwitchTabType ((int)ENUM.SoulTab.Quench);
		} 
		else if (btn == this.action_Btn) 
		{
			AudioManager.Instance.PlayEffect ("sys_ui_con02");
			// Relies on SetSelectSoul having stored an object that carries a QuenchObj.
			SelectSoul.GetComponent<QuenchObj> ().ActionMove ();
		}
		else if (btn == this.quenchTab1_Obj) 
		{
			AudioManager.Instance.PlayEffect ("sys_ui_bo");
			SwitchQuenchTabType ((int)ENUM.QuenchTab.Power);	
		} 
		else if (btn == this.quenchTab2_Obj) 
		{
			AudioManager.Instance.PlayEffect ("sys_ui_bo");
			SwitchQuenchTabType ((int)ENUM.QuenchTab.StarPower);
		} 
		else if (btn == this.helpBtnObj) 
		{
			AudioManager.Instance.PlayEffect ("sys_ui_con02");
			// The help popup receives its text key before it is shown.
			PanelManager.Instance.SetPopPanelInfo (ENUM.PopPanelType.Information, "030000023");
			PanelManager.Instance.ShowPopPanel (ENUM.PopPanelType.Information);
		}
	}
		
	/// <summary>
	/// Labels and colors the action button for a quench status. Close keeps the current background
	/// sprite and tints the whole button gray; the other cases set a sprite and restore white. Any
	/// status outside these cases leaves the button unchanged.
	/// </summary>
	public void SetQuenchActionBtn(int status)
	{
		switch (status) 
		{
			case (int)ENUM.QuenchStatus.Close: 
				Utility.GetComponent <Text> (action_Btn, "Title_Text").text = Localization.GetString ("030000006");
				Utility.SetColor (action_Btn.transform, Color.gray);
				break;
			case (int)ENUM.QuenchStatus.Equip: 
				Utility.GetComponent <Text> (action_Btn, "Title_Text").text = Localization.GetString ("030000006");
				Utility.GetComponent <Image> (action_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite (CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
				Utility.SetColor (action_Btn.transform, Color.white);
				break;
			case (int)ENUM.QuenchStatus.EquipUnknown: 
				Utility.GetComponent <Text> (action_Btn, "Title_Text").text = Localization.GetString ("030000006");
				Utility.GetComponent <Image> (action_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite (CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
				Utility.SetColor (action_Btn.transform, Color.white);
				break; 
			// Both replace statuses share the yellow sprite and the same label, which differs from
			// the plain equip label.
			case (int)ENUM.QuenchStatus.EquipReplace: 
				Utility.GetComponent <Text> (action_Btn, "Title_Text").text = Localization.GetString ("030000026");
				Utility.GetComponent <Image> (action_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite (CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
				Utility.SetColor (action_Btn.transform, Color.white);
				break; 
			case (int)ENUM.QuenchStatus.EquipUnknownReplace: 
				Utility.GetComponent <Text> (action_Btn, "Title_Text").text = Localization.GetString ("030000026");
				Utility.GetComponent <Image> (action_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite (CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
				Utility.SetColor (action_Btn.transform, Color.white);
				break; 
			case (int)ENUM.QuenchStatus.None: 
				Utility.GetComponent <Text> (action_Btn, "Title_Text").text = Localization.GetString ("030000007");
				Utility.GetComponent <Image> (action_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite (CONST.COMMON_BUTTON_RED_TYPE_TWO);
				Utility.SetColor (action_Btn.transform, Color.white);
				break; 
		}
	}

	/// <summary>
	/// Snaps the quench grid to the nearest of three rest positions after scrolling and derives the
	/// group from it. A y above -70 goes to -30 (group 2), below -155 goes to -199 (group 0), and
	/// anything else goes to -115 (group 1). For example, y = -100 snaps to -115 and selects group
	/// 1.
	/// </summary>
	public void SetQuenchPosition()
	{

		if (quenchGrid_Obj.transform.localPosition.y > (float)-70) 
		{
			quenchGrid_Obj.transform.localPosition = new Vector3 (quenchGrid_Obj.transform.localPosition.x, -30,quenchGrid_Obj.transform.localPosition.z);
			quenchGroup = 2;
		} 
		else if (quenchGrid_Obj.transform.localPosition.y < (float)-155) 
		{
			quenchGrid_Obj.transform.localPosition = new Vector3 (quenchGrid_Obj.transform.localPosition.x, -199,quenchGrid_Obj.transform.localPosition.z);
			quenchGroup = 0;
		} 
		else
		{
			quenchGrid_Obj.transform.localPosition = new Vector3 (quenchGrid_Obj.transform.localPosition.x, -115,quenchGrid_Obj.transform.localPosition.z);
			quenchGroup = 1;
		}

		// Bonus texts are rebuilt only when the group changes; the initial -1 makes the first snap
		// always refresh them.
		if (quenchGroup != nowQuenchGroup) 
		{
			nowQuenchGroup = quenchGroup;
			SetQuenchPower (nowQuenchGroup);
			SetStarPower (nowQuenchGroup);
		}
	}
}
