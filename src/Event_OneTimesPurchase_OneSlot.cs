/*
 * Shows one reward tier of the single-cost event. SetInfo stores the event id, the tier key and
 * the owning panel, then fills the title, spawns pooled reward items and styles the confirm button
 * from the tier's receiving_status. Tier data is never cached: the property looks it up by key in
 * GameAPI's cost-reward list on every read. Depending on the status, a click either sends a
 * receive request or opens the IAP panel. A successful receive marks the tier received, restyles
 * the button, has the parent resort the slots and shows the obtained items.
 */
using UnityEngine;
using ElneRo;
using UnityEngine.UI;
using UnityEngine.Events;
using APIClass;
using System.Collections.Generic;

/// <summary>
/// Event one times purchase one slot.
/// </summary>
public class Event_OneTimesPurchase_OneSlot : MonoBehaviour, IReset {

    //----- Inspector references ----

    public GameObject confirmBtnObj;
    /// <summary>
    /// These objects are active only while the tier is waiting to be received.
    /// </summary>
    public GameObject[] canReceiveEffectObjArray;
    public Text titleText;
    public GameObject eventOneTimesPurchaseRewardObj;


    //----- enum define -----

    private enum BUTTON_RECEVIE_STATUS
    {
        /// <summary>
        /// The values match the integer receiving_status in the tier data, which is cast to this
        /// enum.
        /// </summary>
        WAIT_FOR_RECEIVE = 1,
        GOTO_PURCHASE = 2,
        RECEIVED = 3
    }
    //----- Member variables -----

    private ENUM.EVENT_TYPE eventType;
    private string eventId;
    private string activityKey;
    /// <summary>
    /// The owning panel, used to resort the sibling slots after a successful claim.
    /// </summary>
    private Event_OneTimesPurchase eventOneTimesPurchaseScript;

    List<GameObject> m_EventOneTimesPurchaseRewardList = new List<GameObject>();
    /// <summary>
    /// Spawn and despawn calls share this pool tag, so both address the same pool of reward items.
    /// </summary>
    private readonly string EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG = "EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG";

    // =============== Properties ================

    public Event_Get_Cost_Reward_List.Single_Cost_Activity_Data.Activity_Reward_List oneTimesPurchaseRewardData
    {
        // The lookup uses activityKey on every read, so the result is only meaningful after
        // SetInfo and reflects whatever GameAPI currently holds.
        get { return MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Cost_Reward_List().single_cost_activity_data.activity_reward_list.GetData(activityKey); }
    }

    // =============== Intial ==============

    void Awake()
    {
        RegisterBtnsEvent();
    }


    // =============== RegisterEvent ==============

    void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }


    // =============== OnClick Function ==============  

    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The same status drives both the button's look and its action; status 3 (received)
            // falls to default, so the click only plays the sound.
            switch ((BUTTON_RECEVIE_STATUS)oneTimesPurchaseRewardData.receiving_status)
            {
                case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    // On success the callback marks the tier
                    // received and shows the obtained items.
                    MonoBehaviourSingleton<GameAPI>.Instance.Event_Single_Cost_Receive(eventId, activityKey, (isSuccess, errorCode, userData) =>
                    {
                        // On failure, the status and UI are left unchanged.
                        if (!isSuccess) return;
                        // The array is sized from the receive response's list and filled with one
                        // ItemInfo per entry below.
                        CLASS.ItemInfo[] _itemInfo = new CLASS.ItemInfo[MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Single_Cost_Receive().receive_list.Length];

                        // The status is written before the refresh and the resort, since both read
                        // it through the property.
                        oneTimesPurchaseRewardData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;
                        RefreshButtonStatusAndEffect();
                        // Received tiers carry the largest sort key (3 × 10000000 plus amount), so
                        // the resort moves this slot toward the end.
                        eventOneTimesPurchaseScript.ReSortOneSlot();
                        for (int _receive_index = 0; _receive_index < MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Single_Cost_Receive().receive_list.Length; _receive_index++) {
                            var _receive_list = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Single_Cost_Receive().receive_list[_receive_index];
                            _itemInfo[_receive_index] = new CLASS.ItemInfo(_receive_list.reward_id, (ENUM.ItemOneSlotType)_receive_list.reward_type, _receive_list.quantity, _receive_list.reward_lv);
                        }
                        MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(_itemInfo);   
                    }, true);
                    
                    break;

                case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                    MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(
                        ENUM.GamePanelType.IAP,
                        ENUM.PanelType.Main,
                        IAP_Main.Type.IAP
                    );
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);
                    break;

                default:
                    break;
            };
        }
    }


    // =============== IReset ==============

    public void Reset()
    {
        // Clearing the button sprite and despawning the reward items readies a pooled slot for
        // reuse.
        Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = null;

        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(
            EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG,
            m_EventOneTimesPurchaseRewardList
        );
    }


    #region Set Info
    public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _activityKey, Event_OneTimesPurchase _eventOneTimesPurchaseScript)
    {
        this.eventType = _eventType;
        this.eventId = _eventId;
        this.activityKey = _activityKey;
        this.eventOneTimesPurchaseScript = _eventOneTimesPurchaseScript;
        // RefreshUI reads tier data through the key just stored, so the fields must be assigned
        // before it runs.
        RefreshUI();
    }

    private void RefreshUI()
    {
        titleText.text = oneTimesPurchaseRewardData.name;
        CreateRewardItemAndSetInfo();
        RefreshButtonStatusAndEffect();
    }

    private void RefreshButtonStatusAndEffect() {
        // The background is yellow for the go-to-purchase state and red for waiting and received;
        // the received state is then tinted gray below.
        string _buttonBGName = (oneTimesPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE) ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
        Color _grayColor = (oneTimesPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED) ? Color.gray : Color.white;
        Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(_buttonBGName);
        // The red-dot child is shown only for status 1 (waiting).
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(oneTimesPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

        Utility.SetColor(confirmBtnObj.transform, _grayColor);
        OpenCanReceiveEffect(oneTimesPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

        // A status outside 1 to 3 leaves the label text unchanged.
        switch ((BUTTON_RECEVIE_STATUS)oneTimesPurchaseRewardData.receiving_status)
        {
            case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000026");
                break;
            case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("003000004");
                break;
            case BUTTON_RECEVIE_STATUS.RECEIVED:
                Utility.GetComponent<Text>(confirmBtnObj, "Text").text = Localization.GetString("005000042");
                break;
        }
    }
    private void CreateRewardItemAndSetInfo()
    {
        // Items from an earlier SetInfo are despawned first, so a reused slot does not accumulate
        // them.
        MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(
            EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG,
            m_EventOneTimesPurchaseRewardList
        );

        // Create reward items
        foreach (Event_Get_Cost_Reward_List.Single_Cost_Activity_Data.Activity_Reward_List.Reward_List _rewardData in oneTimesPurchaseRewardData.reward_list)
        {
            GameObject _eventOneTimesPurchaseRewardItem = MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(
                EVENT_ONE_TIMES_PURCHASE_REWARD_ITEM_OBJECT_TAG,
                eventOneTimesPurchaseRewardObj,
                m_EventOneTimesPurchaseRewardList
            );
            // The item view may sit on an inactive child, so inactive children are included in the
            // search.
            Item_OneSlot2 _itemOneSlot = _eventOneTimesPurchaseRewardItem.GetComponentInChildren<Item_OneSlot2>(true);
            // Type 2 rewards get long-press details, and the level is passed only for attribute
            // device and attribute operate items; type 3 rewards get a plain slot without long
            // press.
            if (_rewardData.reward_type == 2)
            {
                if (MonoBehaviourSingleton<DataManager>.Instance.GetItemType(_rewardData.reward_id).Equals((int)ENUM.ItemType.ATTRIBUTE_DEVICE) || MonoBehaviourSingleton<DataManager>.Instance.GetItemType(_rewardData.reward_id).Equals((int)ENUM.ItemType.ATTRIBUTE_OPERATE))
                {
                    _itemOneSlot.SetInfo(_rewardData.reward_id, _rewardData.quantity, _rewardData.reward_lv, (ENUM.ItemOneSlotType)_rewardData.reward_type).EnableLongPressShowItemDetail();
                }
                else
                {
                    _itemOneSlot.SetInfo(_rewardData.reward_id, _rewardData.quantity, (ENUM.ItemOneSlotType)_rewardData.reward_type).EnableLongPressShowItemDetail();
                }
            }
            else if (_rewardData.reward_type == 3)
            {
                _itemOneSlot.SetInfo(_rewardData.reward_id, _rewardData.quantity, (ENUM.ItemOneSlotType)_rewardData.reward_type);
            }
            _eventOneTimesPurchaseRewardItem.SetActive(true);
        }
    }

    private void OpenCanReceiveEffect(bool open)
    {
        foreach (GameObject _effectObj in canReceiveEffectObjArray)
        {
            _effectObj.SetActive(open);
        }
    }
    #endregion
}
