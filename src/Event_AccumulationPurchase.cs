/*
 * Fills an event panel with a banner, a running total, a countdown and one
 * Event_AccumulationPurchase_OneSlot per reward tier. Initial clears earlier slots, reads the
 * event type and id from its arguments, and takes the cost activity data from the GameAPI cache.
 * It then sets the banner and total and spawns a slot for each key of activity_reward_list. Each
 * slot gets this component, so its claim callback can call ReSortOneSlot, which reorders both the
 * slot list and the sibling order. Update runs the countdown every frame and, once the activity
 * has ended, calls Event_Main.ResetTabs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Event_AccumulationPurchase : MonoBehaviour, ElneRo.IReset, ElneRo.IInitial {
    public GameObject eventAccumulationPurchaseOneSlotObj;
    public GameObject gotoPurchaseBtnObj;
    public GameObject helpBtnObj;

    public Image bannerImage;

    public Text titleText;
    public Text hintText;
    public Text totalAccumulationQuartzText;
    public Text gotoPurchaseText;
    public Text remainingTimeText;

    /// <summary>
    /// This is filled only by CalculateData and stays null until Initial runs, which is why
    /// CheckTimeLeft tests it.
    /// </summary>
    private APIClass.Event_Get_Grand_Total_Cost_Reward_List.Grand_Total_Cost_Activity_Data accumulationPurchaseData;

    private ENUM.EVENT_TYPE eventType;
    private string eventId;

    private List<GameObject> m_EventAccumulationPurchaseObjList = new List<GameObject>();
    private readonly string EVENT_ACCUMULATION_PURCHASE_ONESLOT_OBJECT_TAG = "EVENT_ACCUMULATION_PURCHASE_ONESLOT_OBJECT_TAG";

    private void Awake() {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent() {
        EventListener.Get(gotoPurchaseBtnObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj) {
        if (clickedObj == gotoPurchaseBtnObj) {
            ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
            ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP, 0f);
        }
        else if (clickedObj == helpBtnObj) {
            ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // The help popup needs both activity_text and a "help" entry. Without them the click
            // only plays the sound.
            if (accumulationPurchaseData.activity_text != null) {
                if (accumulationPurchaseData.activity_text.ContainsKey("help")) {
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.Information, accumulationPurchaseData.activity_text["help"]);
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
                }
            }
        }
    }

    public void Reset() {
        bannerImage.sprite = null;
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_PURCHASE_ONESLOT_OBJECT_TAG, m_EventAccumulationPurchaseObjList);
    }

    /// <summary>
    /// The order matters: Reset despawns the old slots, and CalculateData must come before
    /// SetBanner and slot creation, which read accumulationPurchaseData, eventType and eventId. It
    /// expects data[0] to be an ENUM.EVENT_TYPE and data[1] the event id.
    /// </summary>
    public void Initial(params object[] data) {
        Reset();
        CalculateData(data);
        SetBanner();

        CreateOneSlotObjsAndSetInfo();
    }

    private void CreateOneSlotObjsAndSetInfo() {
        // The keys are copied into an array so the loop walks a snapshot rather than the key
        // collection itself. Slots are created in that key order and are not sorted here.
        string[] keys = new string[accumulationPurchaseData.activity_reward_list.data_Dict.Keys.Count];
        accumulationPurchaseData.activity_reward_list.data_Dict.Keys.CopyTo(keys, 0);

        foreach (var key in keys) {
            var eventAccumulationPurchaseOneSlotObj = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ACCUMULATION_PURCHASE_ONESLOT_OBJECT_TAG, this.eventAccumulationPurchaseOneSlotObj, m_EventAccumulationPurchaseObjList);
            Event_AccumulationPurchase_OneSlot accumulationPurchaseOneSlotScript = eventAccumulationPurchaseOneSlotObj.GetComponent<Event_AccumulationPurchase_OneSlot>();

            accumulationPurchaseOneSlotScript.SetInfo(eventType, eventId, key, gameObject.GetComponent<Event_AccumulationPurchase>());
            eventAccumulationPurchaseOneSlotObj.SetActive(true);
        }
    }

    private void CalculateData(params object[] data) {
        eventType = (ENUM.EVENT_TYPE)data[0];
        // If the second argument can't be read, LoadString falls back to string.Empty.
        eventId = ElneRo.Utility.LoadString(data[1], string.Empty);

        accumulationPurchaseData = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Grand_Total_Cost_Reward_List().grand_total_cost_activity_data;
    }

    private void SetBanner() {
        ElneRo.MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(accumulationPurchaseData.activity_img_url, bannerImage, null, null);
        totalAccumulationQuartzText.text = accumulationPurchaseData.sum_cost_quantity.ToString();
    }

    private void SetUILocalizationLabel() {
        titleText.text = ElneRo.Localization.GetString("041000017");
        hintText.text = ElneRo.Localization.GetString("041000018");
        gotoPurchaseText.text = ElneRo.Localization.GetString("041000014");
    }

    private void Update() {
        CheckTimeLeft();
    }

    public void ReSortOneSlot() {
        // The sort is ascending on receiving_status * 10000000 + amount. For example, status 1
        // with amount 500 gives 10000500 and status 3 with amount 100 gives 30000100, so claimable
        // slots precede claimed ones, and amounts order slots within a status while amount stays
        // below 10000000.
        m_EventAccumulationPurchaseObjList.Sort((frontObj, secondObj) =>
            (frontObj.GetComponent<Event_AccumulationPurchase_OneSlot>().accumulationPurchaseRewardData.receiving_status * 10000000 + frontObj.GetComponent<Event_AccumulationPurchase_OneSlot>().accumulationPurchaseRewardData.amount)
            .CompareTo(
            secondObj.GetComponent<Event_AccumulationPurchase_OneSlot>().accumulationPurchaseRewardData.receiving_status * 10000000 + secondObj.GetComponent<Event_AccumulationPurchase_OneSlot>().accumulationPurchaseRewardData.amount));

        // The sorted order reaches the hierarchy by giving each slot its list position as its
        // sibling index.
        int i = 0;
        foreach (var eventObj in m_EventAccumulationPurchaseObjList) {
            eventObj.transform.SetSiblingIndex(i);
            i += 1;
        }
    }

    private void CheckTimeLeft() {
        // An activity_end_at of 0 means no countdown, and remainingTimeText is left as it was.
        if (accumulationPurchaseData != null && accumulationPurchaseData.activity_end_at != 0) {
            var timeLeftInfo = ElneRo.MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(accumulationPurchaseData.activity_end_at, true);

            // Once time is out, the Event_Main panel resets its tabs with this event's id instead
            // of updating the text.
            if (timeLeftInfo.timeOut) {
                var eventMainPanelScript = ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main);
                var nowTabId = eventId;
                eventMainPanelScript.ResetTabs(false, nowTabId);
                return;
            }
            else
                remainingTimeText.text = string.Format(ElneRo.Localization.GetString("041000001"), timeLeftInfo.displayString);
        }
    }
}
