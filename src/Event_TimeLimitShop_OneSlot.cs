/*
 * One purchasable entry in the limited-time shop: it shows the entry's rewards, its unit and
 * original price and its remaining stock, and buys it with quartz. SetInfo stores the keys and
 * draws the entry once; RefreshUI(false) redraws the stock-dependent parts after a purchase. With
 * one unit left, the buy button calls the server directly; with more left, it hands this component
 * and the affordable count to a bulk-buy popup. Entry data is looked up from GameAPI by
 * activityKey on every access.
 */
using APIClass;
using CLASS;
using ENUM;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Event_TimeLimitShop_OneSlot : MonoBehaviour
{
    public GameObject confirmBtnObj;
    public GameObject[] canBuyEffectObjArray;
    public Text titleText;
    public Text orignPriceText;
    public Text buyOnceQuartzCostText;
    public GameObject eventTimeLimitShopRewardObj;

    private EVENT_TYPE eventType;
    private string eventId;
    private string activityKey;
    /// <summary>
    /// Recorded on the first draw; RefreshUI offsets from this value, so repeated redraws do not
    /// keep moving the button down.
    /// </summary>
    private Vector3 confirmBtnBaselocalPosition;
    private Event_TimeLimitShop eventTimeLimitShopScript;

    private List<GameObject> m_EventTimeLimitShopRewardList = new List<GameObject>();
    private readonly string EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG = "EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG";

    /// <summary>
    /// Looked up by activityKey on each access; activityKey is null until SetInfo.
    /// </summary>
    Event_Get_Shop_Sale_List.Shop_Activity_Data.Activity_Reward_List timeLimitShopData { get {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Shop_Sale_List().shop_activity_data.activity_reward_list.GetData(activityKey);
        } }
    /// <summary>
    /// Current total quartz, read fresh on each access.
    /// </summary>
    int playerQuartz { get {
            return MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
        } }

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("001000005");
    }

    void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if(clickedObj == confirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // Sold-out entries ignore taps.
            if (timeLimitShopData.buy_count >= timeLimitShopData.limited_count)
            {
                return;
            }

            if (playerQuartz >= timeLimitShopData.amount)
            {
                // With exactly one unit left there is no quantity to choose, so a purchase of
                // quantity 1 goes straight to the server.
                if(timeLimitShopData.limited_count - timeLimitShopData.buy_count == 1)
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Event_Shop_Sale_Receive(eventId, activityKey, 1, (isSuccess, errorCode, userData) =>
                    {
                        if (isSuccess)
                        {
                            ItemInfo[] itemInfos = new ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Shop_Sale_Receive().receive_list.Length];

                            for (int index = 0; index < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Shop_Sale_Receive().receive_list.Length; index++)
                            {
                                Event_Shop_Sale_Receive.Receive_List reward_data = MonoBehaviourSingleton<GameAPI>.Instance.
                                    GetEvent_Shop_Sale_Receive().receive_list[index];

                                itemInfos[index] = new ItemInfo(reward_data.reward_id, (ItemOneSlotType)reward_data.reward_type, reward_data.quantity, reward_data.reward_lv);
                            }
                            // buy_count is raised locally instead of refetching the list;
                            // RefreshUI then redraws the count, the sold-out state and the red
                            // point from it.
                            timeLimitShopData.buy_count++;
                            RefreshUI();
                            MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfos, true);
                        }
                        else
                        {
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()),
                                 MessageType.Confirm);
                        }
                    });
                }
                else
                {
                    // The bulk count is the smaller of what the player can afford, by integer
                    // division, and the remaining stock: 250 quartz at 60 each affords 4, and with
                    // 3 left canBuyCount is 3.
                    int canBuyCount = playerQuartz / timeLimitShopData.amount > timeLimitShopData.limited_count - timeLimitShopData.buy_count ?
                        timeLimitShopData.limited_count - timeLimitShopData.buy_count : playerQuartz / timeLimitShopData.amount;

                    // No request is sent on this path; the popup gets the ids, this component and
                    // the count.
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.LargeQuantityBuy, eventId,
                          activityKey, gameObject.GetComponent<Event_TimeLimitShop_OneSlot>(), canBuyCount);
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.LargeQuantityBuy);
                }
            }
            else
            {
                // Reached when even one unit is unaffordable: no request is made and a
                // GotoBuyQuartz message is shown.
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"),
                    Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
            }
        }
    }

    /// <summary>
    /// Returns the pooled reward icons spawned by CreateRewardItemAndSetInfo.
    /// </summary>
    public void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG, 
            m_EventTimeLimitShopRewardList);
    }

    /// <summary>
    /// eventId and activityKey must be set before RefreshUI, since every read of timeLimitShopData
    /// depends on activityKey.
    /// </summary>
    public void SetInfo(EVENT_TYPE _eventType, string _eventId, string _activityKey)
    {
        eventType = _eventType;
        eventId = _eventId;
        activityKey = _activityKey;

        RefreshUI(true);
    }

    public void RefreshUI( bool firstTime = false )
    {
        // The first draw spawns the reward icons, records the button's base position before any
        // sold-out shift, and fills the price texts, which do not change with stock.
        if (firstTime)
        {
            CreateRewardItemAndSetInfo();
            confirmBtnBaselocalPosition = confirmBtnObj.transform.localPosition;
            orignPriceText.text = string.Format(Localization.GetString("041000033"), timeLimitShopData.original_amount);
            buyOnceQuartzCostText.text = timeLimitShopData.amount.ToString();
        }
        // Shows remaining over limit: with a limit of 5 and 2 bought it reads "(3/5)".
        titleText.text = timeLimitShopData.name + string.Format("({0}/{1})", timeLimitShopData.limited_count - timeLimitShopData.buy_count, timeLimitShopData.limited_count);
        orignPriceText.transform.parent.gameObject.SetActive(timeLimitShopData.buy_count < timeLimitShopData.limited_count);
        // When sold out, the button shows its Text label instead of the quartz cost. The red point
        // and buy effects need both remaining stock and enough quartz for one unit.
        confirmBtnObj.transform.Find("Text").gameObject.SetActive(timeLimitShopData.buy_count >= timeLimitShopData.limited_count);
        confirmBtnObj.transform.Find("Quartz").gameObject.SetActive(timeLimitShopData.buy_count < timeLimitShopData.limited_count);
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(timeLimitShopData.buy_count < timeLimitShopData.limited_count 
            && !(playerQuartz < timeLimitShopData.amount));
        OpenCanBuyEffect(timeLimitShopData.buy_count < timeLimitShopData.limited_count
            && !(playerQuartz < timeLimitShopData.amount));
        Vector3 confirmBtnLocalPosition = confirmBtnBaselocalPosition;
        // A sold-out button is placed at the base position minus 12 and grayed; otherwise it goes
        // back to the base and turns white.
        if (timeLimitShopData.buy_count >= timeLimitShopData.limited_count)
        {
            //往下移12
            confirmBtnLocalPosition.y -= 12;
            confirmBtnObj.transform.localPosition = confirmBtnLocalPosition;
            Utility.SetColor(confirmBtnObj.transform, Color.gray);
        }
        else
        {
            confirmBtnObj.transform.localPosition = confirmBtnLocalPosition;
            Utility.SetColor(confirmBtnObj.transform, Color.white);
        }
    }

    private void CreateRewardItemAndSetInfo()
    {
        // Despawns earlier icons before spawning, so a repeated first draw does not duplicate
        // them.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG,
           m_EventTimeLimitShopRewardList);

        foreach (Event_Get_Shop_Sale_List.Shop_Activity_Data.Activity_Reward_List.Reward_List reward_data in timeLimitShopData.reward_list)
        {
            GameObject itemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(
                EVENT_TIME_LIMIT_SHOP_REWARD_ITEM_OBJECT_TAG, eventTimeLimitShopRewardObj, m_EventTimeLimitShopRewardList);
            Item_OneSlot2 itemScript = itemObj.GetComponentInChildren<Item_OneSlot2>(true);

            // DOLL and ACCESSORY items pass reward_lv and other items do not; both get long-press
            // details. IconItem gets none, and any other reward_type is shown without SetInfo.
            if (reward_data.reward_type == (int)ItemOneSlotType.Item)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(reward_data.reward_id) == ((int)ItemType.DOLL) ||
                    MonoBehaviourSingleton<DataManager>.Instance.GetItemType(reward_data.reward_id) == ((int)ItemType.ACCESSORY))
                {
                    itemScript.SetInfo(reward_data.reward_id, reward_data.quantity, reward_data.reward_lv, (ItemOneSlotType)reward_data.reward_type).
                        EnableLongPressShowItemDetail();
                }
                else
                {
                    itemScript.SetInfo(reward_data.reward_id, reward_data.quantity, (ItemOneSlotType)reward_data.reward_type).
                        EnableLongPressShowItemDetail();
                }
            }
            else if (reward_data.reward_type == (int)ItemOneSlotType.IconItem)
            {
                itemScript.SetInfo(reward_data.reward_id, reward_data.quantity, (ItemOneSlotType)reward_data.reward_type);
            }

            itemObj.SetActive(true);
        }
    }

    /// <summary>
    /// Every effect object in the array is switched together.
    /// </summary>
    private void OpenCanBuyEffect( bool open)
    {
        foreach(GameObject canBuyEffectObj in canBuyEffectObjArray)
        {
            canBuyEffectObj.SetActive(open);
        }
    }
}
