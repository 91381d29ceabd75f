/*
 * Shows a confirmation popup for one guardian id and a confirm callback, both passed to SetInfo.
 * Start hooks both buttons to one click handler and fills localized texts. SetInfo displays the
 * guardian's lock item in a slot with its count text hidden. Confirm runs the callback and then
 * closes the popup; cancel only closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using ElneRo;

public class Popup_GuardianReleaseConfirm : GamePanel
{
    public GameObject item_Obj;
    int mGuardian_Id;
    #region text
    public Text title_Text;
    public Text main_Text;
    #endregion

    #region button
    public GameObject confirm_Btn;
    public GameObject cancel_Btn;
    #endregion

    #region callback
    UnityAction m_ConfirmAction;
    #endregion

    #region unity funciton
    void Start()
    {
        EventListener.Get(confirm_Btn).onClick = OnClick;
        EventListener.Get(cancel_Btn).onClick = OnClick;

        Utility.GetComponent<Text>(confirm_Btn, "Text").text = Localization.GetString("016000005");
        Utility.GetComponent<Text>(cancel_Btn, "Text").text = Localization.GetString("016000006");

        title_Text.text = Localization.GetString("038000044");
        main_Text.text = Localization.GetString("038000043");
    }

    void Update()
    {

    }
    #endregion

    #region proccess funciton
    public override void SetInfo(params object[] _data)
    {
        mGuardian_Id = Utility.LoadInt(_data[0], 0);
        // _data needs at least two entries, and the second must be a UnityAction or null, or this
        // cast throws.
        m_ConfirmAction = (UnityAction)_data[1];

        // The same id string is the key for both the master guardian table and the player's items.
        item_Obj.GetComponent<Item_OneSlot2>().SetInfo(GameAPI.Instance.GetMaster_Data().guardian_data.GetData(mGuardian_Id.ToString()).lock_item,
            DataManager.Instance.GetPlayerItem(mGuardian_Id.ToString()),
            ENUM.ItemOneSlotType.Item,
            null).HideCountText();
    }

    void OnClick(GameObject btn)
    {
        // Clicks on any other object do nothing.
        if (btn == confirm_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            DoAction(m_ConfirmAction);
        }
        else if (btn == cancel_Btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            DoAction(null);
        }
    }

    void DoAction(UnityAction maction)
    {
        // A null action skips the call but still closes the popup, which is how cancel works.
        if (maction != null)
            maction();
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.GuardianReleaseConfirm);
    }
    #endregion
}
