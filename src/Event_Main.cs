/*
 * Runs the event panel. On entry it clears its state, fetches the activity list, builds one tab
 * per event id and selects a first tab, then shows itself once assets are preloaded. Each tab's
 * name encodes its event type and id as type_id, and the type picks a board from eventObjArray by
 * index. Clicking a tab requests that type's data and, only on success, runs a prepared action
 * that resets and hides the old board, then initialises and shows the new one.
 * waitingServerResponse blocks further clicks during a request, and resetVersion lets actions
 * prepared before a Reset detect that they are stale.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using System.Linq;
using System.Collections.Generic;

/// <summary>
/// 活動面板(Event_Main)的類別
/// </summary>
public class Event_Main : GamePanel
{
    public RawImage bg_RawImage;

    public GameObject tabObj;
    public ScrollRect tabsScrollRect;
    public GameObject[] eventObjArray;

    private GameObject nowTabObj;
    private bool waitingServerResponse = false; // 用來等待http連線回來的旗標
    /// <summary>
    /// Incremented by each Reset. A tab-switch action captures it and does nothing if the value has
    /// changed by the time its request returns.
    /// </summary>
    private int resetVersion = 0;
    private GameObject firstTab;
    private const string SELECTED_TAB_SPRITE_NAME = "common_tab_horizontal02";
    private const string UNSELECT_TAB_SPRITE_NAME = "common_tab_horizontal01";
    private const string SELECTED_TAB_TEXT_COLOR = "faf8d9ff";
    private const string UNSELECT_TAB_TEXT_COLOR = "d8ab93ff";

    public bool turntableisPlaying = false; // 記錄轉盤抽籤的狀態
    #region TAB_OBJECT_POOL
    private List<GameObject> m_tabObjList = new List<GameObject>();

    private readonly string TAB_OBJECT_TAG = "TAB_OBJECT_TAG";
    #endregion

    /// <summary>
    /// Maps each event type to its board; it is filled from eventObjArray, so an array index equals
    /// the enum value.
    /// </summary>
    private Dictionary<ENUM.EVENT_TYPE, GameObject> eventTypeMainBoardObjMapDic = new Dictionary<ENUM.EVENT_TYPE, GameObject>();

    /// <summary>
    /// Event id of the tab to open instead of the first one; the next tab build consumes it.
    /// </summary>
    private string forceStartEventId = string.Empty;

    void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
        InitialDictionary();
    }

    /// <summary>
    /// Returns the panel to an empty state: background hidden, no selected tab, no pending request,
    /// all tabs pooled and all boards reset and hidden. Each tab gets the unselected text colour
    /// and sprite before it goes back to the pool, so a tab reused from the pool starts unselected.
    /// </summary>
    private void Reset()
    {
        Utility.SetAlpha(bg_RawImage.transform, 0f);
        bg_RawImage.texture = null;

        firstTab = null;
        nowTabObj = null;
        waitingServerResponse = false;
        // Invalidates any tab-switch action that is still waiting on a request.
        ++resetVersion;

        tabsScrollRect.verticalNormalizedPosition = 0f;

        // clean all
        foreach(GameObject item in m_tabObjList)
        {
            Utility.GetComponent<Text>(item, "Text").color = Utility.HexToColor(UNSELECT_TAB_TEXT_COLOR);
            Utility.GetComponent<Image>(item, "Image").sprite = SpriteManager.Instance.LoadSprite(UNSELECT_TAB_SPRITE_NAME);
        }
        PoolManager.Instance.DespawnList(TAB_OBJECT_TAG, m_tabObjList);

        // Boards implementing IReset are reset before being hidden.
        foreach(ENUM.EVENT_TYPE item in eventTypeMainBoardObjMapDic.Keys)
        {
            if(eventTypeMainBoardObjMapDic[item].GetComponent<ElneRo.IReset>() != null)
            {
                eventTypeMainBoardObjMapDic[item].GetComponent<ElneRo.IReset>().Reset();
            }
            eventTypeMainBoardObjMapDic[item].SetActive(false);
        }
    }

    protected override void OnOut()
    {
        Reset();
    }

    private void RegisterBtnsEvent()
    {

    }

    private void SetUILocalizationLabel()
    {

    }

    /// <summary>
    /// Reset runs first so a re-entered panel starts empty. base.In is called only after the list
    /// request succeeds and the preload finishes; on failure only the error message is shown.
    /// </summary>
    public override void In()
    {
        Reset();
        AssetBundleManager.Instance.LoadBackground("gacha_bg", bg_RawImage);

        GameAPI.Instance.Event_Get_Activity_List((isSuccess, errorCode, userData) => 
        {
            if(isSuccess)
            {
                CreateTabsAndChangeToFirstTab();
                AssetBundleManager.Instance.Preload(() =>
                {
                    Utility.SetAlpha(bg_RawImage.transform, 1f);

                    base.In();
                });
            }
            else 
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
            }
        });
    }

    /// <summary>
    /// Expects at least one argument, read as the event id to open first; it takes effect at the
    /// next tab build.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        forceStartEventId = Utility.LoadString(_data[0]);
    }

    /// <summary>
    /// Ignored when the tab is already selected, a request is pending or the turntable is playing.
    /// Otherwise the switch action is prepared from the current selection and runs only when the
    /// type's data request succeeds. The flag is cleared on success and on failure, so a failed
    /// request leaves the old tab selected and the panel clickable.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        if(nowTabObj == clickedObj || waitingServerResponse || turntableisPlaying) // 避免按到同一個 tab，或是連線尚未回來時讓使用者點了新的tab
        {
            return;
        }

        UnityEngine.Events.UnityAction postCompleteAction = GetPostCompleteAction(clickedObj); // 先準備好post的動作，因為如果http連線回來了還要再設回來就得提早存起來

        this.waitingServerResponse = true;
        string eventId = GetTabEventId(clickedObj);

        // Each listed type requests its own data before switching; types without a case switch at
        // once, with no request.
        switch(GetTabEventType(clickedObj))
        {
            case ENUM.EVENT_TYPE.ItemExchange:
                AudioManager.Instance.PlayEffect("sys_ui_bo");
                GameAPI.Instance.Event_Get_Exchange_List(eventId, (isSuccess, errorCode, userData) =>
                {
                    if(isSuccess)
                    {
                        postCompleteAction.Invoke();
                    }
                    else 
                    {
                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                    }

                    this.waitingServerResponse = false;
                });
                break;
            case ENUM.EVENT_TYPE.TimeLimitLogin:
                AudioManager.Instance.PlayEffect("sys_ui_bo");
                GameAPI.Instance.Event_Get_Dau_Reward_List(eventId, (isSuccess, errorCode, userData) => 
                {
                    if(isSuccess)
                    {
                        postCompleteAction.Invoke();
                    }
                    else 
                    {
                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                    }

                    this.waitingServerResponse = false;
                });
                break;
            case ENUM.EVENT_TYPE.FirstPurchase:
                AudioManager.Instance.PlayEffect("sys_ui_bo");
                GameAPI.Instance.Event_First_Reward_List(eventId, (isSuccess, errorCode, userData) => 
                {
                    if(isSuccess)
                    {
                        postCompleteAction.Invoke();
                    }
                    else 
                    {
                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                    }

                    this.waitingServerResponse = false;
                });
                break;
            case ENUM.EVENT_TYPE.TimeLimitShop:
                AudioManager.Instance.PlayEffect("sys_ui_bo");
                GameAPI.Instance.Event_Get_Shop_Sale_List(eventId, (isSuccess, errorCode, userData) => 
                {
                    if(isSuccess)
                    {
                        postCompleteAction.Invoke();
                    }
                    else 
                    {
                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                    }

                    this.waitingServerResponse = false;
                });
                break;
            case ENUM.EVENT_TYPE.AccumulationConsumption:
                AudioManager.Instance.PlayEffect("sys_ui_bo");
                GameAPI.Instance.Event_Get_Grand_Total_Comsume_Reward_List(eventId, (isSuccess, errorCode, userData) => 
                {
                    if(isSuccess)
                    {
                        postCompleteAction.Invoke();
                    }
                    else 
                    {
                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                    }

                    this.waitingServerResponse = false;
                });
                break;
            case ENUM.EVENT_TYPE.OneTimesPurchase:
                AudioManager.Instance.PlayEffect("sys_ui_bo");
                GameAPI.Instance.Event_Get_Cost_Reward_List(eventId, (isSuccess, errorCode, userData) => 
                {
                    if(isSuccess)
                    {
                        postCompleteAction.Invoke();
                    }
                    else 
                    {
                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                    }

                    this.waitingServerResponse = false;
                });
                break;
            case ENUM.EVENT_TYPE.AccumulationPurchase:
                AudioManager.Instance.PlayEffect("sys_ui_bo");
                GameAPI.Instance.Event_Get_Grand_Total_Cost_Reward_List(eventId, (isSuccess, errorCode, userData) => 
                {
                    if(isSuccess)
                    {
                        postCompleteAction.Invoke();
                    }
                    else 
                    {
                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                    }

                    this.waitingServerResponse = false;
                });
                break;
            case ENUM.EVENT_TYPE.Turntable:
                AudioManager.Instance.PlayEffect("sys_ui_bo");
                GameAPI.Instance.Event_Get_Turntable_Data(eventId, (isSuccess, errorCode, userData) => 
                {
                    if(isSuccess)
                    {
                        postCompleteAction.Invoke();
                    }
                    else 
                    {
                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                    }

                    this.waitingServerResponse = false;
                });
                break;
            default:
                // The flag is cleared before the action because no request is pending.
                this.waitingServerResponse = false;
                postCompleteAction.Invoke();
                break;
        }
    }

    /// <summary>
    /// Captures, at click time, the board for the clicked type, the type and board of the tab
    /// currently selected, and resetVersion. The clicked type must have an entry in the board map,
    /// so its value must be below eventObjArray.Length.
    /// </summary>
    private UnityEngine.Events.UnityAction GetPostCompleteAction(GameObject clickedTabObj)
    {
        GameObject shouldEnableMainBoard = eventTypeMainBoardObjMapDic[GetTabEventType(clickedTabObj)];
        // -1 marks that no tab is selected yet, so the action has nothing to hide.
        int nowTabEventType = -1;
        GameObject shouldDisableMainBoard = null;
        int capturedResetVersion = resetVersion;

        if(nowTabObj != null)
        {
            // The current type is parsed from the tab name's prefix, the same way GetTabEventType
            // does it.
            nowTabEventType = Utility.LoadInt(nowTabObj.name.Split('_')[0]);
            shouldDisableMainBoard = eventTypeMainBoardObjMapDic[(ENUM.EVENT_TYPE)nowTabEventType];
        }

        UnityEngine.Events.UnityAction action = () => 
        {
            // The panel was reset while the request was pending; its tabs and boards are gone.
            if(capturedResetVersion != resetVersion)
            {
                return;
            }

            if(nowTabEventType != -1)
            {
                // The old board is reset and hidden, and its tab gets the unselected look, before
                // the new board is shown.
                if(shouldDisableMainBoard.GetComponent<ElneRo.IReset>() != null)
                {
                    shouldDisableMainBoard.GetComponent<ElneRo.IReset>().Reset();
                }

                Utility.GetComponent<Text>(nowTabObj, "Text").color = Utility.HexToColor(UNSELECT_TAB_TEXT_COLOR);
                Utility.GetComponent<Image>(nowTabObj, "Image").sprite = SpriteManager.Instance.LoadSprite(UNSELECT_TAB_SPRITE_NAME);

                shouldDisableMainBoard.SetActive(false);
            }

            // The new board is activated before Initial, so Initial runs on an active object; it
            // receives the type and id parsed from the tab name.
            shouldEnableMainBoard.SetActive(true);
            if(shouldEnableMainBoard.GetComponent<ElneRo.IInitial>() != null)
            {
                shouldEnableMainBoard.GetComponent<ElneRo.IInitial>().Initial(GetTabEventType(clickedTabObj), GetTabEventId(clickedTabObj));
            }
            Utility.GetComponent<Text>(clickedTabObj, "Text").color = Utility.HexToColor(SELECTED_TAB_TEXT_COLOR);
            Utility.GetComponent<Image>(clickedTabObj, "Image").sprite = SpriteManager.Instance.LoadSprite(SELECTED_TAB_SPRITE_NAME);

            // Recorded last, so a later click on this tab is ignored.
            nowTabObj = clickedTabObj;
        };

        return action;
    }

    private string GetTabEventId(GameObject clickedTabObj)
    {
        // The id is the part after the first underscore of the tab name. Example: a tab named
        // 3_abc gives id abc and type 3. An id containing '_' comes back only up to its own first
        // underscore.
        return Utility.LoadString(clickedTabObj.name.Split('_')[1]);
    }

    private ENUM.EVENT_TYPE GetTabEventType(GameObject clickedTabObj)
    {
        return (ENUM.EVENT_TYPE) Utility.LoadInt(clickedTabObj.name.Split('_')[0]);
    }

    /// <summary>
    /// Fills the map by position: eventObjArray[0] is the board for event type 0, and so on. The
    /// array must therefore follow the enum's numeric order.
    /// </summary>
    private void InitialDictionary()
    {
        eventTypeMainBoardObjMapDic.Clear();

        for(int i = 0 ; i < eventObjArray.Length ; ++i)
        {
            eventTypeMainBoardObjMapDic.Add((ENUM.EVENT_TYPE) i, eventObjArray[i]);
        }
    }

    /// <summary>
    /// Builds one tab for every event id of every activity in the cached list, each labelled with
    /// its activity's name. It selects the first tab created unless forceStartEventId names
    /// another. Selection goes through OnClickFunction, so it also runs that type's data request.
    /// </summary>
    private void CreateTabsAndChangeToFirstTab()
    {
        GameObject titleTabObj = null;
        foreach(string item in GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.data_Dict.Keys)
        {
            APIClass.Event_Get_Activity_List.Activity_Data actData = GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.GetData(item);
            // Sets the sprite and hides the red point on the template tabObj, which the pool is
            // given for each new tab.
            Utility.GetComponent<Image>(tabObj, "Image").sprite = SpriteManager.Instance.LoadSprite(UNSELECT_TAB_SPRITE_NAME);

            tabObj.transform.Find("RedPoint_Image").gameObject.SetActive(false);
            foreach(string eventId in actData.activity_id)
            {
                GameObject newTab = PoolManager.Instance.SpawnInList(TAB_OBJECT_TAG, tabObj, m_tabObjList);
                EventListenerScroll.Get(newTab).onClick = OnClickFunction; // 這裡為了避免誤觸而使用定制型EventListener

                newTab.name = actData.activity_type + "_" + eventId; // 為了辨別當前tab是什麼類型和id
                Utility.GetComponent<Text>(newTab, "Text").text = actData.activity_name;

                newTab.SetActive(true);

                if(titleTabObj == null)
                {
                    titleTabObj = newTab;
                }
            }
        }

        // If no tab has that id, no tab is selected. The id is cleared afterwards so it applies to
        // one build only.
        if(forceStartEventId != string.Empty)
        {
            titleTabObj = GetTargetTabByEventId(forceStartEventId);
        }
        forceStartEventId = string.Empty;

        // With no activities there is no tab, so nothing is selected.
        if(titleTabObj != null)
        {
            OnClickFunction(titleTabObj);
        }
    }

    private GameObject GetTargetTabByEventId(string eventId)
    {
        // Returns the first tab whose id matches, or null.
        foreach(GameObject obj in m_tabObjList)
        {
            if(GetTabEventId(obj) == eventId)
            {
                return obj;
            }
        }

        return null;
    }

    /// <summary>
    /// Rebuilds the tabs after Reset. With reGetData the list is fetched again and the tabs are
    /// built in the callback. Otherwise eventIdRemoved, if given, is dropped from the cached list
    /// and the tabs are built at once from the cache. The background load and preload start right
    /// away in both cases, not after the fetch.
    /// </summary>
    public void ResetTabs(bool reGetData = false, string eventIdRemoved = "")
    {
        Reset();

        if(reGetData)
        {
            GameAPI.Instance.Event_Get_Activity_List((isSuccess, errorCode, userData) => 
            {
                if(isSuccess)
                {
                    CreateTabsAndChangeToFirstTab();
                }
                else 
                {
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                }
            });
        }
        else 
        {
            if(Utility.StringCheck(eventIdRemoved))
            {
                RemoveTargetEventIdOfActivityList(eventIdRemoved);
            }
            CreateTabsAndChangeToFirstTab();
        }

        AssetBundleManager.Instance.LoadBackground("gacha_bg", bg_RawImage);
        AssetBundleManager.Instance.Preload(() =>
        {
            Utility.SetAlpha(bg_RawImage.transform, 1f);

            base.In();
        });
    }

    /// <summary>
    /// Edits the cached activity list in place. For each activity that contains the id, its id
    /// array is replaced by a copy without the first occurrence. An activity left with no ids
    /// produces no tabs on the next build.
    /// </summary>
    private void RemoveTargetEventIdOfActivityList(string eventIdRemoved)
    {
        foreach(string key in GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.data_Dict.Keys)
        {
            APIClass.Event_Get_Activity_List.Activity_Data actData = GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.GetData(key);
            if(actData.activity_id.Contains(eventIdRemoved))
            {
                List<string> actidList = GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.GetData(key).activity_id.ToList();
                actidList.Remove(eventIdRemoved);
                GameAPI.Instance.GetEvent_Get_Activity_List().activity_data.GetData(key).activity_id = actidList.ToArray();
            }
        }
    }
}
