/*
 * Shows an accumulated-consumption event: a banner downloaded from a URL, the total consumed
 * quantity, a countdown, and one pooled slot for each reward. Initial takes the event type and id,
 * clears earlier state through Reset, and reads the activity data from GameAPI. It then sets the
 * banner and spawns the reward slots, handing each slot this component. Update checks the end time
 * every frame and, once it has passed, asks the Event_Main panel to rebuild its tabs. Buttons
 * registered in Awake open the IAP panel or a help popup.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using ElneRo;
using APIClass;

public class Event_AccumulationConsumption : MonoBehaviour, IReset, IInitial
{
    #region Member
    public GameObject eventAccumulationConsumptionOneSlotObj;

    public GameObject gotoPurchaseBtnObj;
    public GameObject helpBtnObj;


    public Image bannerImage;

    public Text titleText;
    public Text accumulateQuartzCostTitleText;
    public Text accumulateQuartzCostValueText;
    public Text gotoPurchaseText;
    public Text remainingTimeText;

    /// <summary>
    /// Pool tag that groups the slot objects, so Reset can return the ones spawned here.
    /// </summary>
    private readonly string EVENT_ACCUMULATION_CONSUMPTION_ONESLOT_OBJECT_TAG = "EVENT_ACCUMULATION_CONSUMPTION_ONESLOT_OBJECT_TAG";

    /// <summary>
    /// Filled by CalculateData and null until Initial runs, which is why CheckTimeLeft tests it
    /// first.
    /// </summary>
    private APIClass.Event_Get_Grand_Total_Comsume_Reward_List.Grand_Total_Comsume_Activity_Data accumulationConsumptionData;
    /// <summary>
    /// Slots spawned for the current data; after ReSortOneSlot, the list order is also the display
    /// order.
    /// </summary>
    private List<GameObject> m_EventAccumulationConsumptionObjList = new List<GameObject>();

    private ENUM.EVENT_TYPE eventType = default(ENUM.EVENT_TYPE);
    private string eventId;

    #endregion Member

    #region Unity Method
    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get( gotoPurchaseBtnObj ).onClick = OnClickFunction;
        EventListener.Get( helpBtnObj ).onClick = OnClickFunction;
    }

    public void OnClickFunction( GameObject clickedObj )
    {
        if( clickedObj == gotoPurchaseBtnObj )
        {
            AudioManager.Instance.PlayEffect( "sys_ui_con02" );

            PanelManager.Instance.SetPanelInfo( ENUM.GamePanelType.IAP, ENUM.PanelType.Main, new object[] { IAP_Main.Type.IAP } );
            PanelManager.Instance.ShowPanel( ENUM.GamePanelType.IAP );
        }
        else if( clickedObj == helpBtnObj )
        {
            AudioManager.Instance.PlayEffect( "sys_ui_con02" );

            // Help opens only when the activity text has a "help" entry; otherwise the click just
            // plays the sound.
            if( accumulationConsumptionData.activity_text != null && accumulationConsumptionData.activity_text.ContainsKey( "help" ) )
            {
                PanelManager.Instance.SetPopPanelInfo( ENUM.PopPanelType.Information, new object[] { accumulationConsumptionData.activity_text[ "help" ] } );
                PanelManager.Instance.ShowPopPanel( ENUM.PopPanelType.Information );
            }
        }
    }
    #endregion Unity Method

    #region Methods
    public void Reset()
    {
        bannerImage.sprite = null;

        // Returns slots from an earlier Initial to the pool, so re-initialising does not stack a
        // second set.
        PoolManager.Instance.DespawnList( EVENT_ACCUMULATION_CONSUMPTION_ONESLOT_OBJECT_TAG, m_EventAccumulationConsumptionObjList );
    }

    public void Initial( params object[] data )
    {
        // Order matters: Reset clears the old slots, and CalculateData must fill the activity data
        // before SetBanner and slot creation read it.
        Reset();
        CalculateData( data );
        SetBanner();
        CreateOneSlotObjsAndSetInfo();
    }

    private void CreateOneSlotObjsAndSetInfo()
    {
        // One slot per reward key; an empty dictionary leaves the list with no slots.
        foreach( var key in accumulationConsumptionData.activity_reward_list.data_Dict.Keys )
        {
            var tAccumulationConsumptionObj = PoolManager.Instance.SpawnInList( EVENT_ACCUMULATION_CONSUMPTION_ONESLOT_OBJECT_TAG, eventAccumulationConsumptionOneSlotObj, m_EventAccumulationConsumptionObjList );

            // The slot gets the reward key rather than the reward entry, plus a reference to this
            // panel.
            tAccumulationConsumptionObj.GetComponent<Event_AccumulationConsumption_OneSlot>().SetInfo( eventType, eventId, key, gameObject.GetComponent<Event_AccumulationConsumption>() );

            tAccumulationConsumptionObj.SetActive( true );
        }
    }

    private void CalculateData( params object[] data )
    {
        // data[0] must be a boxed ENUM.EVENT_TYPE or the cast throws; data[1] falls back to an
        // empty string.
        eventType = ( ENUM.EVENT_TYPE )data[ 0 ];
        eventId = Utility.LoadString( data[ 1 ], string.Empty );
        // The activity data comes from GameAPI's cached response, not from the parameters.
        accumulationConsumptionData = GameAPI.Instance.GetEvent_Get_Grand_Total_Comsume_Reward_List().grand_total_comsume_activity_data;
    }

    private void SetBanner()
    {
        DownloadManager.Instance.DownloadPictureAsSpriteFromUrl( accumulationConsumptionData.activity_img_url, bannerImage, null );
        accumulateQuartzCostValueText.text = accumulationConsumptionData.sum_comsume_quantity.ToString();
    }

    private void SetUILocalizationLabel()
    {
        titleText.text = Localization.GetString( "041000012" );
        accumulateQuartzCostTitleText.text = Localization.GetString( "041000013" );
        gotoPurchaseText.text = Localization.GetString( "041000014" );
    }

    void Update()
    {
        CheckTimeLeft();
    }

    public void ReSortOneSlot()
    {
        m_EventAccumulationConsumptionObjList.Sort( ( frontObj , secondObj ) => {            
            // The sort key is receiving_status * 10000000 + amount, so status decides first and
            // amount breaks ties while amounts stay below 10,000,000. For example, status 0 with
            // amount 500 gives 500, and status 1 with amount 100 gives 10,000,100, so the status-0
            // slot sorts first.
            return (frontObj.GetComponent<Event_AccumulationConsumption_OneSlot>().accumulationConsumptionRewardData.receiving_status * 10000000 + frontObj.GetComponent<Event_AccumulationConsumption_OneSlot>().accumulationConsumptionRewardData.amount).CompareTo(secondObj.GetComponent<Event_AccumulationConsumption_OneSlot>().accumulationConsumptionRewardData.receiving_status * 10000000 + secondObj.GetComponent<Event_AccumulationConsumption_OneSlot>().accumulationConsumptionRewardData.amount);
        } );

        // Sibling indices are rewritten in list order so the layout shows the sorted order.
        var siblingNum = 0;
        foreach( var oneSlotObj in m_EventAccumulationConsumptionObjList )
        {
            oneSlotObj.transform.SetSiblingIndex( siblingNum );
            siblingNum++;
        }
    }

    void CheckTimeLeft()
    {
        // An end time of 0 means no countdown is shown and no timeout is checked.
        if( accumulationConsumptionData != null && accumulationConsumptionData.activity_end_at != 0 )
        {
            var timeLeft = GameManager.Instance.CheckTimeLeft( accumulationConsumptionData.activity_end_at );

            // Once time is up, Event_Main's tabs are reset with this event's id instead of
            // updating the text.
            if (timeLeft.timeOut) {
                var event_main = PanelManager.Instance.GetPanelScript<Event_Main>( ENUM.GamePanelType.Event , ENUM.PanelType.Main );
                var tEventId = eventId;
                event_main.ResetTabs( false, tEventId );
            } else {
                // The localized format string receives the remaining-time display string.
                remainingTimeText.text = string.Format(Localization.GetString("041000001"), timeLeft.displayString);
            }
        }
    }
    #endregion Methods
}
