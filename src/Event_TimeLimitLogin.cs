/*
 * Drives the time-limited login event panel in the same way as the single-cost one. Initial clears
 * old slots, reads the DAU activity data from GameAPI, requests the banner and spawns one
 * Event_TimeLimitLogin_OneSlot per reward key. Update keeps the countdown current, or hands tab
 * removal to Event_Main once the event expires. The help image opens the activity's help text.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using APIClass;
using System.Collections.Generic;

/// <summary>
/// Event time limit login.
/// </summary>
public class Event_TimeLimitLogin : MonoBehaviour, IReset, IInitial
{

    //----- Inspecter references -----

    public GameObject eventTimeLimitLoginOneSlotObj;
    public Image bannerImage;
    public GameObject helpImageObj;
    public Text titleText;
    public Text hintText;
    public Text remainingTimeText;

    //----- Member variables -----

    private Event_Get_Dau_Reward_List.Dau_Activity_Data limitLoginData;
    private ENUM.EVENT_TYPE eventType;
    private string eventId;


    /// <summary>
    /// Spawned slots; Reset despawns them and RefreshOneSlotPatchButtonQuartzCost iterates over
    /// them.
    /// </summary>
    List<GameObject> m_eventTimeLimitLoginObjList = new List<GameObject>();
    private readonly string EVENT_TIME_LIMIT_LOGIN_ONESLOT_OBJECT_TAG = "EVENT_TIME_LIMIT_LOGIN_ONESLOT_OBJECT_TAG";

    // =============== Intial ==============

    void Awake()
    {
        // In this panel, only the help image gets a click listener.
        EventListener.Get(helpImageObj).onClick = OnClickFunction;
        SetUILocalizationLabel();
    }


    // =============== OnClick Function ==============  

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == helpImageObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // The information popup opens only when the activity text contains a "help" entry.
            if (limitLoginData.activity_text != null && limitLoginData.activity_text.ContainsKey("help"))
            {
                MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(
                    ENUM.PopPanelType.Information,
                    limitLoginData.activity_text["help"]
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
            EVENT_TIME_LIMIT_LOGIN_ONESLOT_OBJECT_TAG,
            m_eventTimeLimitLoginObjList
        );
    }


    // =============== IInital ==============

    public void Initial(params object[] data)
    {
        // Reset runs first so a repeated Initial returns earlier slots to the pool and clears the
        // old banner before new data is read.
        Reset();
        CalculateData(data);
        SetBanner();
        CreateOneSlotObjsAndSetInfo();
    }
    
    private void CreateOneSlotObjsAndSetInfo() {
        foreach (string _key in limitLoginData.activity_reward_list.data_Dict.Keys) {
            GameObject _createOneSlot = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(
                EVENT_TIME_LIMIT_LOGIN_ONESLOT_OBJECT_TAG,
                eventTimeLimitLoginOneSlotObj,
                m_eventTimeLimitLoginObjList
            );
            // Each slot receives its reward key and this component, mirroring the single-cost
            // panel.
            _createOneSlot.GetComponent<Event_TimeLimitLogin_OneSlot>().SetInfo(eventType, eventId, _key, gameObject.GetComponent<Event_TimeLimitLogin>());
            _createOneSlot.SetActive(true);
        }
    }

    #region Calculate / Set

    private void CalculateData(params object[] data)
    {
        eventType = (ENUM.EVENT_TYPE)data[0];
        eventId = Utility.LoadString(data[1], string.Empty);
        // The login activity data comes from GameAPI's stored DAU reward-list response, not from
        // the params.
        limitLoginData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Dau_Reward_List().dau_activity_data;
    }

    private void SetBanner() {
        MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(limitLoginData.activity_img_url, bannerImage);
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString("041000009");

        hintText.text = Localization.GetString("041000010");
        // These labels are written into the template object's children, not into the spawned
        // slots.
        eventTimeLimitLoginOneSlotObj.transform.Find("VIP/Text").GetComponent<Text>().text = Localization.GetString("041000008");
        eventTimeLimitLoginOneSlotObj.transform.Find("PatchButton/Text").GetComponent<Text>().text = Localization.GetString("041000005");


    }
    #endregion
    // =============== LifeCycle ==============

    void Update()
    {
        CheckTimeLeft();
    }

    public void RefreshOneSlotPatchButtonQuartzCost() {
        // Only slots currently in the list are refreshed; despawned ones are not touched.
        foreach (GameObject _oneSlotObj in m_eventTimeLimitLoginObjList) {
            _oneSlotObj.GetComponent<Event_TimeLimitLogin_OneSlot>().RefreshPatchButtonQuartzCost();
        }
    }

    // =============== Private Function ==============

    void CheckTimeLeft()
    {
        // Update can run before Initial, hence the null check; an end time of 0 disables the
        // countdown.
        if (limitLoginData != null && limitLoginData.activity_end_at != 0)
        {
            CLASS.TimeLeftInfo _timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft(limitLoginData.activity_end_at, true);

            // After expiry, Event_Main rebuilds its tabs and is given this event's id.
            if (_timeLeftInfo.timeOut) // Remove tab
            {
                // reset tabs
                Event_Main _eventMainScript = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Event_Main>(ENUM.GamePanelType.Event, ENUM.PanelType.Main);
                string assign_event_id = eventId;
                _eventMainScript.ResetTabs(false, assign_event_id);
            }
            else
            {
                // While time remains, the localized template is refreshed with the remaining-time
                // string every frame.
                remainingTimeText.text = string.Format(Localization.GetString("041000001"), _timeLeftInfo.displayString);
            }
        }
    }
}
