/*
 * Shows one day of a login-reward event and lets the player claim that day's rewards for free, or
 * pay quartz for a day in the patch state. SetInfo stores the event id, the day key and the parent
 * panel. Every later read of the day's data goes through properties that look it up from GameAPI
 * by dayKey, so SetInfo has to run before any click or refresh. A claim or paid claim calls the
 * server, then on success marks the day RECEIVED, redraws the buttons and shows the obtained
 * items. Reward icons are pooled and tracked in one list, which Reset and each redraw despawn.
 */
using APIClass;
using CLASS;
using ENUM;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Event_TimeLimitLogin_OneSlot : MonoBehaviour, IReset
{
    public GameObject confirmBtnObj;
    public GameObject patchBtnObj;
    public GameObject vipObj;
    public Text dayText;
    public Text quartzCostText;
    public Text vipLimitText;
    public GameObject eventTimeLimitLoginRewardObj;

    private EVENT_TYPE eventType;
    private string eventId;
    private string dayKey;
    private Event_TimeLimitLogin timeLimitLoginScript;

    /// <summary>
    /// Pooled reward icons spawned under eventTimeLimitLoginRewardObj; Reset and
    /// CreateRewardItemAndSetInfo both return them to the pool under the tag below.
    /// </summary>
    private List<GameObject> m_EventTimeLimitLoginRewardList = new List<GameObject>();
    private readonly string EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG = "EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG";

    /// <summary>
    /// Matches the integer receiving_status of each day: 0 cannot claim yet, 1 claimable, 2 shows
    /// the paid patch button, 3 already claimed.
    /// </summary>
    enum BUTTON_RECEVIE_STATUS
    {
        CAN_NOT_RECEIVE = 0,
        WAIT_FOR_RECEIVE,
        PATCH_RECEIVE,
        RECEIVED
    }

    /// <summary>
    /// Reads through to GameAPI's current reward-list response on each access rather than keeping
    /// its own copy.
    /// </summary>
    Event_Get_Dau_Reward_List.Dau_Activity_Data eventTimeLimitLoginData { get {
            return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Dau_Reward_List().dau_activity_data;
    } }
    /// <summary>
    /// Looks up this slot's day by dayKey on each access; dayKey is null until SetInfo runs.
    /// </summary>
    Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List eventTimeLimitLoginTargetDayData { get { return
            MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Dau_Reward_List().dau_activity_data.activity_reward_list.GetData(dayKey); ; } }
    /// <summary>
    /// The price grows with paid claims already bought this event: 0 or 1 prior purchases cost 20,
    /// then each costs 10 more, so a count of 3 gives 20 + 2*10 = 40.
    /// </summary>
    int patchQuartzCost { get {
            return eventTimeLimitLoginData.buy_reclaim_count < 1 ? 20 : 20 + (eventTimeLimitLoginData.buy_reclaim_count - 1) * 10;
        }
    }

    /// <summary>
    /// Both buttons share OnClickFunction, which tells them apart by the clicked object.
    /// </summary>
    void Awake()
    {
        RegisterBtnsEvent();
    }

    void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(patchBtnObj).onClick = OnClickFunction;
    }

    /// <summary>
    /// Confirm claims a claimable day for free; patch opens a confirm dialog showing the current
    /// price and claims for quartz on OK.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        if(clickedObj == confirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // Ignores taps unless the day is claimable, so the gray CAN_NOT_RECEIVE and RECEIVED
            // buttons do nothing.
            if (eventTimeLimitLoginTargetDayData.receiving_status != (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE)
            {
                return;
            }

            MonoBehaviourSingleton<GameAPI>.Instance.Event_Dau_Sign_In(eventId, dayKey, (isSuccess, errorCode, userData)=>
            {
                if (isSuccess)
                {
                    // The array is sized from the sign-in response GameAPI holds after the
                    // successful call, and the loop below fills it from the same list.
                    ItemInfo[] itemInfos = new ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Dau_Sign_In().receive_list.Length];

                    // The status is set locally instead of refetching the list;
                    // RefreshButtonStatus rereads it, which clears the red point and grays the
                    // button at once.
                    eventTimeLimitLoginTargetDayData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                    RefreshButtonStatus();

                    for (int index = 0; index < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Dau_Sign_In().receive_list.Length; index++)
                    {
                        Event_Dau_Sign_In.Receive_List reward_data = MonoBehaviourSingleton<GameAPI>.Instance.
                            GetEvent_Dau_Sign_In().receive_list[index];

                        itemInfos[index] = new ItemInfo( reward_data.reward_id, (ItemOneSlotType)reward_data.reward_type, reward_data.quantity, reward_data.reward_lv );
                    }
                    MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfos, true);
                }
                else
                {
                    // On failure the error code itself is used as the localization key for the
                    // message body.
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()),
                         MessageType.Confirm); 
                }
            }  );
        }
        else if(clickedObj == patchBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // Quartz is read once, when the dialog opens; okAction compares this captured value
            // with patchQuartzCost as computed at the moment OK is tapped.
            int playerQuartz = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz();
            string message = string.Format(Localization.GetString("041000006"), "<color=#60fdfbff>" + patchQuartzCost + "</color>");
            UnityEngine.Events.UnityAction cancelAction = () =>
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_clo");
                MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
            };
            UnityEngine.Events.UnityAction okAction = () =>
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

                if (playerQuartz >= patchQuartzCost)
                {
                    MonoBehaviourSingleton<GameAPI>.Instance.Event_Dau_Reclaim(eventId, dayKey, (isSuccess, errorCode, userData) =>
                    {
                        if (isSuccess)
                        {
                            ItemInfo[] itemInfos = new ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Dau_Reclaim().receive_list.Length];

                            eventTimeLimitLoginTargetDayData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                            // Raising the local purchase count makes patchQuartzCost return the
                            // next, higher price; the parent panel is then told to refresh patch
                            // prices.
                            eventTimeLimitLoginData.buy_reclaim_count++;
                            RefreshButtonStatus();
                            timeLimitLoginScript.RefreshOneSlotPatchButtonQuartzCost();

                            for (int index = 0; index < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Dau_Reclaim().receive_list.Length; index++)
                            {
                                Event_Dau_Reclaim.Receive_List reward_data = MonoBehaviourSingleton<GameAPI>.Instance.
                                    GetEvent_Dau_Reclaim().receive_list[index];

                                itemInfos[index] = new ItemInfo(reward_data.reward_id, (ItemOneSlotType)reward_data.reward_type, reward_data.quantity, reward_data.reward_lv);
                            }
                            // Closes the confirm dialog before the obtained items are shown.
                            MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(PopPanelType.CommonMessage);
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
                    // With too little quartz, no request is sent; a GotoBuyQuartz message is shown
                    // instead.
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), 
                        Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                }
            };

            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage( Localization.GetString("016000012"), message,  okAction, cancelAction);
        }
    }

    /// <summary>
    /// Returns the pooled reward icons; the next SetInfo spawns them again.
    /// </summary>
    public void Reset()
    {
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG,
            m_EventTimeLimitLoginRewardList);
    }

    /// <summary>
    /// Must run before any click, since dayKey and eventId drive every lookup and request here.
    /// </summary>
    public void SetInfo(EVENT_TYPE _eventType, string _eventId, string _dayKey, Event_TimeLimitLogin _timeLimitLoginScript)
    {
        eventType = _eventType;
        eventId = _eventId;
        dayKey = _dayKey;
        timeLimitLoginScript = _timeLimitLoginScript;

        RefreshUI();
    }

    /// <summary>
    /// Only a slot still in PATCH_RECEIVE gets the new price; other slots leave the text as it is.
    /// </summary>
    public void RefreshPatchButtonQuartzCost()
    {
        if(eventTimeLimitLoginTargetDayData.receiving_status == (int)BUTTON_RECEVIE_STATUS.PATCH_RECEIVE)
        {
            quartzCostText.text = patchQuartzCost.ToString();
        }
    }

    private void RefreshUI()
    {
        int playerVipLv = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.vip_level;
        int vipLimit = eventTimeLimitLoginTargetDayData.vip_lv;

        dayText.text = string.Format(Localization.GetString("041000011"), "<color=#FEFB04FF>" + dayKey + "</color>" );
        vipLimitText.text = vipLimit.ToString();
        quartzCostText.text = patchQuartzCost.ToString();
        // A day vip_lv of 0 hides both vipObj and Addition_Text. With vip_lv 3, a player at level
        // 5 sees Addition_Text and a player at level 2 does not.
        vipObj.SetActive( vipLimit > 0);
        eventTimeLimitLoginRewardObj.transform.Find("Addition_Text").gameObject.SetActive(playerVipLv >= vipLimit && vipLimit > 0);

        CreateRewardItemAndSetInfo();
        RefreshButtonStatus();
    }

    /// <summary>
    /// The confirm button shows for every status except PATCH_RECEIVE, which shows the patch button
    /// instead; the red point appears only while the day is claimable. The switch therefore has no
    /// PATCH_RECEIVE case, and CAN_NOT_RECEIVE and WAIT_FOR_RECEIVE share a label and differ only
    /// in gray versus white.
    /// </summary>
    private void RefreshButtonStatus()
    {
        confirmBtnObj.SetActive(eventTimeLimitLoginTargetDayData.receiving_status != (int)BUTTON_RECEVIE_STATUS.PATCH_RECEIVE);
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(eventTimeLimitLoginTargetDayData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
        patchBtnObj.SetActive(eventTimeLimitLoginTargetDayData.receiving_status == (int)BUTTON_RECEVIE_STATUS.PATCH_RECEIVE);

        switch (eventTimeLimitLoginTargetDayData.receiving_status)
        {
            case (int)BUTTON_RECEVIE_STATUS.CAN_NOT_RECEIVE:
                Utility.SetColor(confirmBtnObj.transform, Color.gray);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000026");
                break;
            case (int)BUTTON_RECEVIE_STATUS.RECEIVED:
                Utility.SetColor(confirmBtnObj.transform, Color.gray);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000042");
                break;
            case (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                Utility.SetColor(confirmBtnObj.transform, Color.white);
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000026");
                break;
        }
    }
    private void CreateRewardItemAndSetInfo()
    {
        // Despawns the previous icons first, so calling RefreshUI again does not stack a second
        // set.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG,
           m_EventTimeLimitLoginRewardList);

        foreach (Event_Get_Dau_Reward_List.Dau_Activity_Data.Activity_Reward_List.Reward_List reward_data in eventTimeLimitLoginTargetDayData.reward_list)
        {
            GameObject itemObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_TIME_LEFT_LOGIN_REWARD_ITEM_OBJECT_TAG, eventTimeLimitLoginRewardObj,
               m_EventTimeLimitLoginRewardList);
            Item_OneSlot2 itemScript = itemObj.GetComponentInChildren<Item_OneSlot2>(true);

            // Items of type DOLL or ACCESSORY use the SetInfo overload that takes reward_lv; other
            // items omit it, and both get long-press details. IconItem rewards get no long-press
            // detail, and any other reward_type is activated without SetInfo.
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
            else if(reward_data.reward_type == (int)ItemOneSlotType.IconItem)
            {
                itemScript.SetInfo(reward_data.reward_id, reward_data.quantity, (ItemOneSlotType)reward_data.reward_type);
            }

            itemObj.SetActive(true);
        }
    }
}
