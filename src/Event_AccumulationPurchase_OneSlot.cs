/*
 * Displays one reward tier of the cost activity that Event_AccumulationPurchase lists, with a
 * button whose look and action follow receiving_status. SetInfo records the event id, activityKey
 * and parent panel, then RefreshUI writes the title, spawns pooled Item_OneSlot2 icons for
 * reward_list and styles the button. A click on a claimable tier calls
 * Event_Grand_Total_Cost_Receive. On success the cached entry is marked received, the button is
 * restyled, the parent re-sorts its slots by status and amount, and the received items go to
 * ShowCommonObtain. The flow matches Event_AccumulationConsumption_OneSlot, except that this class
 * reads the cost data and uses a red button instead of a green one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Event_AccumulationPurchase_OneSlot : MonoBehaviour, ElneRo.IReset {
    /// <summary>
    /// These are the cached receiving_status integers 1 to 3. The parent's sort multiplies them by
    /// 10000000, so their numeric order also decides slot order.
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS {
        WAIT_FOR_RECEIVE = 1,
        GOTO_PURCHASE,
        RECEIVED,
    }

    public GameObject confirmBtnObj;
    public GameObject[] canReceiveEffectObjArray;

    public Text titleText;
    public GameObject eventAccumulationPurchaseRewardObj;

    private ENUM.EVENT_TYPE eventType;
    private string eventId;
    private string activityKey;
    private Event_AccumulationPurchase eventAccumulationPurchaseScript;

    /// <summary>
    /// Holds the reward icons spawned by this slot, which are returned to the pool under the same
    /// tag.
    /// </summary>
    private List<GameObject> m_EventAccumulationPurchaseRewardList = new List<GameObject>();
    private readonly string EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG = "EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG";

    /// <summary>
    /// This reads through the cached cost response on every access. The callback's receiving_status
    /// write therefore lands in the same entry that the parent's sort reads.
    /// </summary>
    public APIClass.Event_Get_Grand_Total_Cost_Reward_List.Grand_Total_Cost_Activity_Data.Activity_Reward_List accumulationPurchaseRewardData {
        get {
            return ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Grand_Total_Cost_Reward_List().grand_total_cost_activity_data.activity_reward_list.GetData(activityKey);
        }
    }

    private void Awake() {
        RegisterBtnsEvent();
    }

    private void RegisterBtnsEvent() {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
    }

    public void OnClickFunction(GameObject clickedObj) {
        if (clickedObj == confirmBtnObj) {
            ElneRo.MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            // A click on status 3 plays the sound and nothing more. Status 2 opens the IAP main
            // panel, the same route as the parent's purchase button.
            switch ((BUTTON_RECEVIE_STATUS)accumulationPurchaseRewardData.receiving_status) {
                case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    // The callback returns on failure, and otherwise reads the latest
                    // cost-receive response from the GameAPI cache.
                    ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Event_Grand_Total_Cost_Receive(eventId, activityKey, (bool isSuccess, int errorCode, object userData) => {
                        if (!isSuccess) {
                            return;
                        }
                        // The length equals receive_list.Length, the bound the loop below also
                        // uses, so every index gets filled.
                        CLASS.ItemInfo[] itemInfos = new CLASS.ItemInfo[ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Cost_Receive().receive_list.Length];

                        // Marking the entry first is required, because
                        // RefreshButtonStatusAndEffect reads it to gray the button and
                        // ReSortOneSlot uses it in the sort key. This moves the slot from the
                        // 10000000 band to the 30000000 band.
                        accumulationPurchaseRewardData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;

                        RefreshButtonStatusAndEffect();

                        eventAccumulationPurchaseScript.ReSortOneSlot();

                        for (int i = 0; i < ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Cost_Receive().receive_list.Length; i++) {
                            var info = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Cost_Receive().receive_list[i];
                            // Each received entry becomes an ItemInfo with id, type, quantity and
                            // level, kept in response order.
                            itemInfos[i] = new CLASS.ItemInfo(info.reward_id, (ENUM.ItemOneSlotType)info.reward_type, info.quantity, info.reward_lv);
                        }
                        ElneRo.MonoBehaviourSingleton<GameManager>.Instance.ShowCommonObtain(itemInfos, true);
                    }, true, null);
                    break;
                case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.IAP);
                    ElneRo.MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP, 0f);
                    break;
            }
        }
    }

    public void Reset() {
        ElneRo.Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = null;
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventAccumulationPurchaseRewardList);
    }

    /// <summary>
    /// Stores the context before RefreshUI. A pooled slot can be given SetInfo again, because
    /// CreateRewardItemAndSetInfo despawns the previous icons first.
    /// </summary>
    public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _activityKey, Event_AccumulationPurchase _eventAccumulationPurchaseScript) {
        eventType = _eventType;
        eventId = _eventId;
        activityKey = _activityKey;
        eventAccumulationPurchaseScript = _eventAccumulationPurchaseScript;

        RefreshUI();
    }

    private void RefreshUI() {
        titleText.text = accumulationPurchaseRewardData.name;

        CreateRewardItemAndSetInfo();

        RefreshButtonStatusAndEffect();
    }

    private void RefreshButtonStatusAndEffect() {
        // Status 2 selects the yellow sprite and any other status the red one. Only status 3 tints
        // the button gray, and only status 1 shows the red point and the effect objects.
        var spriteName = accumulationPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_RED_TYPE_ONE;
        var imageColor = accumulationPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED ? Color.gray : Color.white;

        ElneRo.Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(accumulationPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
        ElneRo.Utility.SetColor(confirmBtnObj.transform, imageColor);

        OpenCanReceiveEffect(accumulationPurchaseRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

        // The label is picked by localization id, and a status outside 1 to 3 leaves it unchanged.
        switch ((BUTTON_RECEVIE_STATUS)accumulationPurchaseRewardData.receiving_status) {
            case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                ElneRo.Utility.GetComponent<Text>(confirmBtnObj, "Text").text = ElneRo.Localization.GetString("005000026");
                break;
            case BUTTON_RECEVIE_STATUS.GOTO_PURCHASE:
                ElneRo.Utility.GetComponent<Text>(confirmBtnObj, "Text").text = ElneRo.Localization.GetString("003000004");
                break;
            case BUTTON_RECEVIE_STATUS.RECEIVED:
                ElneRo.Utility.GetComponent<Text>(confirmBtnObj, "Text").text = ElneRo.Localization.GetString("005000042");
                break;
        }
    }

    private void CreateRewardItemAndSetInfo() {
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG, m_EventAccumulationPurchaseRewardList);

        foreach (var rewardInfo in accumulationPurchaseRewardData.reward_list) {
            var eventAccumulationPurchaseRewardItemObj = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ACCUMULATION_PURCHASE_REWARD_ITEM_OBJECT_TAG, eventAccumulationPurchaseRewardObj, m_EventAccumulationPurchaseRewardList);
            var item_OneSlot2 = eventAccumulationPurchaseRewardItemObj.GetComponentInChildren<Item_OneSlot2>(true);

            if (rewardInfo.reward_type == (int)ENUM.ItemOneSlotType.Equip) {
                // Item types 6 and 4 from DataManager get the overload that carries reward_lv, and
                // other Equip rewards are set without a level. Only Equip rewards enable
                // long-press details.
                if (ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardInfo.reward_id) == 6 || ElneRo.MonoBehaviourSingleton<DataManager>.Instance.GetItemType(rewardInfo.reward_id) == 4) {
                    item_OneSlot2.SetInfo(rewardInfo.reward_id, rewardInfo.quantity, rewardInfo.reward_lv, (ENUM.ItemOneSlotType)rewardInfo.reward_type, null).EnableLongPressShowItemDetail();
                }
                else {
                    item_OneSlot2.SetInfo(rewardInfo.reward_id, rewardInfo.quantity, (ENUM.ItemOneSlotType)rewardInfo.reward_type, null).EnableLongPressShowItemDetail();
                }
            }
            else if (rewardInfo.reward_type == (int)ENUM.ItemOneSlotType.Other) {
                item_OneSlot2.SetInfo(rewardInfo.reward_id, rewardInfo.quantity, (ENUM.ItemOneSlotType)rewardInfo.reward_type, null);
            }

            // This is activated even when reward_type is neither Equip nor Other, in which case
            // SetInfo was not called on it.
            eventAccumulationPurchaseRewardItemObj.SetActive(true);
        }
    }

    private void OpenCanReceiveEffect(bool open) {
        foreach (GameObject item in canReceiveEffectObjArray) {
            item.SetActive(open);
        }
    }
}
