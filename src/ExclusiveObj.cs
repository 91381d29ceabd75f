/*
 * Shows one soul entry for one unit and sends the server requests to equip, swap or remove it.
 * SetInfo stores the unit, the soul data and a status from 0 to 5. The status picks the row's
 * tint, the button label and the button sprite. Later, OnClickFunction branches on that same
 * stored status. Each successful request callback writes the new space and unit_id into the cached
 * soul list, then asks the Soul_Main panel to redraw nowUnit. A swap is two requests in a chain:
 * ConfirmEquip removes the soul from its current holder, and only on success does OnRemoveEquip
 * equip it on nowUnit.
 */
using UnityEngine;
using UnityEngine.UI;
using ENUM;
using APIClass;
using ElneRo;

public class ExclusiveObj : MonoBehaviour, ElneRo.IReset {
    /// <summary>
    /// 魂印窗格
    /// </summary>
    public GameObject soul_Obj;
    /// <summary>
    /// 魂印名稱
    /// </summary>
    public Text soulName_Text;
    /// <summary>
    /// 魂印增幅至屬性
    /// </summary>
    public Text soulTitle_Text;
    /// <summary>
    /// 增幅數值
    /// </summary>
    public Text soulValue_Text;
    /// <summary>
    /// 按鈕
    /// </summary>
    public GameObject action_Btn;
    /// <summary>
    /// 未擁有色狀態
    /// </summary>
    public GameObject nonHave;
    /// <summary>
    /// 當前屬性狀態
    /// </summary>
    private int nowStatus;
    /// <summary>
    /// 當前裝備的角色
    /// </summary>
    private int nowUnit;
    /// <summary>
    /// 魂印
    /// </summary>
    private APIClass.Player_Get_Soul_List.Soul_Data Soul_Data;

    private void Start() {
        // The handler is bound once, but it reads nowStatus, nowUnit and Soul_Data, so SetInfo
        // must run before the button can be clicked.
        EventListener.Get(action_Btn).onClick = OnClickFunction;
    }

    #region IReset implementation
    public void Reset() {
        // Clears the item slot and the button background sprite; the text fields and active states
        // keep whatever SetInfo last set.
        soul_Obj.GetComponent<Item_OneSlot2>().Reset();
        Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = null;
    }
    #endregion

    void Update() {

    }

    /// <summary>
    /// 設定放置的屬性
    /// </summary>
    public void SetInfo(int unitID, APIClass.Player_Get_Soul_List.Soul_Data itemData, int status) {
        // These three fields are the only state the click handler and every callback use, so a
        // later SetInfo call redirects any request still in flight.
        nowStatus = status;
        nowUnit = unitID;
        Soul_Data = itemData;
        soul_Obj.GetComponent<Item_OneSlot2>().SetInfo(itemData.item_id, 0, itemData.star, ItemOneSlotType.Item);
        soulName_Text.text = DataManager.Instance.GetItemName(itemData.item_id);
        // GetSoulElc depends on both the unit and the item, so the same soul can show a different
        // stat type and bonus per unit; it is looked up once for the type and again for the
        // amount.
        soulTitle_Text.text = DataManager.Instance.GetValueTypeString(DataManager.Instance.GetSoulElc(unitID, itemData.item_id).value_type);
        soulValue_Text.text = "+" + DataManager.Instance.GetSoulElc(unitID, itemData.item_id).value_addition;
        // The not-owned label is filled for every status, even when the panel stays hidden.
        Utility.GetComponent<Text>(nonHave, "Title_Text").text = Localization.GetString("030000008");
        // Status 0 greys the row, shows the not-owned panel and hides the button. Statuses 1 to 5
        // whiten the row, show the button and set one fixed value colour. They differ only in
        // label and sprite: 1 and 2 share one label, 3 and 4 share another, 4 uses the yellow
        // sprite and 5 the red one. Any other value leaves the visuals as they were.
        switch (status) {
            //未擁有
            case 0:
                Utility.SetColor(gameObject.transform, Color.gray);
                // The slot's Collider child is tinted with alpha 0 in every case, so it stays
                // invisible whatever the row tint is.
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                nonHave.SetActive(true);
                action_Btn.SetActive(false);
                break;
            //可裝備
            case 1:
                Utility.SetColor(gameObject.transform, Color.white);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                soulValue_Text.color = new Color(0.62352941176470588235294117647059f, 0.87450980392156862745098039215686f, 0.24313725490196078431372549019608f);
                nonHave.SetActive(false);
                action_Btn.SetActive(true);
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000006");
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
                break;
            //可置換
            case 2:
                Utility.SetColor(gameObject.transform, Color.white);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                soulValue_Text.color = new Color(0.62352941176470588235294117647059f, 0.87450980392156862745098039215686f, 0.24313725490196078431372549019608f);
                nonHave.SetActive(false);
                action_Btn.SetActive(true);
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000006");
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
                break;
            case 3:
                Utility.SetColor(gameObject.transform, Color.white);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                soulValue_Text.color = new Color(0.62352941176470588235294117647059f, 0.87450980392156862745098039215686f, 0.24313725490196078431372549019608f);
                nonHave.SetActive(false);
                action_Btn.SetActive(true);
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000026");
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_BLUE_TYPE_TWO);
                break;
            case 4:
                Utility.SetColor(gameObject.transform, Color.white);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                soulValue_Text.color = new Color(0.62352941176470588235294117647059f, 0.87450980392156862745098039215686f, 0.24313725490196078431372549019608f);
                nonHave.SetActive(false);
                action_Btn.SetActive(true);
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000026");
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_YELLOW_TYPE_TWO);
                break;
            //卸下
            case 5:
                Utility.SetColor(gameObject.transform, Color.white);
                soulValue_Text.color = new Color(0.62352941176470588235294117647059f, 0.87450980392156862745098039215686f, 0.24313725490196078431372549019608f);
                Utility.SetColor(soul_Obj.transform.Find("Collider"), new Color(0, 0, 0, 0));
                nonHave.SetActive(false);
                action_Btn.SetActive(true);
                Utility.GetComponent<Text>(action_Btn, "Title_Text").text = Localization.GetString("030000007");
                Utility.GetComponent<Image>(action_Btn, "Bg_Image").sprite = SpriteManager.Instance.LoadSprite(CONST.COMMON_BUTTON_RED_TYPE_TWO);
                break;
        }
    }

    /// <summary>
    /// 點擊按鈕
    /// </summary>
    private void OnClickFunction(GameObject btn) {
        // Statuses 0 and anything above 5 do nothing here, and status 0 also has no visible
        // button.
        switch (nowStatus) {
            case 1:
                // A true result from CheckSameSoul blocks the equip with a toast, and no request
                // is sent.
                if (DataManager.Instance.CheckSameSoul(nowUnit, Soul_Data.item_id,0)) {
                    PanelManager.Instance.ShowToastMessage(Localization.GetString("015000041"), 1.0f);
                    return;
                }
                // The request with 1 equips the soul on nowUnit at whatever slot GetSoulEmptySpace
                // reports at click time.
                GameAPI.Instance.Player_Soul_Equipped(nowUnit, Soul_Data.id, 1, DataManager.Instance.GetSoulEmptySpace(nowUnit), OnPlayerSoulEquiped, true);
                break;
            case 2:
                // Asks for confirmation, naming the character that holds the soul now (found by
                // Soul_Data.unit_id as a string key) and the item. Confirm runs ConfirmEquip;
                // cancel only closes the dialog.
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("030000004"),
                    Localization.GetString("030000028", Localization.GetString( GameAPI.Instance.GetMaster_Data().character_data.GetData(Soul_Data.unit_id.ToString()).name ), DataManager.Instance.GetItemName(Soul_Data.item_id)), ConfirmEquip, () => {
                        PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
                });
                break;
            case 3:
                ChangeStatusToReplace();
                break;
            case 4:
                // Uses the same confirmation text as case 2, but confirming switches the main
                // panel into replace mode instead of sending a request.
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("030000004"),
                    Localization.GetString("030000028", Localization.GetString(GameAPI.Instance.GetMaster_Data().character_data.GetData(Soul_Data.unit_id.ToString()).name), DataManager.Instance.GetItemName(Soul_Data.item_id)), ChangeStatusToReplace, () => {
                        PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
                });
                break;
            case 5:
                // The request with 2 removes the soul from nowUnit at the slot the soul data
                // records.
                GameAPI.Instance.Player_Soul_Equipped(nowUnit, Soul_Data.id, 2, Soul_Data.space, OnRemoveSoulEquiped, true);
                break;
        }
    }

    /// <summary>
    /// 裝備魂印成功
    /// </summary>
    private void OnPlayerSoulEquiped(bool isSuccess, int errorCode, object mobj) {
        if (isSuccess) {
            // The cache is patched locally instead of reloaded. The slot is re-queried after
            // success and written before unit_id, then the main panel is redrawn from the patched
            // data.
            GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id).space = DataManager.Instance.GetSoulEmptySpace(nowUnit);
            GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id).unit_id = nowUnit;
            PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetMainCharacterInfo(nowUnit);
        }
    }

    /// <summary>
    /// 卸下魂印成功
    /// </summary>
    private void OnRemoveSoulEquiped(bool isSuccess, int errorCode, object mobj) {
        if (isSuccess) {
            // Clearing unit_id to 0 marks the cached soul as unequipped. Its space value is left
            // as it was.
            GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id).unit_id = 0;
            PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetMainCharacterInfo(nowUnit);
        }
    }

    /// <summary>
    /// 確定置換
    /// </summary>
    private void ConfirmEquip() {
        // Runs the same duplicate check as status 1 before anything is removed, so a blocked swap
        // leaves the current holder unchanged.
        if (DataManager.Instance.CheckSameSoul(nowUnit, Soul_Data.item_id, 0)) {
            PanelManager.Instance.ShowToastMessage(Localization.GetString("015000041"), 1.0f);
            return;
        }
        // Step one of the swap removes the soul from its current holder (Soul_Data.unit_id), not
        // from nowUnit.
        GameAPI.Instance.Player_Soul_Equipped(Soul_Data.unit_id, Soul_Data.id, 2, Soul_Data.space, OnRemoveEquip, true);
    }

    /// <summary>
    /// 卸下再裝成功
    /// </summary>
    private void OnRemoveEquip(bool isSuccess, int errorCode, object mobj) {
        if (isSuccess) {
            GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id).unit_id = 0;
            // Step two only runs after the removal succeeds. If this equip then fails, the cached
            // entry keeps the unit_id 0 written just above.
            GameAPI.Instance.Player_Soul_Equipped(nowUnit, Soul_Data.id, 1, DataManager.Instance.GetSoulEmptySpace(nowUnit), OnSetEquip, true);
        }
    }

    /// <summary>
    /// 置換成功
    /// </summary>
    private void OnSetEquip(bool isSuccess, int errorCode, object mobj) {
        if (isSuccess) {
            // The confirmation dialog closes only when both steps succeed; on either failure it
            // stays open.
            PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
            GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id).space = DataManager.Instance.GetSoulEmptySpace(nowUnit);
            GameAPI.Instance.GetPlayer_Get_Soul_List().soul_data.GetData(Soul_Data.id).unit_id = nowUnit;
            PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).SetMainCharacterInfo(nowUnit);
        }
    }

    /// <summary>
    /// 設定狀態為置換
    /// </summary>
    private void ChangeStatusToReplace() {
        // Hands the soul's current holder and the soul id to the main panel, which takes over the
        // replace flow.
        PanelManager.Instance.GetPanelScript<Soul_Main>(GamePanelType.Soul, PanelType.Main).StatusToReplace(Soul_Data.unit_id, Soul_Data.id);
    }
}
