/*
 * Drives the single-cost event panel. Initial takes an event type and id, despawns earlier slots,
 * reads the single-cost activity data from GameAPI, requests the banner and spawns one pooled slot
 * per reward key, passing this component to each slot. A slot calls ReSortOneSlot after a
 * successful claim, which reorders both the slot list and the hierarchy. Update polls the end time
 * every frame, either refreshing the countdown or, once it expires, asking Event_Main to reset its
 * tabs. The purchase button opens the IAP main panel, and the help button opens an information
 * popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;
using APIClass;

/// <summary>
/// Event one times purchase.
/// </summary>
public class Event_OneTimesPurchase : MonoBehaviour, IReset, IInitial
{

    //----- Inspecter references -----

    public GameObject eventOneTimesPurchaseOneSlotObj;
    public GameObject gotoPurchaseBtnObj;
    public GameObject helpBtnObj;
    public Image bannerImage;
    public Text titleText;
    public Text hintText;
    public Text gotoPurchaseText;
    public Text remainingTimeText;

    //----- Member variables -----

    private Event_Get_Cost_Reward_List.Single_Cost_Activity_Data oneTimesPurchaseData;
    private ENUM.EVENT_TYPE eventType;
    private string eventId;

    /// <summary>
    /// Pooled slot objects filled by CreateOneSlotObjsAndSetInfo; Reset returns them to the pool
    /// and ReSortOneSlot reorders them.
    /// </summary>
    List<GameObject> m_EventOneTimesPurchaseObjList = new List<GameObject>();
    /// <summary>
    /// SpawnInList and DespawnList share this pool tag, so both calls address the same pool.
    /// </summary>
    private readonly string EVENT_ONE_TIMES_PURCHASE_ONESLOT_OBJECT_TAG = "EVENT_ONE_TIMES_PURCHASE_ONESLOT_OBJECT_TAG";


    // =============== Intial ==============

    void Awake()
    {
        RegisterBtnsEvent();
        // Labels are set once per component lifetime, not on every Initial.
        SetUILocalizationLabel();
    }


    // =============== RegisterEvent ==============

    void RegisterBtnsEvent()
    {
        EventListener.Get(gotoPurchaseBtnObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }


    // =============== OnClick Function ==============  

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == gotoPurchaseBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(
                ENUM.GamePanelType.IAP,
                ENUM.PanelType.Main,
                IAP_Main.Type.IAP
            );
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);
        }
        else if (clickedObj == helpBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // The popup opens only when the activity text has a "help" entry; otherwise the click
            // just plays the sound.
            if (oneTimesPurchaseData.activity_text != null && oneTimesPurchaseData.activity_text.ContainsKey("help"))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(
                    ENUM.PopPanelType.Information,
                    oneTimesPurchaseData.activity_text["help"]
                );
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Information);
            }
        }
    }

    

    // =============== IReset ==============

    public void Reset()
    {
        bannerImage.sprite = null;

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(
            EVENT_ONE_TIMES_PURCHASE_ONESLOT_OBJECT_TAG,
            m_EventOneTimesPurchaseObjList
        );
    }


    // =============== IInital ==============

    public void Initial(params object[] data)
    {
        // Reset runs first so a repeated Initial returns the earlier slots to the pool instead of
        // adding to them, and the old banner is cleared before the new download is requested.
        Reset();
        CalculateData(data);
        SetBanner();
        CreateOneSlotObjsAndSetInfo();
    }
    
    private void CreateOneSlotObjsAndSetInfo() {
        // There is one slot per key in the reward dictionary, and each slot later looks up its own
        // tier data by that key.
        foreach (string _key in oneTimesPurchaseData.activity_reward_list.data_Dict.Keys) {
            GameObject _createOneSlot = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(
                EVENT_ONE_TIMES_PURCHASE_ONESLOT_OBJECT_TAG,
                eventOneTimesPurchaseOneSlotObj,
                m_EventOneTimesPurchaseObjList
            );
            _createOneSlot.GetComponent<Event_OneTimesPurchase_OneSlot>().SetInfo(eventType, eventId, _key, gameObject.GetComponent<Event_OneTimesPurchase>());
            _createOneSlot.SetActive(true);
        }
    }

    #region Calculate / Set

    private void CalculateData(params object[] data)
    {
        // data needs at least two entries, with data[0] castable to ENUM.EVENT_TYPE and data[1]
        // holding the event id.
        eventType = (ENUM.EVENT_TYPE)data[0];
        eventId = Utility.LoadString(data[1], string.Empty);
        // Activity data comes from GameAPI's stored cost-reward-list response rather than from the
        // params.
        oneTimesPurchaseData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Cost_Reward_List().single_cost_activity_data;
    }

    private void SetBanner() {
        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(oneTimesPurchaseData.activity_img_url, bannerImage);
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("041000015");

        hintText.text = Localization.GetString("041000016");
        gotoPurchaseText.text = Localization.GetString("041000014");


    }
    #endregion

    // =============== LifeCycle ==============

    void Update()
    {
        CheckTimeLeft();
    }
    public void ReSortOneSlot() {
        // The key is receiving_status times 10000000 plus amount, sorted ascending, so status
        // decides the order and amount breaks ties. For example, status 1 with amount 500 gives
        // 10000500, and status 3 with amount 100 gives 30000100. This puts waiting-to-receive
        // tiers first, then go-to-purchase tiers, then received tiers.
        m_EventOneTimesPurchaseObjList.Sort((GameObject frontObj, GameObject secondObj) => {
            return (frontObj.GetComponent<Event_OneTimesPurchase_OneSlot>().oneTimesPurchaseRewardData.receiving_status * 10000000 + frontObj.GetComponent<Event_OneTimesPurchase_OneSlot>().oneTimesPurchaseRewardData.amount)
                .CompareTo(secondObj.GetComponent<Event_OneTimesPurchase_OneSlot>().oneTimesPurchaseRewardData.receiving_status * 10000000 + secondObj.GetComponent<Event_OneTimesPurchase_OneSlot>().oneTimesPurchaseRewardData.amount);
        });
        int _index = 0;
        // Sibling indices follow the sorted list, so the layout shows the new order.
        foreach (GameObject _oneSlotObj in m_EventOneTimesPurchaseObjList) {
            _oneSlotObj.transform.SetSiblingIndex(_index);
            _index += 1;
        }
    }

    void CheckTimeLeft()
    {
        // Update can run before Initial has loaded data, hence the null check; an end time of 0
        // skips the countdown entirely.
        if (oneTimesPurchaseData != null && oneTimesPurchaseData.activity_end_at != 0)
        {
            CLASS.TimeLeftInfo _timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(oneTimesPurchaseData.activity_end_at, true);

            // Once the end time passes, Event_Main rebuilds its tabs and is given this event's id.
            if (_timeLeftInfo.timeOut) // Remove tab
            {
                // reset tabs
                Event_Main _eventMainScript = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main);
                string assign_event_id = eventId;
                _eventMainScript.ResetTabs(false, assign_event_id);
            }
            else
            {
                // While time remains, the localized template is filled with the remaining-time
                // string every frame.
                remainingTimeText.text = string.Format(Localization.GetString("041000001"), _timeLeftInfo.displayString);
            }
        }
    }
}
