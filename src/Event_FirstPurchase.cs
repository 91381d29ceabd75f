/*
 * Drives a two-tier first-purchase reward panel. The lower tier comes from the first key of
 * GameAPI's first_activity_data and appears on the right-top board; the higher tier comes from the
 * last key and appears on the right-bottom board. Initial clears pooled slots and banners, stores
 * the event id, fills the left banner and both boards, then picks the default selection.
 * OnClickFunction sends clicks to board selection, help, unit info, or a confirm action that
 * either claims through GameAPI or opens the IAP panel. After a successful claim, the cached
 * status becomes received and the tab either closes or the button is greyed.
 */
using UnityEngine;
using ElneRo;
using System.Collections.Generic;
using System.Linq;
using ENUM;
using CLASS;
using APIClass;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// 商城-首購活動.
/// </summary>
public class Event_FirstPurchase : MonoBehaviour, IReset, IInitial
{
    /// <summary>
    /// Layout group over the two right boards. It is enabled for one forced rebuild so the boards
    /// get positioned, then disabled in SelectDefaultBoard so later sibling reordering changes only
    /// draw order. Reset re-enables it.
    /// </summary>
    public VerticalLayoutGroup gridScript;

    public GameObject rightTopBoardObj;
    public GameObject rightTopConfirmBtnObj;
    public GameObject rightTopRewardObj;
    /// <summary>
    /// Selection highlights for the top board. ChangeToSelectedBoard indexes elements 0 and 1, so
    /// the array needs at least two entries.
    /// </summary>
    public GameObject[] rightTopSelectEffect;
    public Text rightTopTitleText;
    public Text rightTopHintText;

    public GameObject rightBotBoardObj;
    public GameObject rightBotConfirmBtnObj;
    public GameObject rightBotRewardObj;
    /// <summary>
    /// Selection highlights for the bottom board, with the same two-element requirement as
    /// rightTopSelectEffect.
    /// </summary>
    public GameObject[] rightBotSelectEffect;
    public Text rightBotTitleText;
    public Text rightBotHintText;

    /// <summary>
    /// Hint shown beside the lower-tier banner. Its label is set once in Awake and never changes
    /// with event data.
    /// </summary>
    public GameObject lowerRewardHintObj;
    /// <summary>
    /// Hint shown beside the higher-tier banner. Its text is rebuilt on every Initial from the
    /// higher tier's buy_quartz.
    /// </summary>
    public GameObject higherRewardHintObj;

    /// <summary>
    /// Lower-tier banner, loaded from the one-character asset name. It is visible only while the
    /// right-top board is selected.
    /// </summary>
    public RawImage lowerRewardRawImage;
    /// <summary>
    /// Higher-tier banner, loaded from the two-character asset name. It is visible only while the
    /// right-bottom board is selected.
    /// </summary>
    public RawImage higherRewardRawImage;

    public GameObject helpBtnObj;
    /// <summary>
    /// Opens unit info for LOWER_REWARD_CHAR_ID. It is shown only while the lower tier is selected.
    /// </summary>
    public GameObject charDetailInfoBtnObj;

    private EVENT_TYPE eventType;
    /// <summary>
    /// Event id taken from Initial's second argument. It is sent with claim requests and passed to
    /// Event_Main.ResetTabs when the tab closes.
    /// </summary>
    private string eventId;

    /// <summary>
    /// Pooled reward slots spawned for both boards. Reset despawns the whole list under the shared
    /// tag, so every spawn must be recorded here or it will survive a reset.
    /// </summary>
    private List<GameObject> m_EventFirstPurchaseRewardList = new List<GameObject>();
    private readonly string EVENT_FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG = "EVENT_FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG";

    /// <summary>
    /// Character id handed to the PartyUnitInfo panel by the character detail button.
    /// </summary>
    private const string LOWER_REWARD_CHAR_ID = "115";

    private const string ONE_CHAR_BANNER_BASE_NAME = "first_purchase_banner_one_char_";
    private const string TWO_CHARS_BANNER_BASE_NAME = "first_purchase_banner_two_chars_";

    /// <summary>
    /// Button handlers and the static hint label are set up once here rather than in Initial,
    /// because neither depends on event data.
    /// </summary>
    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent()
    {
        // All six buttons share one handler, which tells them apart by comparing object
        // references.
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
        EventListener.Get(charDetailInfoBtnObj).onClick = OnClickFunction;
        EventListener.Get(rightTopBoardObj).onClick = OnClickFunction;
        EventListener.Get(rightBotBoardObj).onClick = OnClickFunction;
        EventListener.Get(rightTopConfirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(rightBotConfirmBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == helpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // Help text is read only from the first (lower) tier's entry. Nothing is shown if that
            // entry has no text map or no "help" key.
            var eventKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.First();
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(eventKey).text != null)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(eventKey).text.ContainsKey("help"))
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Information, new System.Object[] { MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(eventKey).text["help"] });
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Information);
                }
            }
        }
        else if (clickedObj == charDetailInfoBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.PartyUnitInfo, PanelType.Main, new System.Object[] { LOWER_REWARD_CHAR_ID });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.PartyUnitInfo, 0f);
        }
        else if (clickedObj == rightTopBoardObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // Clicking a board only changes the selection. Claiming or buying happens through the
            // confirm buttons.
            ChangeToSelectedBoard(true);
        }
        else if (clickedObj == rightBotBoardObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            ChangeToSelectedBoard(false);
        }
        else if (clickedObj == rightTopConfirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            ClickConfirmBtn(true);
        }
        else if (clickedObj == rightBotConfirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            ClickConfirmBtn(false);
        }
    }

    /// <summary>
    /// Returns the panel to a blank state so the next Initial starts clean: re-enables layout,
    /// hides both hints, clears banner textures and sends every reward slot back to the pool.
    /// </summary>
    public void Reset()
    {
        gridScript.enabled = true;
        lowerRewardHintObj.SetActive(false);
        higherRewardHintObj.SetActive(false);
        lowerRewardRawImage.texture = null;
        higherRewardRawImage.texture = null;
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventFirstPurchaseRewardList);
    }

    /// <summary>
    /// Expects data[0] to be an EVENT_TYPE and data[1] the event id. Reset runs first so slots from
    /// a previous showing are not duplicated.
    /// </summary>
    public void Initial(params object[] data)
    {
        Reset();
        CalculateData(data);
        RefreshUI();
    }

    private void CalculateData(params object[] data)
    {
        eventType = (EVENT_TYPE)data[0];
        eventId = Utility.LoadString(data[1], string.Empty);
    }

    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(lowerRewardHintObj, "Text").text = Localization.GetString("041000024");
    }

    /// <summary>
    /// Order matters here: both boards must be filled and activated before SelectDefaultBoard
    /// forces the layout rebuild and freezes their positions.
    /// </summary>
    private void RefreshUI()
    {
        SetLeftBoard();
        SetRightTopBoard();
        SetRightBotBoard();
        SelectDefaultBoard();
    }

    private void SelectDefaultBoard()
    {
        // Keys.First() and Keys.Last() need at least one entry. With a single entry, both tiers
        // resolve to the same key.
        var eventKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.First();
        var firstProData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(eventKey);

        // Positions both boards immediately, then disables the group so the SetAsFirstSibling and
        // SetAsLastSibling calls made on selection do not move them.
        LayoutRebuilder.ForceRebuildLayoutImmediate(gridScript.gameObject.GetComponent<RectTransform>());
        gridScript.enabled = false;

        // The lower tier's is_default flag picks the starting board: true selects the right-top
        // board, false the right-bottom.
        ChangeToSelectedBoard(firstProData.is_default);
    }

    private void SetLeftBoard()
    {
        // Reads the higher tier because the only data-driven text on the left side is the higher
        // hint's buy_quartz.
        var eventKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.Last();
        var firstProData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(eventKey);

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(ONE_CHAR_BANNER_BASE_NAME + "tw", lowerRewardRawImage);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadUI(TWO_CHARS_BANNER_BASE_NAME + "tw", higherRewardRawImage);

        // buy_quartz is inserted into the localized format string. For example, a value of 300
        // becomes part of the hint text.
        Utility.GetComponent<Text>(higherRewardHintObj, "Text").text = string.Format(Localization.GetString("041000025"), firstProData.buy_quartz);
    }

    private void SetRightTopBoard()
    {
        var eventKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.First();
        var firstProData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(eventKey);

        // The lower-tier board is always activated. Only the higher tier can be hidden, in
        // SetRightBotBoard.
        rightTopBoardObj.SetActive(true);
        rightTopTitleText.text = Localization.GetString("041000022");
        rightTopHintText.text = Localization.GetString("041000027");
        Utility.GetComponent<Text>(rightTopConfirmBtnObj, "Text").text = GetBtnString(firstProData.receiving_status);

        // Yellow sprite while a purchase is still needed; red sprite for every other status.
        var btnSpriteName = firstProData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
        Utility.GetComponent<Image>(rightTopConfirmBtnObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(btnSpriteName);

        // Greyed only once the reward is received; all other statuses keep full colour.
        var btnColor = firstProData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED ? Color.gray : Color.white;
        Utility.SetColor(rightTopConfirmBtnObj.transform, btnColor);
        // The red dot appears only when the reward is ready to claim.
        rightTopConfirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(firstProData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

        // Spawns the lower tier's rewards under this board's reward container.
        CreateItems(eventKey, rightTopRewardObj);
    }

    private void SetRightBotBoard()
    {
        var eventKey = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.Last();
        var firstProData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(eventKey);

        // HIDE removes the higher-tier board entirely and skips its slot creation, so no pooled
        // slots are spawned for it.
        if (firstProData.receiving_status == (int)BUTTON_RECEVIE_STATUS.HIDE)
        {
            rightBotBoardObj.SetActive(false);
            return;
        }
        rightBotBoardObj.SetActive(true);
        // The title embeds the higher tier's buy_quartz, the same value used in the left-side
        // hint.
        rightBotTitleText.text = string.Format(Localization.GetString("041000023"), firstProData.buy_quartz);
        rightBotHintText.text = Localization.GetString("041000026");
        Utility.GetComponent<Text>(rightBotConfirmBtnObj, "Text").text = GetBtnString(firstProData.receiving_status);

        var btnSpriteName = firstProData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
        Utility.GetComponent<Image>(rightBotConfirmBtnObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(btnSpriteName);

        var btnColor = firstProData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED ? Color.gray : Color.white;
        Utility.SetColor(rightBotConfirmBtnObj.transform, btnColor);
        rightBotConfirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(firstProData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

        CreateItems(eventKey, rightBotRewardObj);
    }

    /// <summary>
    /// Maps a receiving status to its button label. HIDE and any unlisted value return an empty
    /// string.
    /// </summary>
    private string GetBtnString(int btnReceivingStatus)
    {
        var btnString = string.Empty;
        switch ((BUTTON_RECEVIE_STATUS)btnReceivingStatus)
        {
            case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                btnString = Localization.GetString("005000026");//"領取";
                break;
            case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                btnString = Localization.GetString("003000004"); //"購買";
                break;
            case BUTTON_RECEVIE_STATUS.RECEIVED:
                btnString = Localization.GetString("005000042");//"已領取";
                break;
        }
        return btnString;
    }

    /// <summary>
    /// Spawns one pooled slot per entry in the given tier's reward_list inside targetRewardObj,
    /// recording each one in the shared list for Reset.
    /// </summary>
    private void CreateItems(string activityKey, GameObject targetRewardObj)
    {
        foreach (var rewardInfo in MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(activityKey).reward_list)
        {
            var rewardObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_FIRST_PURCHASE_REWARD_ITEM_OBJECT_TAG, targetRewardObj, m_EventFirstPurchaseRewardList);
            var itemOneSlot = rewardObj.GetComponentInChildren<Item_OneSlot2>(true);

            // Character and equipment items also pass reward_lv; other items omit the level. Both
            // item cases allow long-press details, resources do not, and any other reward_type
            // skips SetInfo yet still activates the slot.
            if (rewardInfo.reward_type == (int)ItemOneSlotType.ITEM)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardInfo.reward_id) == (int)ItemType.CHAR ||
                    MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardInfo.reward_id) == (int)ItemType.EQUIP)
                {
                    itemOneSlot.SetInfo(rewardInfo.reward_id, rewardInfo.quantity, rewardInfo.reward_lv, (ItemOneSlotType)rewardInfo.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    itemOneSlot.SetInfo(rewardInfo.reward_id, rewardInfo.quantity, (ItemOneSlotType)rewardInfo.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else if (rewardInfo.reward_type == (int)ItemOneSlotType.RESOURCE)
            {
                itemOneSlot.SetInfo(rewardInfo.reward_id, rewardInfo.quantity, (ItemOneSlotType)rewardInfo.reward_type);
            }
            rewardObj.SetActive(true);
        }
    }

    /// <summary>
    /// Public entry point for switching the selection. It toggles highlights, draw order, the
    /// matching banner and hint, and the detail button together so the left side always matches the
    /// chosen board.
    /// </summary>
    public void ChangeToSelectedBoard(bool isRightTopBoard)
    {
        // The loop bound of 2 fixes how many highlight objects each board array must hold.
        for (var i = 0; i < 2; i++)
        {
            rightTopSelectEffect[i].SetActive(isRightTopBoard);
            rightBotSelectEffect[i].SetActive(!isRightTopBoard);
        }

        if (isRightTopBoard)
        {
            // The selected board becomes the last sibling so it renders above the other. Its
            // position stays put only because layout was disabled after the first rebuild.
            rightTopBoardObj.transform.SetAsLastSibling();
            rightBotBoardObj.transform.SetAsFirstSibling();
        }
        else
        {
            rightTopBoardObj.transform.SetAsFirstSibling();
            rightBotBoardObj.transform.SetAsLastSibling();
        }

        lowerRewardRawImage.gameObject.SetActive(isRightTopBoard);
        lowerRewardHintObj.SetActive(isRightTopBoard);

        higherRewardRawImage.gameObject.SetActive(!isRightTopBoard);
        higherRewardHintObj.SetActive(!isRightTopBoard);

        // The unit info button belongs to the lower tier only.
        charDetailInfoBtnObj.SetActive(isRightTopBoard);
    }

    private void ClickConfirmBtn(bool isRightTopConfirmBtn)
    {
        //右上價格較低
        var lowerRewardActivityId = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.First();
        //右下價格較高
        var higherRewardActivityId = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.Last();
        // true selects the lower (first-key) tier and false the higher (last-key) tier, matching
        // the board that owns the button.
        string targetActivityKey = isRightTopConfirmBtn ? lowerRewardActivityId : higherRewardActivityId;

        var firstProData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(targetActivityKey);
        // Claimable tiers go to the server and tiers needing a purchase open the IAP shop.
        // RECEIVED, HIDE and any other value do nothing.
        switch ((BUTTON_RECEVIE_STATUS)firstProData.receiving_status)
        {
            case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:

                // On success, the cached status is set to RECEIVED before CheckCloseFirstTab reads
                // it, so that method already sees this tier as claimed.
                MonoBehaviourSingleton<GameAPI>.Instance.Event_First_Transaction_Receive(eventId, targetActivityKey, (isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(targetActivityKey).receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                        ShowCommonObtain();
                        CheckCloseFirstTab(isRightTopConfirmBtn);
                    }
                    else
                    {
                        // The numeric error code, converted to a string, is used directly as the
                        // localization key for the message body.
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                    }
                });

                break;
            case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                // Opens the IAP panel on its IAP page. Nothing on this panel is refreshed at that
                // point.
                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, new System.Object[] { IAP_Main.Type.IAP });
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.IAP, 0f);
                break;
        }
    }

    /// <summary>
    /// Builds the obtained-items popup from GameAPI's stored claim response rather than from the
    /// tier's reward_list, so it lists what the receive call returned.
    /// </summary>
    private void ShowCommonObtain()
    {
        var itemInfos = new ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction_Receive().receive_list.Length];
        for (var i = 0; i < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction_Receive().receive_list.Length; i++)
        {
            var receiveInfo = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction_Receive().receive_list[i];
            itemInfos[i] = new ItemInfo(receiveInfo.reward_id, (ItemOneSlotType)receiveInfo.reward_type, receiveInfo.quantity, receiveInfo.reward_lv);
        }

        MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfos,true);
    }

    /// <summary>
    /// Closes the first-purchase tab once no claimable tier remains. After claiming the lower tier,
    /// the higher must be RECEIVED or HIDE; after claiming the higher, the lower must be RECEIVED.
    /// Otherwise only the pressed button is restyled.
    /// </summary>
    private void CheckCloseFirstTab(bool isRightTopConfirmBtn)
    {
        bool needCloseFirstTab = false;

        //右上價格較低
        var lowerRewardActivityId = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.First();
        //右下價格較高
        var higherRewardActivityId = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.data_Dict.Keys.Last();

        string targetActivityKey = isRightTopConfirmBtn ? lowerRewardActivityId : higherRewardActivityId;
        // The caller has already set this tier to RECEIVED, so GetBtnString below yields the
        // received label.
        var firstProData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(targetActivityKey);

        if (isRightTopConfirmBtn)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(higherRewardActivityId).receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED ||
                MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(higherRewardActivityId).receiving_status == (int)BUTTON_RECEVIE_STATUS.HIDE)
            {
                needCloseFirstTab = true;
            }
        }
        else
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Reward_List().first_activity_data.GetData(lowerRewardActivityId).receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED)
            {
                needCloseFirstTab = true;
            }
        }

        if (needCloseFirstTab)
        {
            // Closing the tab removes the past FirstPurchase panel, updates the transaction status
            // cached in GameAPI, then has Event_Main rebuild its tabs for this event.
            MonoBehaviourSingleton<GamePanelManager>.Instance.RemovePastPanel(GamePanelType.FirstPurchase);

            //關閉tab需改Get_Tab_List的received_status 
            MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().received_status = 2;

            var eventScript = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main);
            var tempEventId = eventId;
            eventScript.ResetTabs(false, tempEventId);
        }
        else
        {
            if (isRightTopConfirmBtn)
            {
                Utility.GetComponent<Text>(rightTopConfirmBtnObj, "Text").text = GetBtnString(firstProData.receiving_status);
                // Applies the same RECEIVED styling as the board setup methods without respawning
                // reward slots.
                Utility.SetColor(rightTopConfirmBtnObj.transform, Color.gray);
                rightTopConfirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            }
            else
            {
                Utility.GetComponent<Text>(rightBotConfirmBtnObj, "Text").text = GetBtnString(firstProData.receiving_status);
                Utility.SetColor(rightBotConfirmBtnObj.transform, Color.gray);
                rightBotConfirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Values match the integer receiving_status held in GameAPI's first_activity_data and are
    /// compared by casting, so these numbers must not change.
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS
    {
        HIDE = 0,
        WAIT_FOR_RECEIVE = 1,
        GOTO_PURCHASE = 2,
        RECEIVED = 3
    }
}
