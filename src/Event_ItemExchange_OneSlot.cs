/*
 * Drives one slot of an item exchange event. SetInfo reads the cached exchange-list entry for a
 * store key into an ExchangeInfo snapshot. It then spawns pooled item views for the cost side and
 * the reward side, and sets which buttons, hints and counters show. A click on the one-time or
 * ten-time button is checked against the snapshot before the exchange request is sent. On success
 * the local inventory and cached buy count are updated, the snapshot is rebuilt and the UI
 * redrawn. SetInfo must run before any click, because the click handler reads the snapshot.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// 作為物品兌換活動中單個兌換欄位的類別，控制該欄位的所有內容
/// </summary>
public class Event_ItemExchange_OneSlot : MonoBehaviour, ElneRo.IReset
{
    /// <summary>
    /// Reward type codes compared against reward_type. Only type 2 entries change the local
    /// inventory after an exchange, while type 3 entries are counted from player currency when
    /// checking affordability.
    /// </summary>
    private const int REWARD_TYPE_ITEM = 2;
    private const int REWARD_TYPE_CURRENCY = 3;

    public GameObject lvLimitObj;
    public GameObject exchangeOneTimeBtnObj;
    public GameObject exchangeTenTimeBtnObj;
    public GameObject exchangeCompletedObj;
    public GameObject effectObj;

    public Text remainingTimeText;

    /// <summary>
    /// Templates the pool clones for each cost (left) and reward (right) entry.
    /// </summary>
    public GameObject leftEventItemExchangeObj;
    public GameObject rightEventItemExchangeObj;

    /// <summary>
    /// Every item view spawned for this slot, from both sides, so Reset can return them to the pool
    /// together.
    /// </summary>
    private List<GameObject> m_eventItemExchangeObjList = new List<GameObject>();

    private readonly string EVENT_ITEM_OBJECT_TAG = "EVENT_ITEM_OBJECT_TAG";

    private ENUM.EVENT_TYPE eventType;
    private string eventId;
    private string storeKey;

    /// <summary>
    /// Snapshot of limits, level check and affordability for storeKey; it is replaced after each
    /// successful exchange, not updated in place.
    /// </summary>
    ExchangeInfo exchangeInfo;

    void Awake()
    {
        RegisterBtnsEvent();
    }

    /// <summary>
    /// Both buttons share OnClickFunction, which tells them apart by the clicked object.
    /// </summary>
    private void RegisterBtnsEvent()
    {
        EventListener.Get(exchangeOneTimeBtnObj).onClick = OnClickFunction;
        EventListener.Get(exchangeTenTimeBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// Re-checks the same conditions RefreshUI uses to grey the buttons, because greyed buttons and
    /// buttons shown next to the level hint stay active and clickable. Example: with remainingTimes
    /// 7 the ten-time button returns early even when the materials suffice.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        if(!exchangeInfo.isReachedLvLimit || exchangeInfo.remainingTimes == 0)
        {
            return;
        }

        if(clickedObj == exchangeOneTimeBtnObj)
        {
            if(!exchangeInfo.isEnoughOneTimeExchange)
            {
                return;
            }
            SentReceiveApi(1);
        }
        else if(clickedObj == exchangeTenTimeBtnObj)
        {
            if(!exchangeInfo.isEnoughTenTimeExchange || exchangeInfo.remainingTimes < 10)
            {
                return;
            }
            SentReceiveApi(10);
        }
    }

    /// <summary>
    /// Sends an exchange of count units for storeKey. The local inventory changes only after the
    /// server reports success, and each change is scaled by count, so a ten-time exchange of a cost
    /// needing 5 units deducts 50.
    /// </summary>
    private void SentReceiveApi(int count)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        GameAPI.Instance.Event_Exchange_Receive(eventId, storeKey, count, (isSuccess, errorCode, userData) =>
        {
            if(isSuccess)
            {
                List<CLASS.ItemInfo> itemInfoList = new List<CLASS.ItemInfo>();
                // Only cost entries of item type are deducted from the local inventory here.
                foreach(APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List leftReward in exchangeInfo.leftItemArray)
                {
                    if(leftReward.reward.reward_type == REWARD_TYPE_ITEM)
                    {
                        DataManager.Instance.DeductPlayerItem(leftReward.reward.reward_id, leftReward.reward.quantity * count);
                    }
                }

                foreach(APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List rightReward in exchangeInfo.rightItemArray)
                {
                    if(rightReward.reward.reward_type == REWARD_TYPE_ITEM)
                    {
                        DataManager.Instance.AddPlayerItem(rightReward.reward.reward_id, rightReward.reward.quantity * count);
                        // Each granted item is also collected for the obtain popup, with its
                        // quantity already multiplied by count.
                        CLASS.ItemInfo itemInfo = new CLASS.ItemInfo(rightReward.reward.reward_id, ENUM.ItemOneSlotType.Item, rightReward.reward.quantity * count, rightReward.reward.reward_lv);
                        itemInfoList.Add(itemInfo);
                    }
                }

                // Adds count to the cached buy_count, so a ten-time exchange lowers remainingTimes
                // by ten here.
                GameAPI.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_reward_list.GetData(storeKey).buy_count += count;

                // Rebuilding from the updated cache recomputes remainingTimes and affordability
                // against the new inventory before the UI is redrawn.
                exchangeInfo = new ExchangeInfo(storeKey);
                RefreshUI();
                GameManager.Instance.ShowCommonObtain(itemInfoList.ToArray(), false);
            }
            else
            {
                // On failure nothing local changes; the error code is used as the localization key
                // for the message body.
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
            }
        });
    }

    /// <summary>
    /// The snapshot is built before the items are spawned, because CreateLeftItems and
    /// CreateRightItems read its arrays.
    /// </summary>
    public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _storeKey)
    {
        eventType = _eventType;
        eventId = _eventId;
        storeKey = _storeKey;

        exchangeInfo = new ExchangeInfo(storeKey);
        CreateLeftItems();
        CreateRightItems();
        RefreshUI();
    }

    /// <summary>
    /// Returns every spawned item view to the pool; the snapshot and identifiers stay until the
    /// next SetInfo.
    /// </summary>
    public void Reset()
    {
        PoolManager.Instance.DespawnList(EVENT_ITEM_OBJECT_TAG, m_eventItemExchangeObjList);
    }

    /// <summary>
    /// Hides every state object first so only the branch below decides what shows. If the level is
    /// not reached, the hint and both buttons show. If it is reached with none remaining, only the
    /// completed mark shows. Otherwise both buttons show, white when affordable and grey when not.
    /// </summary>
    private void RefreshUI()
    {
        lvLimitObj.SetActive(false);
        exchangeOneTimeBtnObj.SetActive(false);
        exchangeTenTimeBtnObj.SetActive(false);
        exchangeCompletedObj.SetActive(false);
        effectObj.SetActive(false);
        // Format arguments are the remaining count first, then the maximum.
        remainingTimeText.text = string.Format(Localization.GetString("041000002"), exchangeInfo.remainingTimes, exchangeInfo.maxTimes);

        if(exchangeInfo.isReachedLvLimit)
        {
            if(exchangeInfo.remainingTimes == 0)
            {
                exchangeCompletedObj.SetActive(true);
            }
            else 
            {
                exchangeOneTimeBtnObj.SetActive(true);
                exchangeTenTimeBtnObj.SetActive(true);

                Color c = exchangeInfo.isEnoughOneTimeExchange ? Color.white : Color.gray;
                ElneRo.Utility.SetColor(exchangeOneTimeBtnObj.transform, c);

                // The ten-time button needs materials for ten exchanges and at least ten
                // remaining, matching the click check.
                c = exchangeInfo.isEnoughTenTimeExchange && exchangeInfo.remainingTimes >= 10 ? Color.white : Color.gray;
                ElneRo.Utility.SetColor(exchangeTenTimeBtnObj.transform, c);

                // The highlight effect follows one-time affordability only.
                if(exchangeInfo.isEnoughOneTimeExchange)
                {
                    effectObj.SetActive(true);
                }
            }
        }
        else 
        {
            // The hint text is found by the child path Hint/Text under lvLimitObj.
            Utility.GetComponent<Text>(lvLimitObj, "Hint/Text").text = string.Format(Localization.GetString("041000003"), exchangeInfo.lvLimit);
            exchangeOneTimeBtnObj.SetActive(true);
            exchangeTenTimeBtnObj.SetActive(true);
            lvLimitObj.SetActive(true);
        }
    }

    /// <summary>
    /// Spawns one pooled view per cost entry, showing its single-exchange quantity; reward_type is
    /// cast directly to the slot type enum.
    /// </summary>
    private void CreateLeftItems()
    {
        foreach(APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List leftReward in exchangeInfo.leftItemArray)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(EVENT_ITEM_OBJECT_TAG, leftEventItemExchangeObj, m_eventItemExchangeObjList);
            Item_OneSlot2 itemOneSlot = obj.GetComponent<Item_OneSlot2>();
            itemOneSlot.SetInfo(leftReward.reward.reward_id, leftReward.reward.quantity, (ENUM.ItemOneSlotType) leftReward.reward.reward_type).EnableLongPressShowItemDetail();
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// Same as CreateLeftItems for the reward side; both add to the shared list.
    /// </summary>
    private void CreateRightItems()
    {
        foreach(APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List rightReward in exchangeInfo.rightItemArray)
        {
            GameObject obj = PoolManager.Instance.SpawnInList(EVENT_ITEM_OBJECT_TAG, rightEventItemExchangeObj, m_eventItemExchangeObjList);
            Item_OneSlot2 itemOneSlot = obj.GetComponent<Item_OneSlot2>();
            itemOneSlot.SetInfo(rightReward.reward.reward_id, rightReward.reward.quantity, (ENUM.ItemOneSlotType) rightReward.reward.reward_type).EnableLongPressShowItemDetail();
            obj.SetActive(true);
        }
    }

    /// <summary>
    /// One exchange entry from the cached exchange list, plus the player's level and affordability,
    /// all computed once at construction.
    /// </summary>
    private class ExchangeInfo 
    {
        public int remainingTimes; 
        public int maxTimes;
        public int lvLimit;

        public bool isReachedLvLimit;

        public APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List[] leftItemArray;
        public APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List[] rightItemArray;

        public string bannerText;
        public string bannerUrl;

        public int endAt;

        public bool isEnoughOneTimeExchange;
        public bool isEnoughTenTimeExchange;

        public ExchangeInfo(string storeKey)
        {
            APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List reward = GameAPI.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_reward_list.GetData(storeKey);

            // Example: limited_count 20 and buy_count 3 give 17 remaining out of 20.
            remainingTimes = reward.limited_count - reward.buy_count;
            maxTimes = reward.limited_count;
            lvLimit = reward.limit_lv;

            // Compares the level in the cached player data with limit_lv; equal counts as reached.
            isReachedLvLimit = GameAPI.Instance.GetPlayer_Me().user_data.level >= lvLimit;

            leftItemArray = reward.original_reward_list;
            rightItemArray = reward.exchange_reward_list;

            // bannerText falls back to an empty string when the activity text has no help entry.
            bannerText = GameAPI.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_text.ContainsKey("help") ? GameAPI.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_text["help"] : string.Empty;
            bannerUrl = GameAPI.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_img_url;

            endAt = GameAPI.Instance.GetEvent_Get_Exchange_List().exchange_activity_data.activity_end_at;

            // The locals start true and are only ever cleared, so an empty cost list leaves both
            // flags true.
            bool isEnoughOneTimeExchange = true;
            bool isEnoughTenTimeExchange = true;

            foreach(APIClass.Event_Get_Exchange_List.Exchange_Activity_Data.Activity_Reward_List.Reward_List item in leftItemArray)
            {
                int count = 0;
                // Owned count for each cost: quartz uses the player's total quartz, other
                // currencies read the user_data member named after the currency enum, and items
                // read the inventory. Any other type keeps a count of 0.
                switch(item.reward.reward_type)
                {
                    case REWARD_TYPE_CURRENCY:
                        if((ENUM.Currency)Utility.LoadInt(item.reward.reward_id) == ENUM.Currency.quartz)
                            count = DataManager.Instance.GetPlayerTotalQuartz();
                        else
                            count = Utility.GetValue<int>(GameAPI.Instance.GetPlayer_Me().user_data, ((ENUM.Currency)Utility.LoadInt(item.reward.reward_id)).ToString());
                        break;
                    case REWARD_TYPE_ITEM:
                        count = DataManager.Instance.GetPlayerItem(item.reward.reward_id);
                        break;
                }

                // Example: a cost of 5 with 30 owned passes the one-time check but fails the
                // ten-time check (which needs 50), so only the ten flag clears and the loop
                // continues. With 3 owned both flags clear and the loop stops, since no later
                // entry can set them again.
                if(count < item.reward.quantity)
                {
                    isEnoughOneTimeExchange = false;
                    isEnoughTenTimeExchange = false;
                    break;
                }
                else if(count < (10 * item.reward.quantity))
                {
                    isEnoughTenTimeExchange = false;
                    continue;
                }
            }

            this.isEnoughOneTimeExchange = isEnoughOneTimeExchange;
            this.isEnoughTenTimeExchange = isEnoughTenTimeExchange;
        }
    }
}
