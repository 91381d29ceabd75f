/*
 * Top panel of a limited-time shop event. Initial clears the previous state, reads the event type
 * and id from its arguments, and takes the shop data from GameAPI. It then starts the banner
 * download and spawns one pooled Event_TimeLimitShop_OneSlot per shop entry key. Update then
 * counts down to the event's end; once the end passes, it asks the Event main panel to reset its
 * tabs.
 */
using APIClass;
using CLASS;
using ENUM;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

public class Event_TimeLimitShop : MonoBehaviour, IReset, IInitial
{
    public GameObject eventTimeLimitShopOneSlotObj;
    public GameObject helpBtnObj;
    public Image bannerImage;
    public Text titleText;
    public Text remainingTimeText;

    private Event_Get_Shop_Sale_List.Shop_Activity_Data timeLimitShopData;
    private EVENT_TYPE eventType;
    private string eventId;

    private List<GameObject> m_EventTimeLimitShopObjList = new List<GameObject>();
    private readonly string EVENT_TIME_LIMIT_SHOP_ONESLOT_OBJECT_TAG = "EVENT_TIME_LIMIT_SHOP_ONESLOT_OBJECT_TAG";

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    void RegisterBtnsEvent()
    {
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj)
    {
        if(clickedObj == helpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // The help popup opens only when the activity text has a "help" entry; otherwise the
            // tap just plays the sound.
            if (timeLimitShopData.activity_text != null && timeLimitShopData.activity_text.ContainsKey("help"))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(PopPanelType.Information,
                    timeLimitShopData.activity_text["help"]);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.Information);
            }
        }
    }

    public void Reset()
    {
        // Clearing the sprite keeps the previous banner from showing while the new one downloads.
        bannerImage.sprite = null;
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_TIME_LIMIT_SHOP_ONESLOT_OBJECT_TAG, m_EventTimeLimitShopObjList);
    }

    /// <summary>
    /// data[0] must be the EVENT_TYPE and data[1] the event id. Reset runs first, so slots from an
    /// earlier call go back to the pool.
    /// </summary>
    public void Initial(params object[] data)
    {
        Reset();

        CalculateData(data);
        SetBanner();
        CreateOneSlotObjsAndSetInfo();
    }
   
    private void CreateOneSlotObjsAndSetInfo()
    {
        foreach(string activityKey in timeLimitShopData.activity_reward_list.data_Dict.Keys)
        {
            GameObject timeLimitShopObj = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList
                 (EVENT_TIME_LIMIT_SHOP_ONESLOT_OBJECT_TAG, eventTimeLimitShopOneSlotObj, m_EventTimeLimitShopObjList);
            // A slot shifts its ConfirmButton down when sold out and takes the button's current
            // position as its base in SetInfo. A reused pooled slot is therefore first moved back
            // to the template's position.
            timeLimitShopObj.transform.Find("ConfirmButton").localPosition = eventTimeLimitShopOneSlotObj.transform.Find("ConfirmButton").localPosition;
            timeLimitShopObj.GetComponent<Event_TimeLimitShop_OneSlot>().SetInfo(eventType, eventId, activityKey);
            timeLimitShopObj.SetActive(true);
        }
    }

    private void CalculateData(params object[] data)
    {
        eventType = (EVENT_TYPE)data[0];
        eventId = Utility.LoadString(data[1], string.Empty);

        timeLimitShopData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Shop_Sale_List().shop_activity_data;
    }

    private void SetBanner()
    {
        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(timeLimitShopData.activity_img_url, bannerImage);
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("041000032");
    }

    private void Update()
    {
        CheckTimeLeft();
    }

    private void CheckTimeLeft()
    {
        // Before Initial the data is null, and an activity_end_at of 0 skips the countdown, so in
        // both cases the text is left unchanged.
        if(timeLimitShopData != null)
        {
            if(timeLimitShopData.activity_end_at != 0)
            {
                CLASS.TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(timeLimitShopData.activity_end_at, true);
                if (timeLeftInfo.timeOut)
                {
                    //重整Tabs
                    Event_Main mainPanelScript = MonoBehaviourSingleton<PanelManager>.Instance.
                        GetPanelScript<Event_Main>(GamePanelType.Event, PanelType.Main);
                    string eventTypeKey = eventId;
                    mainPanelScript.ResetTabs(false, eventTypeKey);
                }
                else
                {
                    remainingTimeText.text = string.Format(Localization.GetString("041000001"), timeLeftInfo.displayString);
                }
            }
        }
    }
}
