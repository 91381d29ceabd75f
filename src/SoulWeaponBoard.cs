/*
 * Drives one soul weapon slot on a character's board, showing it as open and empty, locked behind
 * a level, or filled with a weapon. SetInfo stores the slot's weapon data and space number, and
 * the click handlers read them later. Clicking a filled slot hands its weapon to the soul weapon
 * main panel for selection. When that panel is in replace mode, the click instead starts a chain
 * of server calls in which each callback starts the next step and patches the cached player list.
 * Clicking a slot numbered beyond the player's unlocked count offers to buy the next slot.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class SoulWeaponBoard : MonoBehaviour
{
	/// <summary>
	/// Shown for both the empty and the locked state; its Plus_Image and LvOpen_Text children tell
	/// the two apart.
	/// </summary>
	public GameObject emptyorLock_Obj;
	/// <summary>
	/// Shown only when the slot holds a weapon, and it must carry an Item_OneSlot2 component.
	/// </summary>
	public GameObject soulWeapon_Obj;

	/// <summary>
	/// Null for an empty or locked slot, yet ItemClick and the callback chain read its id and
	/// space, so they rely on SetInfo having been given data.
	/// </summary>
	private APIClass.Player_Get_Lng_List.Lng_Data mSoulWeaponData;
	/// <summary>
	/// Slot number, compared with lng_number to decide whether the slot can be bought, and written
	/// as the target space when a weapon is equipped.
	/// </summary>
	private int mSpace;

	// Use this for initialization
	void Start()
	{
		// Only the empty or locked object gets this handler here; the filled slot reacts through
		// the ItemClick callback passed in SetInfo.
		EventListener.Get(emptyorLock_Obj).onClick = OnClickFunction;
	}

	// Update is called once per frame
	void Update()
	{

	}

	public void SetInfo(bool isOpen, int openLV, int space, APIClass.Player_Get_Lng_List.Lng_Data mdata = null)
	{
		mSoulWeaponData = mdata;
		mSpace = space;
		// Puts both children back to the empty look first, because a previous locked call on this
		// reused component may have changed them.
		emptyorLock_Obj.transform.Find("Plus_Image").gameObject.SetActive(true);
		ElneRo.Utility.GetComponent<Text>(emptyorLock_Obj, "LvOpen_Text").gameObject.SetActive(false);
		// Branch order matters: a closed slot shows the lock even when data is passed, since the
		// first test needs isOpen and the second catches every closed case.
		if (mdata == null && isOpen)
		{
			emptyorLock_Obj.SetActive(true);
			soulWeapon_Obj.SetActive(false);
		}
		else if (!isOpen)
		{
			emptyorLock_Obj.SetActive(true);
			soulWeapon_Obj.SetActive(false);
			ElneRo.Utility.GetComponent<Text>(emptyorLock_Obj, "LvOpen_Text").gameObject.SetActive(true);
			// The localized text is formatted with openLV, the level at which the slot opens.
			ElneRo.Utility.GetComponent<Text>(emptyorLock_Obj, "LvOpen_Text").text = ElneRo.Localization.GetString("030000003", openLV);
			emptyorLock_Obj.transform.Find("Plus_Image").gameObject.SetActive(false);
		}
		else
		{
			emptyorLock_Obj.SetActive(false);
			soulWeapon_Obj.SetActive(true);
			// The item level shows as the slot level, and ItemClick becomes the click callback.
			soulWeapon_Obj.GetComponent<Item_OneSlot2>().SetInfo(mdata.item_id, 0, mdata.lv, ENUM.ItemOneSlotType.Item, ItemClick);
		}
	}

	/// <summary>
	/// Runs the replace flow when the main panel's inReplace is set, and otherwise hands this
	/// slot's weapon to WeaponSelect with true. In the replace flow, the panel's focused weapon
	/// (mFocusData) is looked up in the cached list. If CheckSameSoulWeapon reports a clash for the
	/// focused character, this slot and the value_type, a toast is shown and nothing is sent.
	/// Otherwise, if the focused weapon sits on a unit, it is first sent with 2 for that unit via
	/// OnRemoveElseSoulWeapon; if not, this slot's weapon is sent with 2 straight to
	/// OnRemoveSoulWeapon.
	/// </summary>
	private void ItemClick()
	{
		int index = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
		if (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).inReplace)
		{
            var currentSelect = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id);
            // Master soul weapon row for the focused weapon's item, supplying value_type for the
            // clash check.
            var selectData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().soul_weapon_data.GetData(currentSelect.item_id);
            if (MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoulWeapon(index, currentSelect.item_id, mSpace, selectData.value_type))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(ElneRo.Localization.GetString("015000009"), 1f);
            }
            else if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id).unit_id != 0)
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.unit_id,
                                                             MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id,
                                                             2,
                                                             MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.space, OnRemoveElseSoulWeapon);
            }
            else
            {
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(index, mSoulWeaponData.id, 2, mSoulWeaponData.space, OnRemoveSoulWeapon);
            }
		}
		else
		{
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).WeaponSelect(mSoulWeaponData, true);
		}
	}

	/// <summary>
	/// Runs the same replace or select flow as ItemClick for the filled object. For the empty or
	/// locked object it acts only when mSpace exceeds lng_number, so a click on an open empty slot
	/// does nothing.
	/// </summary>
	private void OnClickFunction(GameObject btn)
	{
		if (btn == soulWeapon_Obj)
		{
			int index = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
			if (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).inReplace)
			{
                var currentSelect = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id);
                var selectData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().soul_weapon_data.GetData(currentSelect.item_id);
                if (MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoulWeapon(index, currentSelect.item_id, mSpace, selectData.value_type))
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(ElneRo.Localization.GetString("015000009"), 1f);
                }
                else if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id).unit_id != 0)
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.unit_id,
                                                                                 MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id,
                                                                                 2,
                                                                                 MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.space, OnRemoveElseSoulWeapon);
                }
                else
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(index, mSoulWeaponData.id, 2, mSoulWeaponData.space, OnRemoveSoulWeapon);
                }
			}
			else
			{
				MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).WeaponSelect(mSoulWeaponData, true);
			}
		}
		else if (btn == emptyorLock_Obj)
		{
			// Example: with lng_number 3, clicking slot 5 reads the master row keyed "4" for its
			// user_lv and paid_quartz. Confirming then requests expansion to 4, one slot at a time
			// whichever locked slot was clicked.
			if (mSpace > MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_number)
			{
				MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
					ElneRo.Localization.GetString("030000027"),
					ElneRo.Localization.GetString("030000035",
												   MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().soul_weapon_number_data.GetData((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_number + 1).ToString()).user_lv,
												   MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().soul_weapon_number_data.GetData((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_number + 1).ToString()).paid_quartz),
					delegate { MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Expansion(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_number + 1, OnSoulWeaponSpaceExpansion); },
					delegate { MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage); });
			}
		}
	}

	/// <summary>
	/// Only success is handled. The cached lng_number goes up by one, then the main panel refreshes
	/// the focused character and the weapon list, and the popup closes.
	/// </summary>
	private void OnSoulWeaponSpaceExpansion(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			int index = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_number++;
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).RefreshInfo(index);
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).PopulateWeapon();
			MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(ENUM.PopPanelType.CommonMessage);
		}
	}

	/// <summary>
	/// Second step when the focused weapon was on a unit: clears its cached unit_id, then sends
	/// this slot's weapon with 2 and moves on to OnRemoveSoulWeapon. A failure shows a toast with
	/// the error code's localized string and ends the chain.
	/// </summary>
	private void OnRemoveElseSoulWeapon(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			int index = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id).unit_id = 0;
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(index,
                                                         mSoulWeaponData.id,
                                                         2,
                                                         mSoulWeaponData.space, OnRemoveSoulWeapon);
		}
		else
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(ElneRo.Localization.GetString(errorCode.ToString()), 1f);
	}

	/// <summary>
	/// Clears this slot weapon's cached unit_id, then sends the focused weapon with 1 for the
	/// focused character at mSpace, and OnEquipWeapon finishes the chain.
	/// </summary>
	private void OnRemoveSoulWeapon(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			int index = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(mSoulWeaponData.id).unit_id = 0;
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Lng_Equipped(index,
														 MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id,
														 1,
														 mSpace, OnEquipWeapon);
		}
		else
		{
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(ElneRo.Localization.GetString(errorCode.ToString()), 1f);
		}
	}

	/// <summary>
	/// Last step: the cache records the focused character as the focused weapon's unit_id and
	/// mSpace as its space, then the panel refreshes so the board and list redraw.
	/// </summary>
	private void OnEquipWeapon(bool isSuccess, int errorCode, object mobj)
	{
		if (isSuccess)
		{
			int index = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).nowFocusCharacter;
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id).unit_id = index;
			MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Lng_List().lng_data.GetData(MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).mFocusData.id).space = mSpace;
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).RefreshInfo(index);
			MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<SoulWeapon_Main>(ENUM.GamePanelType.SoulWeapon, ENUM.PanelType.Main).PopulateWeapon();
		}
		else
			MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(ElneRo.Localization.GetString(errorCode.ToString()), 1f);
	}
}
