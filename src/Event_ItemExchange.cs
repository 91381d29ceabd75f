/*
 * Shows an item-exchange event. Initial reads the exchange activity data cached in GameAPI,
 * downloads its banner from a URL and spawns one pooled Event_ItemExchange_OneSlot per reward key,
 * passing each slot the event type, id and key. Update refreshes the remaining-time text every
 * frame and, once the end time passes, asks Event_Main to reset its tabs for this event.
 */
using ElneRo;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ENUM;
using APIClass;

/// <summary>
/// Event物品交換
/// </summary>
public class Event_ItemExchange : MonoBehaviour, IReset, IInitial
{
    /// <summary>
    /// Slot object passed to the pool when spawning. Its completed, one-time and ten-time labels
    /// are localized once in Awake.
    /// </summary>
    public GameObject eventItemExchangeOneSlotObj;
    public Image bannerImage;
    public GameObject helpBtnObj;
    public Text remainingTimeText;

    /// <summary>
    /// Assigned in CalculateData and null until Initial runs. CheckTimeLeft checks for null before
    /// reading it.
    /// </summary>
    private Event_Get_Exchange_List.Exchange_Activity_Data exchangeActivityData;

    private EVENT_TYPE eventType;
    private string eventId;

    /// <summary>
    /// Slots spawned by CreateOneSlotObjsAndSetInfo. Reset despawns the whole list under the shared
    /// tag.
    /// </summary>
    private List<GameObject> m_eventItemExchangeObjList = new List<GameObject>();

    private readonly string EVENT_ITEM_EXCHANGE_ONESLOT_OBJECT_TAG = "EVENT_ITEM_EXCHANGE_ONESLOT_OBJECT_TAG";

    void Awake()
    {
        SetUILocalizationLabel();
        EventListener.Get(helpBtnObj).onClick = ClickHelp;
    }

    public void ClickHelp(GameObject clickedObj)
    {
        if (clickedObj == helpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // The help popup opens only when activity_text exists and has a "help" entry.
            if (exchangeActivityData.activity_text != null)
            {
                if (exchangeActivityData.activity_text.ContainsKey("help"))
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Information, new System.Object[] { exchangeActivityData.activity_text["help"] });
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Information);
                }
            }
        }
    }

    /// <summary>
    /// Clears the banner sprite and returns every spawned slot to the pool before the next Initial.
    /// </summary>
    public void Reset()
    {
        bannerImage.sprite = null;
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ITEM_EXCHANGE_ONESLOT_OBJECT_TAG, m_eventItemExchangeObjList);
    }

    public void Initial(params object[] data)
    {
        // CalculateData must run before SetBanner and slot creation, since both read
        // exchangeActivityData.
        Reset();
        CalculateData(data);
        SetBanner();
        CreateOneSlotObjsAndSetInfo();
    }

    private void CreateOneSlotObjsAndSetInfo()
    {
        // One slot per reward key. Each slot receives only the event type, event id and key.
        foreach (var key in exchangeActivityData.activity_reward_list.data_Dict.Keys)
        {
            var eventItemExchangeObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ITEM_EXCHANGE_ONESLOT_OBJECT_TAG, eventItemExchangeOneSlotObj, m_eventItemExchangeObjList);
            eventItemExchangeObj.GetComponent<Event_ItemExchange_OneSlot>().SetInfo(eventType, eventId, key);
            eventItemExchangeObj.SetActive(true);
        }
    }

    private void CalculateData(params object[] data)
    {
        eventType = (EVENT_TYPE)data[0];
        eventId = Utility.LoadString(data[1], string.Empty);

        exchangeActivityData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Exchange_List().exchange_activity_data;
    }

    private void SetBanner()
    {
        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(exchangeActivityData.activity_img_url, bannerImage);
    }

    private void SetUILocalizationLabel()
    {
        Utility.GetComponent<Text>(eventItemExchangeOneSlotObj, "Exchange/ExchangeCompleted/Text").text = Localization.GetString("018000003");
        // The same format string labels both buttons, filled with 1 and 10 respectively.
        Utility.GetComponent<Text>(eventItemExchangeOneSlotObj, "Exchange/OneTimeBtn/Text").text = string.Format(Localization.GetString("018000002"), 1);
        Utility.GetComponent<Text>(eventItemExchangeOneSlotObj, "Exchange/TenTimeBtn/Text").text = string.Format(Localization.GetString("018000002"), 10);
    }

    void Update()
    {
        CheckTimeLeft();
    }

    private void CheckTimeLeft()
    {
        // An activity_end_at of 0 skips the countdown and leaves the remaining-time text as it is.
        if (exchangeActivityData != null && exchangeActivityData.activity_end_at != 0)
        {
            var timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(exchangeActivityData.activity_end_at, true);
            
            // On timeout the tab list is reset for this event instead of updating the text.
            if (timeLeftInfo.timeOut)
            {
                var eventScript = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main);
                var tempEventId = eventId;
                eventScript.ResetTabs(false, tempEventId);
            }
            else
            {
                remainingTimeText.text = string.Format(Localization.GetString("041000001"),timeLeftInfo.displayString);
            }
        }
    }
}
