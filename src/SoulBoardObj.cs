/*
 * Shows one soul slot on the board in one of three states: open with a soul, open and empty, or
 * locked until a user level is reached. Clicking an empty open slot opens the soul select popup
 * with no soul. Clicking a locked slot asks whether to buy the next slot, with its level and
 * quartz price taken from soul_number_data for soul_number + 1. Clicking a filled slot either
 * opens the select popup for that soul, or, when Soul_Main is in replace mode, runs a chain of
 * three equip requests. Each step in that chain starts only from the success callback of the one
 * before it and also updates the cached soul list.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class SoulBoardObj : MonoBehaviour {
    public GameObject item_Obj;
    public GameObject emptyorLock_Obj;
    public Text lvOpen_Text;
    private APIClass.Player_Get_Soul_List.Soul_Data soul_Data;
    private bool isOpenSpace;
    private int mSpace;

    void Start () {
        EventListener.Get (emptyorLock_Obj).onClick = OnClickEmpty;
    }

    void Update () {}

    public void SetInfo (bool isOpen, APIClass.Player_Get_Soul_List.Soul_Data itemdata, int openLV, int space) {
        isOpenSpace = isOpen;
        mSpace = space;
        // Plus_Image is turned back on first because the locked branch turns it off, and slots can
        // be set again with a new state.
        emptyorLock_Obj.transform.Find ("Plus_Image").gameObject.SetActive (true);
        // An open slot with null data falls through to the empty look.
        if (isOpen && itemdata != null) {
            soul_Data = itemdata;
            item_Obj.SetActive (true);
            emptyorLock_Obj.SetActive (false);
            item_Obj.GetComponent<Item_OneSlot2> ().SetInfo (itemdata.item_id, 0, itemdata.star, ENUM.ItemOneSlotType.Item, OnClickSoulBord);
        } else {
            item_Obj.SetActive (false);
            emptyorLock_Obj.SetActive (true);
            if (isOpen) {
                lvOpen_Text.gameObject.SetActive (false);
            } else {
                lvOpen_Text.gameObject.SetActive (true);
                lvOpen_Text.text = Localization.GetString ("030000003", openLV);
                emptyorLock_Obj.transform.Find ("Plus_Image").gameObject.SetActive (false);
            }
        }
    }

    void OnClickEmpty (GameObject btn) {
        if (isOpenSpace) {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo (ENUM.PopPanelType.SoulSelect, null);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel (ENUM.PopPanelType.SoulSelect);
        } else {
            // Both the required level and the quartz price come from the entry keyed by the
            // current soul_number + 1, as a string.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage (Localization.GetString ("030000027"),
                Localization.GetString ("030000035", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data ().soul_number_data.GetData ((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List ().soul_number + 1).ToString ()).user_lv,
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data ().soul_number_data.GetData ((MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List ().soul_number + 1).ToString ()).paid_quartz),
                () => {
                    // The expansion asks for soul_number + 1 as read at confirm time.
                    // OnSoulSpaceExpansion then adds one to the cached soul_number, so the next
                    // prompt shows the following slot.
                    MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Expansion (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List ().soul_number + 1, OnSoulSpaceExpansion);
                },
                () => MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (ENUM.PopPanelType.CommonMessage)
            );
        }
    }

    void OnClickSoulBord () {
        Soul_Main soul_main = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main> (ENUM.GamePanelType.Soul, ENUM.PanelType.Main);
        if (soul_main.StatusReplace) {
            int nowFocus = soul_main.nowFocusCharacter;
            // Replacement goes ahead only when CheckSameSoul is false for the focused character,
            // the replacing soul's item id and this slot's space; otherwise a toast is shown.
            if (!MonoBehaviourSingleton<DataManager>.Instance.CheckSameSoul (nowFocus, MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soul_main.change_soul_id).item_id, soul_Data.space)) {
                // First step: a call with action 2 for the replacing soul at this board slot's
                // space. OnRemoveMyselfEquip continues the chain.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped (nowFocus, soul_main.change_soul_id, 2, mSpace, OnRemoveMyselfEquip);
            } else {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage (Localization.GetString ("015000041"), 1f);
            }
        } else {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo (ENUM.PopPanelType.SoulSelect, soul_Data);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel (ENUM.PopPanelType.SoulSelect);
        }
    }

    void OnRemoveMyselfEquip (bool isSuccess, int errorCode, object mobj) {
        int nowFocus = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main> (ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
        if (isSuccess) {
            // The cached soul list is patched by hand after each call, so it matches the server
            // without a refetch.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main> (ENUM.GamePanelType.Soul, ENUM.PanelType.Main).change_soul_id).unit_id = 0;
            // Second step: the same action 2, this time for the soul in this slot at its own
            // space.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped (nowFocus, soul_Data.id, 2, soul_Data.space, OnRemoveEquip);
        }
    }

    void OnRemoveEquip (bool isSuccess, int errorCode, object mobj) {
        if (isSuccess) {
            int nowFocus = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main> (ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (soul_Data.id).unit_id = 0;
            // Third step: action 1 places the replacing soul at the space GetSoulEmptySpace
            // returns for the focused character.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Soul_Equipped (nowFocus, MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main> (ENUM.GamePanelType.Soul, ENUM.PanelType.Main).change_soul_id, 1, MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace (nowFocus), OnSetEquip);
        }
    }

    void OnSetEquip (bool isSuccess, int errorCode, object mobj) {
        if (isSuccess) {
            int nowFocus = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main> (ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
            // The cached space and unit_id of the replacing soul are set before
            // SetMainCharacterInfo redraws from the cache.
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (
                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main> (ENUM.GamePanelType.Soul, ENUM.PanelType.Main).change_soul_id)
                .space = MonoBehaviourSingleton<DataManager>.Instance.GetSoulEmptySpace (nowFocus);
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List ().soul_data.GetData (MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main> (ENUM.GamePanelType.Soul, ENUM.PanelType.Main).change_soul_id).unit_id = nowFocus;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main> (ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo (nowFocus);
        }
    }

    /// <summary>
    /// On failure the confirm message stays open and soul_number is unchanged.
    /// </summary>
    void OnSoulSpaceExpansion (bool isSuccess, int errorCode, object mobj) {
        if (isSuccess) {
            int nowFocus = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main> (ENUM.GamePanelType.Soul, ENUM.PanelType.Main).nowFocusCharacter;
            MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Get_Soul_List ().soul_number += 1;
            MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Soul_Main> (ENUM.GamePanelType.Soul, ENUM.PanelType.Main).SetMainCharacterInfo (nowFocus);
            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel (ENUM.PopPanelType.CommonMessage);
        }
    }
}
