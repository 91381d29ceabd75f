/*
 * Shows one reward tier of an event and a single button whose look and action follow the tier's
 * receiving_status. SetInfo stores the event id, activityKey and parent script, then RefreshUI
 * fills the title, spawns pooled Item_OneSlot2 icons for reward_list and styles the button. Every
 * read of tier data goes through accumulationConsumptionRewardData, which looks the key up in the
 * GameAPI cache again. After a successful claim the cached entry is marked received, the button is
 * restyled, the parent's ReSortOneSlot runs, and the received items go to ShowCommonObtain.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Event_AccumulationConsumption_OneSlot : MonoBehaviour, ElneRo.IReset {
    /// <summary>
    /// Mirrors the integer receiving_status of the cached entry: 1 is claimable, 2 leads to
    /// purchase, 3 is already claimed. Casting any other int gives a value that no switch here
    /// handles.
    /// </summary>
    private enum BUTTON_RECEVIE_STATUS {
        WAIT_FOR_RECEIVE = 1,
        GOTO_PURCHASE,
        RECEIVED,
    }

    public GameObject confirmBtnObj;
    public GameObject[] canReceiveEffectObjArray;

    public Text titleText;
    public GameObject eventAccumulationConsumptionRewardObj;

    private ENUM.EVENT_TYPE eventType;
    private string eventId;
    private string activityKey;
    private Event_AccumulationConsumption eventAccumulationConsumptionScript;

    private List<GameObject> m_EventAccumulationConsumptionRewardList = new List<GameObject>();
    private readonly string EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG = "EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG";

    /// <summary>
    /// No copy is kept, so SetInfo must run before any read. The claim callback assigns a field on
    /// this result, which compiles only for a class, so that write lands in the cached entry
    /// itself.
    /// </summary>
    public APIClass.Event_Get_Grand_Total_Comsume_Reward_List.Grand_Total_Comsume_Activity_Data.Activity_Reward_List accumulationConsumptionRewardData {
        get {
            return ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Grand_Total_Comsume_Reward_List().grand_total_comsume_activity_data.activity_reward_list.GetData(activityKey);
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

            // Status 1 starts a server claim and status 2 opens the IAP main panel. For status 3
            // the click only plays the sound.
            switch ((BUTTON_RECEVIE_STATUS)accumulationConsumptionRewardData.receiving_status) {
                case BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE:
                    // The callback does nothing when isSuccess is false. Otherwise its body assumes
                    // the receive response in the GameAPI cache belongs to this claim.
                    ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.Event_Grand_Total_Comsume_Receive(eventId, activityKey, (bool isSuccess, int errorCode, object userData) => {
                        if (!isSuccess) {
                            return;
                        }
                        // The array is sized from the receive response, the same bound the loop
                        // below uses, so each received reward fills one slot. An empty
                        // receive_list passes an empty array to ShowCommonObtain.
                        CLASS.ItemInfo[] itemInfos = new CLASS.ItemInfo[ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Comsume_Receive().receive_list.Length];

                        // The status is set locally rather than refetched, and it must change
                        // before the refresh and re-sort below, because both read it. For example,
                        // 1 becomes 3, so the button turns gray and the red point and effects
                        // switch off.
                        accumulationConsumptionRewardData.receiving_status = (int)BUTTON_RECEVIE_STATUS.RECEIVED;

                        RefreshButtonStatusAndEffect();

                        eventAccumulationConsumptionScript.ReSortOneSlot();

                        for (int i = 0; i < ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Comsume_Receive().receive_list.Length; i++) {
                            var info = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Grand_Total_Comsume_Receive().receive_list[i];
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
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG, m_EventAccumulationConsumptionRewardList);
    }

    /// <summary>
    /// The arguments must be stored before RefreshUI, because the data property needs activityKey
    /// and the claim path needs eventId and the parent.
    /// </summary>
    public void SetInfo(ENUM.EVENT_TYPE _eventType, string _eventId, string _activityKey, Event_AccumulationConsumption _eventAccumulationConsumptionScript) {
        eventType = _eventType;
        eventId = _eventId;
        activityKey = _activityKey;
        eventAccumulationConsumptionScript = _eventAccumulationConsumptionScript;

        RefreshUI();
    }

    private void RefreshUI() {
        titleText.text = accumulationConsumptionRewardData.name;

        CreateRewardItemAndSetInfo();

        RefreshButtonStatusAndEffect();
    }

    private void RefreshButtonStatusAndEffect() {
        // Status 2 gives the yellow sprite with a white tint. Status 1 gives green, white, and the
        // red point and effects on. Status 3 gives green with a gray tint and nothing highlighted.
        var spriteName = accumulationConsumptionRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.GOTO_PURCHASE ? CONST.COMMON_BUTTON_YELLOW_TYPE_ONE : CONST.COMMON_BUTTON_GREEN_TYPE_ONE;
        var imageColor = accumulationConsumptionRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.RECEIVED ? Color.gray : Color.white;

        ElneRo.Utility.GetComponent<Image>(confirmBtnObj, "Image").sprite = ElneRo.MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite(spriteName);
        confirmBtnObj.transform.Find("RedPoint_Image").gameObject.SetActive(accumulationConsumptionRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);
        ElneRo.Utility.SetColor(confirmBtnObj.transform, imageColor);

        OpenCanReceiveEffect(accumulationConsumptionRewardData.receiving_status == (int)BUTTON_RECEVIE_STATUS.WAIT_FOR_RECEIVE);

        switch ((BUTTON_RECEVIE_STATUS)accumulationConsumptionRewardData.receiving_status) {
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
        // Despawning the old icons first keeps a reused pooled slot from stacking icons when
        // SetInfo is called again.
        ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.DespawnList(EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG, m_EventAccumulationConsumptionRewardList);

        foreach (var rewardInfo in accumulationConsumptionRewardData.reward_list) {
            var eventAccumulationConsumptionRewardItemObj = ElneRo.MonoBehaviourSingleton<PoolManager>.Instance.SpawnInList(EVENT_ACCUMULATION_CONSUMPTION_REWARD_ITEM_OBJECT_TAG, eventAccumulationConsumptionRewardObj, m_EventAccumulationConsumptionRewardList);
            var item_OneSlot2 = eventAccumulationConsumptionRewardItemObj.GetComponentInChildren<Item_OneSlot2>(true);

            // Equip rewards whose DataManager item type is 6 or 4 use the SetInfo overload that
            // carries reward_lv, and other Equip rewards omit the level. Both Equip branches
            // enable long-press details, while Other rewards do not.
            if (rewardInfo.reward_type == (int)ENUM.ItemOneSlotType.Equip) {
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

            // This runs for every reward, including a reward_type that matched neither branch and
            // so got no SetInfo call.
            eventAccumulationConsumptionRewardItemObj.SetActive(true);
        }
    }

    private void OpenCanReceiveEffect(bool open) {
        foreach (GameObject item in canReceiveEffectObjArray) {
            item.SetActive(open);
        }
    }
}
