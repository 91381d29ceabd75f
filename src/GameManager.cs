/*
 * Acts as the game client's long-lived hub. It survives scene loads, runs click, back-key and
 * stamina work every frame, and wraps GameAPI requests so their success callbacks update cached
 * data, DataManager and the top-bar panels before running the caller's action. Server pushes enter
 * through CheckRefreshNotification, which writes changed currency, stamina, level, experience and
 * quartz values into the cached GameAPI responses, then has CheckRefreshTopText redraw the
 * affected labels. Button input is gated by IsButtonLocked, which combines API traffic, panel
 * transitions, a half-second back-key cooldown and a manual lock. Scene loads run through
 * LoadScene and OnSceneChanged, and SetSceneAction with ExecuteSceneAction carries one pending
 * action across a load.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;

using DG.Tweening;

using CodeStage.AntiCheat.ObscuredTypes;

using ElneRo;

/// <summary>
/// Reached by other code through MonoBehaviourSingleton&lt;GameManager&gt;.Instance, as LoadScene
/// itself does, so there is one shared instance whose fields act as global client state.
/// </summary>
public class GameManager : MonoBehaviourSingleton<GameManager>
{
    /// <summary>
    /// StaminaTimer calls this every frame with the "mm:ss" countdown to the next stamina point
    /// while one is pending. When it is null the countdown is computed but not shown.
    /// </summary>
    public StaminaDelegate onStamina;
    /// <summary>
    /// When set, an accepted Escape press calls this instead of the default Menu handling.
    /// LoadScene clears it so a handler from the scene being left cannot fire in the next one.
    /// </summary>
    public BackDelegate onBack;

    /// <summary>
    /// Manual lock toggled by SetButtonLock. It stays on until the same method clears it.
    /// </summary>
    private bool m_ButtonLocked = false;
    /// <summary>
    /// Set by BackReset on every accepted Escape press. The DOTween callback clears it 0.5 s later,
    /// and while it is true IsButtonLocked reports true.
    /// </summary>
    private bool m_BackButtonLocked = false;       

    /// <summary>
    /// Holds the scene that was active when LoadScene last started, read through FromSceneName
    /// after the new scene is up.
    /// </summary>
    private string m_FromSceneName;
    /// <summary>
    /// Recorded with the action by SetSceneAction. Unlike the action, it is not cleared by
    /// ExecuteSceneAction, so it keeps its last value until set again.
    /// </summary>
    private ENUM.GamePanelType m_TargetPanelType;
    private UnityAction m_SceneAction;
    /// <summary>
    /// Kept so BackReset can kill a still-running cooldown timer before starting a new one.
    /// </summary>
    private Sequence m_BackSequence;
    /// <summary>
    /// Stays empty until Firebase hands a token to onTokenRecive.
    /// </summary>
    private string m_FirebaseToken = string.Empty;
    /// <summary>
    /// Single click-effect instance created in OnAwake and moved on each click rather than
    /// re-instantiated.
    /// </summary>
    private GameObject clickEffectObj;
    /// <summary>
    /// Every call to CheckTimeLeft overwrites and returns this same object.
    /// </summary>
    private CLASS.TimeLeftInfo timeLeftInfo = new CLASS.TimeLeftInfo();

    #region Property
    public bool IsButtonLocked
    {
        // True while a request is in flight, during the back cooldown, when locked manually, or
        // while a panel transition runs. The transition condition is dropped when an event is
        // playing, so event panels can still take input mid-transition.
        get { return MonoBehaviourSingleton<GameAPI>.Instance.IsQuerying || (MonoBehaviourSingleton<GamePanelManager>.Instance.InTransition && !MonoBehaviourSingleton<EventManager>.Instance.IsPlaying) || m_BackButtonLocked || m_ButtonLocked; }
    }
    public string FromSceneName
    {
        get { return m_FromSceneName; }
    }
    public ENUM.GamePanelType TargetPanelType
    {
        get { return m_TargetPanelType; }
    }
    public UnityAction SceneAction
    {
        get { return m_SceneAction; }
    }
    public bool IsBatterySaving
    {
        // Falls back to true when never saved, so SetFPS picks 30 fps on a first run.
        get { return ObscuredPrefs.GetBool("BatterySaving", true); }
    }
    public bool IsNotificationOn
    {
        // Falls back to true when the preference has never been written.
        get { return ObscuredPrefs.GetBool("Notification", true); }
    }
    public string Language
    {
        // Falls back to "zh-TW" when no language has been stored.
        get { return ObscuredPrefs.GetString("Language", "zh-TW"); }
    }

    public int Device
    {
        // Gives 0 for the iOS player and 1 for every other platform, the editor included.
        get { return Application.platform == RuntimePlatform.IPhonePlayer ? 0 : 1; }
    }

    public string FirebaseToken
    {
        get { return m_FirebaseToken; }
        set { m_FirebaseToken = value; }
    }
    #endregion

    protected override void OnAwake()
    {
        // The frame rate is set first, from the stored battery-saving preference.
        SetFPS();
        // Keeping this object across scenes also keeps the click effect parented under it, as well
        // as its API callbacks.
        DontDestroyOnLoad(this.gameObject);
        // GameAPI hands every raw JSON response string to CheckRefreshNotification, which ignores
        // strings without the push key.
        MonoBehaviourSingleton<GameAPI>.Instance.onNotification = CheckRefreshNotification;
        // Register server error call back
        MonoBehaviourSingleton<GameAPI>.Instance.onError = RegisterServerErrorCallBack;
        // Loaded from Resources and parented under this object so it survives scene changes with
        // it.
        clickEffectObj = Instantiate(Resources.Load("Effect/Light/Click")) as GameObject;
        clickEffectObj.transform.SetParent(this.gameObject.transform);
        MonoBehaviourSingleton<LogRouterManager>.Instance.Init();
		MonoBehaviourSingleton<FBAPI>.Instance.Init();
    }

    // -------------------------------
    // Initial
    // -------------------------------

    public void Initial()
    {
    }

    // -------------------------------
    // Server error call back
    // -------------------------------        

    private void RegisterServerErrorCallBack(int error_code, UnityAction action)
    {
        // For code 1011 with master version data already loaded, an Update-type message is shown
        // and the action is not invoked. Without that data the action runs as it would for any
        // other code.
        if (error_code == 1011)        // Force user to update game
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version() != null)
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage("系統訊息", "請至商店更新應用程式", ElneRo.MessageType.Update);
            }
            else
            {
                if (action != null)
                {
                    action.Invoke();
                }
            }
        }
        else
        {
            if (action != null)
            {
                action.Invoke();
            }
        }
        

    }

    // -------------------------------
    // VIP binding callback
    // -------------------------------
    public void OnVipBindBack(bool isSuccess, object mobj)
    {
        // A successful bind requests the system reward with the id shown. A failed bind does
        // nothing here.
        if (isSuccess)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.System_Receive_Systemreward("vip_phone_test", null, true, null);
        }
    }

    /// <summary>
    /// Shows a confirm message built from two localized keys on success, and a toast with a fixed
    /// English text on failure.
    /// </summary>
    private void OnSystem_Receive_Systemreward(bool isSuccess, int errorCode, object mobj)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("015000058"), ElneRo.MessageType.Confirm);
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage("System_Receive_Systemreward Error", 1);
        }
    }
     

    #region BackButton

    /// <summary>
    /// Each frame runs, in order, the click effect, the Escape check and the stamina countdown.
    /// </summary>
    private void Update()
    {
        //檢查點按滑鼠時做一光效特效
        CheckMouseClickEffect();
        BackButton();
        StaminaTimer();
    }

    private void CheckMouseClickEffect()
    {
        if (Input.GetMouseButtonDown(0))
        {
            // Disabling before moving and enabling again means the effect is re-enabled at the new
            // point on every click, even if it was still active from the last one.
            clickEffectObj.SetActive(false);
            Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // The depth is fixed at 60 whatever z the camera conversion produced.
            pos.z = 60f;
            clickEffectObj.transform.localPosition = pos;
            clickEffectObj.SetActive(true);
        }
    }

    #endregion

    #region Firebase

    public void FirebaseInit()
    {
        // Registers onTokenRecive and OnMessage as handlers. The received token ends up in
        // FirebaseToken.
        MonoBehaviourSingleton<FirebaseAPI>.Instance.Init(onTokenRecive, OnMessage);
    }        

    public void onTokenRecive(string token)
    {
        FirebaseToken = token;
        Debug.Log("Firebase Message Token => " + token);
    }

    public void OnMessage(string from, IDictionary<string, string> message)
    {
        Debug.Log("Firebase Message From => " + from + "message => " + message);
    }
    #endregion

    #region BackButton

    private void BackButton()
    {
        // Presses are ignored while IsButtonLocked is true or an event is playing. The explicit
        // IsPlaying test is what blocks Escape during events, since IsButtonLocked relaxes its
        // transition condition then.
        if (Input.GetKeyDown(KeyCode.Escape) && !IsButtonLocked && !MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
        {
            if (onBack != null)
            {
                onBack();
            }
            else
            {
                // Without a handler, only the Menu scene has a default. It closes the open pop
                // panel if there is one, otherwise it steps back a panel, and other scenes do
                // nothing.
                switch (SceneManager.GetActiveScene().name)
                {
                    case "Menu":
                        if (MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPopPanelType == ENUM.PopPanelType.None)
                        {
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowPreviousPanel();
                        }
                        else
                        {
							MonoBehaviourSingleton<PanelManager>.Instance.ClosePopPanel(MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPopPanelType);
                        }
                        break;
                }
            }
            // The cooldown starts after every accepted press, whether a handler, the Menu default
            // or nothing ran.
            BackReset();
        }
    }

    private void BackReset()
    {
        m_BackButtonLocked = true;
        // Killing the old sequence leaves at most one pending unlock callback.
        if (m_BackSequence != null)
        {
            m_BackSequence.Kill();
        }
        m_BackSequence = DOTween.Sequence();
        m_BackSequence.AppendInterval(0.5f).AppendCallback(() => { m_BackButtonLocked = false; });
    }
    #endregion

    #region FPS
    public void SetFPS()
    {
        // 30 fps when battery saving is on, 60 otherwise. The preference is read only when this
        // runs, so it must be called again after the preference changes.
        Application.targetFrameRate = IsBatterySaving ? 30 : 60;
    }
    #endregion

    #region Scenes

    public void RegisterSceneListener()
    {
        // Once only: the editor test popup registers again each time it is made (after every battle).
        SceneManager.activeSceneChanged -= OnSceneChanged;
        SceneManager.activeSceneChanged += OnSceneChanged;
    }


    public void LoadScenes(string target)
    {
		// Lets callers start the load without holding a MonoBehaviour of their own to run the
		// coroutine.
		StartCoroutine(LoadScene(target));
    }

    public IEnumerator LoadScene(string target)
    {
		// The back handler is cleared before the load starts, so the old scene's handler is never
		// called once the scene switches.
		MonoBehaviourSingleton<GameManager>.Instance.onBack = null;
		// Must be captured before LoadSceneAsync, because after the load the active scene is
		// already the target.
		m_FromSceneName = SceneManager.GetActiveScene().name;

		AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(target);
		// Yields one frame at a time until Unity reports the load complete, so code after a yield
		// on this coroutine runs with the new scene loaded.
		while (!asyncLoad.isDone)
		{
			yield return null;
		}
    }

    public void SetSceneAction(UnityAction action, ENUM.GamePanelType type)
    {
        // Only one action is held, so a second call before ExecuteSceneAction replaces the first.
        m_SceneAction = action;
        m_TargetPanelType = type;
    }

    public void ExecuteSceneAction()
    {
        // One-shot: the action is cleared after running, so a second call does nothing until
        // SetSceneAction is called again.
        if (m_SceneAction != null)
        {
            m_SceneAction();
            m_SceneAction = null;
        }
    }

    private void OnSceneChanged(Scene from, Scene to)
    {
        // Runs on every active-scene change once RegisterSceneListener has been called. It drops
        // panels and pooled objects from the old scene, frees assets nothing references any more,
        // and then shows the Loading panel.
        MonoBehaviourSingleton<PanelManager>.Instance.Clear();
        MonoBehaviourSingleton<PoolManager>.Instance.ClearAll();
        Resources.UnloadUnusedAssets();
        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Loading, 0);
    }
    #endregion

    #region Button
    public void SetButtonLock(bool isLocked)
    {
        m_ButtonLocked = isLocked;
    }
    #endregion

    // -------------------------------
    // API Actionss
    // -------------------------------

    #region StaminaTimer

    public void StaminaTimer()
    {
        // Runs every frame from Update. It does nothing until a Player_Me response with user_data
        // is cached.
        APIClass.Player_Me player_Me = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
        if (player_Me != null && player_Me.user_data != null)
        {
            // Seconds until the next stamina point. For example, a stamp of 1000 at time 875
            // leaves 125, which later prints as "02:05".
            int timeLeft = player_Me.user_data.ap_surplus_timestamp - (int)Utility.GetUtcTimestamp();
            float timeLeftInSec = 0f;
            if (timeLeft > 0)
            {
                timeLeftInSec = timeLeft;
            }
            else
            {
                //這裡若是超過回復時間在做更新(體力上限的加減交由Server處理)
                DateTime apTimer = DateTime.Now.AddSeconds(player_Me.user_data.ap_restore_sec);
                // When the countdown reaches zero, the client assumes one point came back. It sets
                // the next deadline ap_restore_sec from now and raises ap by one, capped at
                // ap_max: ap 4 with max 5 becomes 5, and ap 5 stays 5.
                player_Me.user_data.ap_surplus_timestamp = (int)Utility.GetTimestamp(apTimer);
                player_Me.user_data.ap = player_Me.user_data.ap + 1 >= player_Me.user_data.ap_max ? player_Me.user_data.ap_max : player_Me.user_data.ap + 1;
                //需要更新頂部條時更新下一個精力自動恢復剩餘時間和體力數值
                CheckRefreshTopText(needRefreshApText: true);
            }
            
            // In the recovery branch timeLeftInSec stays 0, so no countdown text is sent on that
            // frame.
            if (timeLeftInSec > 0)
            {
                // Minutes are not wrapped into hours, so 3725 seconds prints as "62:05".
                int minute = (int)(timeLeftInSec / 60);
                int second = (int)(timeLeftInSec % 60);

                if (onStamina != null)                    
                    onStamina(string.Format("{0:00}", minute) + ":" + string.Format("{0:00}", second));                   
            }
        }
    }
    #endregion

    public void Player_Query_Quartz(UnityAction action = null)
    {
        // On success the quartz label of the lobby top bar is refreshed, or the Equip member top
        // bar's on any panel other than Loading, and then the caller's action runs. On failure a
        // RestartGame message appears and the action is skipped.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Query_Quartz(delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                if (MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel != null)
                {
                    if (MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel.type == ENUM.GamePanelType.GameLobby)
                    {                            
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).RefreshQuartzLabel();
                    }
                    else if (MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel.type != ENUM.GamePanelType.Loading)
                    {                            
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Equip, ENUM.PanelType.Top).RefreshQuartzLabel();
                    }
                }                    
                if (action != null)
                {
                    action();
                }
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.RestartGame);
            }
        }, true);
    }

    public void Player_Me(UnityAction action = null)
    {
        // On success the lobby top bar refreshes gold, stamina, nickname and level, and other
        // panels except Gameplay and Loading refresh gold and stamina on the Equip member top bar.
        // The caller's action runs only after a successful response.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Me(delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                if (MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel != null)
                {
                    if (MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel.type == ENUM.GamePanelType.GameLobby)
                    {
                        //貨幣改變
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).RefreshGoldLabel();
                        //精力改變
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).RefreshStaminaLabel();
                        //暱稱改變
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).RefreshNickNameLabel();
                        //等級改變
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).RefreshLevelLabel();
                    }
                    else if (MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel.type != ENUM.GamePanelType.Gameplay && MonoBehaviourSingleton<GamePanelManager>.Instance.CurrentPanel.type != ENUM.GamePanelType.Loading)
                    {
                        //貨幣改變
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Equip, ENUM.PanelType.Top).RefreshGoldLabel();
                        //精力改變
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Equip, ENUM.PanelType.Top).RefreshStaminaLabel();
                    }
                }
                if (action != null)
                {
                    action();
                }
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.RestartGame);
            }
        }, true);
    }

    #region check refresh notification
    /*
    refresh_notification
    Key: currency
    [貨幣] 
    refresh_notification [Hashtable] =
    {
      currency [Hashtable] =
      {
        "貨幣id" [int] = 更新後的值 (整數),
      }
    }

    Key : ap_info
    [精力] 
    refresh_notification [Hashtable] =
    {
      ap_info [Hashtable] =
      {
        ap [int] = 目前AP 量 (整數),
        ap_full_remain [int] = 剩幾秒 AP滿 (整數),
        ap_full_timestamp [int] = AP 滿 timestampt (整數),
        ap_max [int] = AP 量 最大值 (整數),
      }
    }

    Key : quartz
    [鑽石] 
    refresh_notification [Hashtable] =
    {
      quartz [Hashtable] =  改變 {n= o, m= p}
      {
        n [int] = 使用者 庫存量 int
        o [int] = 使用者 免費 庫存量 int,
      }
    }
    */
    #endregion

    private void CheckRefreshNotification(string jsonStr)
    {
        // These flags collect what changed while the payload is read, so the labels are redrawn
        // once at the end rather than per key.
        bool needRefreshTopText      = false;
        bool needQueryPlayerMe       = false;
        bool needRefreshApText       = false;
        bool needRefreshGoldText     = false;
        bool needRefreshQuartzText   = false;
        bool needRefreshPlayerLvText = false;            
        bool needRefreshPlayerExpText= false;

        Dictionary<string, object> jsonHT = new Dictionary<string, object>();
        // The push key is looked up on the parsed dictionary. Responses that lack it return here
        // with nothing changed.
        jsonHT = (Dictionary<string, object>)Json.Deserialize(jsonStr);
        if (!jsonHT.ContainsKey(CONST.Refresh_Notification_Key))
        {
            return;
        }            

        #region 20160715 通知新的API

        Dictionary<string, object> jsonRefreshNotificationHT = (Dictionary<string, object>)jsonHT[CONST.Refresh_Notification_Key];
        // The same string is parsed twice: the dictionary is used to test which keys exist, and
        // the typed Refresh_Notification supplies the values.
        Refresh_Notification refreshNotification = (Refresh_Notification)MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate(jsonStr, typeof(Refresh_Notification));

        //是否須作Player_Me 更新
        if (jsonRefreshNotificationHT.ContainsKey(CONST.Refresh_Notification_Key_Currency) || jsonRefreshNotificationHT.ContainsKey(CONST.Refresh_Notification_Key_Ap)
            || jsonRefreshNotificationHT.ContainsKey(CONST.Refresh_Notification_Key_Player_Level) || jsonRefreshNotificationHT.ContainsKey(CONST.Refresh_Notification_Key_Player_Exp))
        {
            // A re-query is started only when no Player_Me is cached. needQueryPlayerMe then skips
            // the local patching below, because that callback redraws the labels itself.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me() == null)
            {
                needQueryPlayerMe = true;
                Player_Me();
            }
        }

        //貨幣改變 20160715(貨幣改變時要作Player_Me 更新)
        if (jsonRefreshNotificationHT.ContainsKey(CONST.Refresh_Notification_Key_Currency))
        {
            Dictionary<string, object> currencyHT = new Dictionary<string, object>();
            currencyHT = (Dictionary<string, object>)jsonRefreshNotificationHT[CONST.Refresh_Notification_Key_Currency];
            //需要更新頂部條
            needRefreshTopText = true;
            //有收到貨幣變動時頂部條金額處理
            if (!needQueryPlayerMe)
            {
                //了解目前伺服器對於貨幣的定義
                foreach (ENUM.Currency mType in Enum.GetValues(typeof(ENUM.Currency)))
                {
                    // The quartz and exp_point currency members are never written from the
                    // currency map.
                    if (mType != ENUM.Currency.quartz && mType != ENUM.Currency.exp_point)
                    {
                        //取得玩家目前的資料
                        APIClass.Player_Me.User_Data localUser = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data;
                        // The key looked up is the enum member's integer value as text, while the
                        // field written is named after the member, so member names must match
                        // User_Data field names.
                        if (currencyHT.ContainsKey(((int)mType).ToString()))
                        {
                            if (CONST.Enable_Debug_Refresh_Notification)
                            {
                                Debug.Log("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Currency + ") before " + mType + " : " + Utility.GetValue<int>(localUser, mType.ToString()));
                            }
                            //指定新的數值是多少給現有的使用者資料
                            Utility.SetValue(localUser, mType.ToString(), refreshNotification.refresh_notification.currency[((int)mType).ToString()]);
                            if (CONST.Enable_Debug_Refresh_Notification)
                            {
                                Debug.Log("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Currency + ") after " + mType + " : " + Utility.GetValue<int>(localUser, mType.ToString()));
                            }
                            //需要更新頂部條金幣數值
                            if (mType == ENUM.Currency.gold)
                                needRefreshGoldText = true;                                
                        }
                    }
                }
            }
        }

        //精力改變 20160715
        if (jsonRefreshNotificationHT.ContainsKey(CONST.Refresh_Notification_Key_Ap))
        {
            //需要更新頂部條
            needRefreshTopText = true;
            //有收到精力變動時精力金額處理
            if (!needQueryPlayerMe)
            {
                // 可使用的只有ap，但如之後精力系統改變，這裡的參數也可為多個
                APIClass.Player_Me.User_Data localUser = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data;
                // Every ap_info key is used directly as a User_Data field name, so each key the
                // server sends writes the field of that name.
                foreach (string mType in refreshNotification.refresh_notification.ap_info.Keys)
                {
                    if (CONST.Enable_Debug_Refresh_Notification)
                    {
                        Debug.Log("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Ap + ") before " + mType + " : " + Utility.GetValue<int>(localUser, mType));
                    }
                    //指定新的數值給現有的使用者資料
                    Utility.SetValue(localUser, mType, refreshNotification.refresh_notification.ap_info[mType]);
                    if (CONST.Enable_Debug_Refresh_Notification)
                    {
                        Debug.Log("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Ap + ") after " + mType + " : " + Utility.GetValue<int>(localUser, mType));
                    }
                    //需要更新下一個精力自動恢復剩餘時間和體力數值
                    needRefreshApText = true;
                }
            }
        }

        //等級改變 20160715
        if (jsonRefreshNotificationHT.ContainsKey(CONST.Refresh_Notification_Key_Player_Level))
        {
            //需要更新頂部條
            needRefreshTopText = true;
            needRefreshPlayerLvText = true;                
            // Logged as GET_LEVEL with "0" and the new level even when Player_Me is being
            // re-queried. The experience branch logs the same event name with "1".
            API.EventLog("GET_LEVEL", new string[] { "0", refreshNotification.refresh_notification.player_level.ToString() });
            if (!needQueryPlayerMe)
            {
                APIClass.Player_Me.User_Data localUser = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data;
                // Only the level field is written here.
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level = refreshNotification.refresh_notification.player_level;
                if (CONST.Enable_Debug_Refresh_Notification)
                {
                    Debug.Log("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Player_Level + ") before " + localUser.level);
                }                    
                if (CONST.Enable_Debug_Refresh_Notification)
                {
                    Debug.Log("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Player_Level + ") after " + localUser.level);
                }                    
            }
        }

        //經驗值改變 20160715
        if (jsonRefreshNotificationHT.ContainsKey(CONST.Refresh_Notification_Key_Player_Exp))
        {
            //需要更新頂部條
            needRefreshTopText = true;
            needRefreshPlayerExpText = true;                
            API.EventLog("GET_LEVEL", new string[] { "1", refreshNotification.refresh_notification.player_exp.ToString() });
            if (!needQueryPlayerMe)
            {
                APIClass.Player_Me.User_Data localUser = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data;
                // Only the experience field is written here.
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.exp = refreshNotification.refresh_notification.player_exp;
                if (CONST.Enable_Debug_Refresh_Notification)
                {
                    Debug.Log("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Player_Exp + ") before " + localUser.exp);
                }
                if (CONST.Enable_Debug_Refresh_Notification)
                {
                    Debug.Log("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Player_Exp + ") after " + localUser.exp);
                }
            }
        }

        //鑽石改變 20160715
        if (jsonRefreshNotificationHT.ContainsKey(CONST.Refresh_Notification_Key_Quartz))
        {
            //需要更新頂部條
            needRefreshTopText = true;
            // Quartz has its own cache. When it is missing, Player_Query_Quartz fetches it and
            // refreshes the label itself, and needRefreshQuartzText stays false.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Quartz() == null)
            {
                Player_Query_Quartz();
            }
            else
            {
                Dictionary<string, int> qData = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Query_Quartz().quartz_data;
                foreach (string mType in refreshNotification.refresh_notification.quartz.Keys)
                {
                    // Kinds not already in quartz_data are ignored, so a push can only update
                    // existing entries, never add new ones.
                    if (qData.ContainsKey(mType))
                    {
                        if (CONST.Enable_Debug_Refresh_Notification)
                        {
                            Debug.Log("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Quartz + ") before " + mType + " : " + qData[mType]);
                        }
                        qData[mType] = refreshNotification.refresh_notification.quartz[mType];
                        if (CONST.Enable_Debug_Refresh_Notification)
                        {
                            Debug.Log("(Refresh Notification)(Key : " + CONST.Refresh_Notification_Key_Quartz + ") after " + mType + " : " + qData[mType]);
                        }
                        needRefreshQuartzText = true;
                    }
                }
            }
        }


        //更新頂部條
        //有對於要更新的內容，都設為可更新。若是需要更新使用者資料，已經有重打 API，裡面會去更新頂部條，就不需做重複的更新處理.
        if (needRefreshTopText)
        {
            // Runs whenever any top-bar key arrived, even if only a re-query was started.
            CheckRefreshTopText(needQueryPlayerMe, needRefreshApText, needRefreshGoldText, needRefreshQuartzText, needRefreshPlayerLvText, needRefreshPlayerExpText);
        }

        #endregion
    }
    // 更新游戏頂部文本
    private void CheckRefreshTopText(bool reQueryPlayerMe = false, bool needRefreshApText = false, bool needRefreshGoldText = false, bool needRefreshQuartzText = false,
                        bool needRefreshPlayerLvText = false, bool needRefreshPlayerExpText = false)
    {
        // Each top bar is refreshed only if it currently exists, so none, one or both may be
        // touched. Quartz is redrawn even when a Player_Me re-query is pending, since that
        // callback does not refresh quartz.
        if (MonoBehaviourSingleton<PanelManager>.Instance.ContainsPanel(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top))
        {
            GameLobby_Top top = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top);
            if (needRefreshQuartzText) //鑽石改變
            {
                top.RefreshQuartzLabel();
            }
            // Stamina, gold, level and experience are left to the Player_Me callback when a
            // re-query is pending, to avoid drawing twice.
            if (!reQueryPlayerMe)
            {
                if (needRefreshApText)//精力改變
                {
                    top.RefreshStaminaLabel(); //精力值
                }
                if (needRefreshGoldText)//貨幣改變
                {
                    top.RefreshGoldLabel();
                }
                if (needRefreshPlayerLvText)//等級改變
                {
                    top.RefreshLevelLabel();
                }
                if (needRefreshPlayerExpText)//經驗值改變
                {
                    top.RefreshExpLabel();//經驗值
                }
            }
        }
        if (MonoBehaviourSingleton<PanelManager>.Instance.ContainsPanel(ENUM.GamePanelType.Equip, ENUM.PanelType.Top))
        {
            // The Equip member top bar shows only quartz, stamina and gold, so level and
            // experience flags have no effect here.
            Member_Top top = MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<Member_Top>(ENUM.GamePanelType.Equip, ENUM.PanelType.Top);
            if (needRefreshQuartzText) //鑽石改變
            {
                top.RefreshQuartzLabel();
            }
            if (!reQueryPlayerMe)
            {
                if (needRefreshApText)//精力改變
                {
                    top.RefreshStaminaLabel(); //精力值
                }
                if (needRefreshGoldText)//貨幣改變
                {
                    top.RefreshGoldLabel();
                }
            }
        }
    }

    /// <summary>
    /// Typed shape of the push payload. Its field carries the same name as the top-level push key,
    /// so JSONPopulate on the whole response fills it.
    /// </summary>
    public class Refresh_Notification
    {
        public Refresh_Notification_Data refresh_notification;

        public class Refresh_Notification_Data : ApiGenerator.ApiResponseData
        {
            /// <summary>
            /// The three maps hold quartz kinds to amounts, currency ids to values and stamina
            /// field names to values.
            /// </summary>
            public Dictionary<string, int> quartz;
            public Dictionary<string, int> currency;
            public Dictionary<string, int> ap_info;
            //20160715新增
            public int player_level;
            public int player_exp;
        }
    }

    public delegate void BackDelegate();

    public delegate void StaminaDelegate(string text);


    /// <summary>
    /// On success DataManager records stamina received from this one friend. A failure is silently
    /// ignored.
    /// </summary>
    public void Friend_Receiveap(string uid)
    {
        MonoBehaviourSingleton<GameAPI>.Instance.Friend_Receiveap(uid, delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)//成功收領
            {
				MonoBehaviourSingleton<DataManager>.Instance.SuccessReceiveApFromFriendPage(new string[]{uid});
            }
        }, true);
    }
    public void Player_Accept_Stage_Treasure(string boxId, ENUM.TreasureBoxType boxType, UnityAction action = null)
    {
        // On failure a RestartGame message is shown and the caller's action is skipped.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Accept_Stage_Treasure(boxId, boxType,
        delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                string[] originTreasureIds = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage_Treasure_Info().treasure_data;
                // The cached list of opened boxes grows by one through a copy: three ids become
                // four, with boxId last.
                string[] tempTreasureIds = new string[originTreasureIds.Length + 1];
                originTreasureIds.CopyTo(tempTreasureIds, 0);
                tempTreasureIds[tempTreasureIds.Length - 1] = boxId;
                MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage_Treasure_Info().treasure_data = tempTreasureIds;
                // The box type selects which master table gives the drop id, area boxes or star
                // boxes. Every item in that drop list is then added to the player's items.
                string dropId = boxType == ENUM.TreasureBoxType.Area ? MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().area_box_data.GetData(boxId).drop_id : MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().star_box_data.GetData(boxId).drop_id;
                APIClass.Master_Data.Drop_List[] dropList = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().stage_drop_data.GetData(dropId).drop_list;
                foreach (APIClass.Master_Data.Drop_List drop in dropList)
                {
                    MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(drop.item_id, (int)drop.count);
                }
                if (action != null)
                {
                    action();
                }
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.RestartGame);
            }
        }, true);
    }

    public void Player_Stage_sweep(string stageId, int count, UnityAction action = null)
    {
        // On failure a Confirm message is shown, not a restart, and the action is skipped.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage_Sweep(stageId, count, delegate (bool isSuccess, int errorCode, object userData)
        {
            //當場次為時空場次且掃蕩成功時，增加使用者該場次的掃蕩次數. 伺服器有自動新增，此為同步用戶端資料        
            if (isSuccess)
            {
                // For stages outside the Normal area, the cached sweep count grows by the number
                // swept. The area entry is keyed by the area type's integer value as text.
                if (MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageId) != ENUM.AreaType.Normal)
                    MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.GetData(((int)MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(stageId)).ToString()).stage.GetData(stageId).sweep_count += count;
                APIClass.Player_Stage_Sweep.Stage_Loot[][] stage_lootArr = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage_Sweep().stage_loot;
                // The loot holds one array per sweep run. Only entries with reward_type 2 are
                // added as items here.
                for (int i = 0; i < stage_lootArr.Length; i++)
                {
                    for (int j = 0; j < stage_lootArr[i].Length; j++)
                    {
                        if (stage_lootArr[i][j].reward_type == 2)
                        {
                            MonoBehaviourSingleton<DataManager>.Instance.AddPlayerItem(stage_lootArr[i][j].reward_id, stage_lootArr[i][j].quantity);
                        }
                    }
                }
                // The travel shop state is taken from the sweep response before the caller's
                // action runs.
                CheckSetGetTravelShopDataFlag(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage_Sweep().shop_mystic_is_active);
                if (action != null)
                {
                    action();
                }
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
            }
        }, true);
    }

    public void CheckSetGetTravelShopDataFlag(bool shouldGet)
    {
        // Acts only once the shop's close time has passed and the fetch flag is not already set.
        // It then copies the server value and turns the hint on even when that value is false.
        if (TimeUtility.GetLocalUnix() > MonoBehaviourSingleton<DataManager>.Instance.travelShopCloseTime && !MonoBehaviourSingleton<DataManager>.Instance.shouldGetTravelShopDataInGameLobby)
        {
            MonoBehaviourSingleton<DataManager>.Instance.shouldGetTravelShopDataInGameLobby = shouldGet;
            MonoBehaviourSingleton<DataManager>.Instance.showTravelShopHint = true;
        }
    }

    public void Player_Stage_Victory(int[] evaluate, int score, UnityAction action = null)
    {
        // No loot is applied locally. Success updates the travel shop state and runs the action,
        // while failure shows a Confirm message.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage_Victory(evaluate, score,
        delegate (bool isSuccess, int errorCode, object userData)
        {
            if (isSuccess)
            {
                CheckSetGetTravelShopDataFlag(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage_Victory().shop_mystic_is_active);
                if (action != null)
                {
                    action();
                }
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
            }
        }, true);
    }

    #region PlayerInfo

    public void ShowPlayerInfoPanel(string uid)
    {
        // The uid is passed again as userData so OnGetPlayerData can tell whose profile came back.
        MonoBehaviourSingleton<GameAPI>.Instance.Player_User_Info(uid, OnGetPlayerData, true, uid);
    }

    private void OnGetPlayerData(bool isSuccess, int errorCode, object userData)
    {
        if (!isSuccess)
        {
            return;
        }
        // The requested uid is compared with the logged-in uid. Your own profile opens the
        // PlayerInfo popup at once, while another player's first fetches the team of used_team_id,
        // stored as a string and parsed to int, and passes the key along. A failed request shows
        // nothing.
        object infoKey = MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid == Utility.LoadString(userData, string.Empty) ? "GetMyInfo" : "GetFriendInfo";
        if (Utility.LoadString(infoKey, string.Empty) == "GetFriendInfo")
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Player_User_Teaminfo(Utility.LoadString(userData, string.Empty), int.Parse((string)MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_User_Info().userinfo_data.used_team_id), OnPlayer_User_Teaminfo, true, infoKey);
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.PlayerInfo, Utility.LoadString(infoKey, string.Empty));
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.PlayerInfo);
        }
    }

    private void OnPlayer_User_Teaminfo(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // userData here is the info key handed over by OnGetPlayerData, which the popup
            // receives as its info.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.PlayerInfo, Utility.LoadString(userData, string.Empty));
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.PlayerInfo);
        }
    }
    #endregion

    #region System_Get_Big_Banner
    public void System_Get_Big_Banner(UnityAction action = null)
    {
        // Requests banner type 1 in "zh-TW" whatever the Language preference holds.
        MonoBehaviourSingleton<GameAPI>.Instance.System_Get_Banner(1, "zh-TW",
                            delegate (bool isSuccess, int errorCode, object userData)
                            {
                                if (isSuccess)
                                {
                                    List<string> bannerList = new List<string>();
                                    foreach (string bannerId in MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Banner().banner_data.data_Dict.Keys)
                                    {
                                        bannerList.Add(bannerId);
                                    }
                                    // The id list goes to DataManager first, then the whole
                                    // response is stored.
                                    MonoBehaviourSingleton<DataManager>.Instance.CheckSaveBigBannerId(bannerList);
                                    MonoBehaviourSingleton<DataManager>.Instance.SaveBigBannerData(MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Banner());

                                }
                                else
                                {
                                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                                }
                            }, true);
    }
    #endregion

    #region Character attribute text
    public string GetCharAttributeStr(object type)
    {
        string baseId = "0360000";
        // The attribute number is padded to two digits and appended to the base: 3 gives
        // "036000003". A value above 99, such as 123, gives the longer "0360000123".
        string typeId = Utility.LoadInt(type, 0).ToString("00");
        return Localization.GetString(baseId + typeId);
    }
    #endregion

    #region CheckTimeLeft
    public CLASS.TimeLeftInfo CheckTimeLeft(double endTime, bool isUnixTimestamp = false)
    {
        //需求變更 在時間不足一天時才用時:分顯示，超過則用天數顯示
        string colorWhiteCloseTag = "<color=#FFFFFFFF>";
        string colorYellowCloseTag = "<color=#FFFF00FF>";
        string colorRedCloseTag = "<color=#FF3000FF>";
        string colorClosedTag = "</color>";
        string leftTimeSpanStr = string.Empty;
        bool isTimeOut = false;

        // In Unix mode endTime is converted by Utility.ReturnTimestamp. Otherwise it is read as
        // seconds from now.
        DateTime dt = isUnixTimestamp ? Utility.ReturnTimestamp((long)endTime) : DateTime.Now.AddSeconds(endTime);
        TimeSpan ts = dt.Subtract(DateTime.Now);
        // The branch follows the largest unit left. 90061 s is 1 day 1 h, shown white as days and
        // hours. 3700 s is 1 h 1 m, shown yellow. 45 s is shown red as 0 min 45 s. Zero or less
        // shows red zeros and sets timeOut.
        if (ts.Days > 0)
        {
            leftTimeSpanStr = colorWhiteCloseTag + string.Format(Localization.GetString("001000044"), ts.Days) + " " + string.Format(Localization.GetString("001000045"), ts.Hours) + colorClosedTag;
        }
        else if (ts.Hours > 0)
        {
            leftTimeSpanStr = colorYellowCloseTag + string.Format(Localization.GetString("001000045"), ts.Hours) + " " + string.Format(Localization.GetString("001000046"), ts.Minutes) + colorClosedTag;
        }
        else if(ts.TotalSeconds > 0)
        {
            leftTimeSpanStr = colorRedCloseTag + string.Format(Localization.GetString("001000046"), ts.Minutes) + " " + string.Format(Localization.GetString("001000047"), ts.Seconds) + colorClosedTag;
        }
        else
        {
            leftTimeSpanStr = colorRedCloseTag + string.Format(Localization.GetString("001000046"), 0) + " " + string.Format(Localization.GetString("001000047"), 0) + colorClosedTag;
            isTimeOut = true;
        }
        // These writes change the shared instance, so a result from an earlier call changes as
        // well.
        timeLeftInfo.dateTime = dt;
        timeLeftInfo.timeSpan = ts;
        timeLeftInfo.displayString = leftTimeSpanStr;
        timeLeftInfo.timeOut = isTimeOut;

        return timeLeftInfo;
    }
    #endregion

    #region common obtain
    public void ShowCommonObtain(CLASS.ItemInfo[] itemInfoArray, bool refreshLocalPlayerItemData = false)
    {
        // The array is stored even when empty. An empty array opens no popup.
        MonoBehaviourSingleton<DataManager>.Instance.commonObtainItemInfoArray = itemInfoArray;
        if (MonoBehaviourSingleton<DataManager>.Instance.commonObtainItemInfoArray.Length > 0)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.SetPopPanelInfo(ENUM.PopPanelType.CommonObtain, refreshLocalPlayerItemData);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.CommonObtain);
        }
    }
    #endregion

    #region CheckText
    //檢查字串字數上限是否達到指定的ByteCount數值
    public bool CheckTextBytes(string txt, int targetCount)
    {
        // Counts UTF-8 bytes, not characters. With a limit of 10, "abcdefghij" passes, but four
        // CJK characters, at 3 bytes each, do not.
        if (Encoding.UTF8.GetBytes(txt).Length > targetCount)
        {
            return false;
        }
        return true;
    }

    //檢查字串是否包含不合法的字詞
    public bool CheckTextLegal(string txt)
    {
        int maxCount = 642;
        // Checks localized entries 022000001 through 022000641. The format pads i to six digits,
        // so i = 7 gives "022000007".
        for (int i = 1; i < maxCount; i++)
        {
            //為了以防萬一就使用不分大小寫檢查
            if (string.Compare(txt, Localization.GetString("022" + string.Format("{0:000000}", i)), true, System.Globalization.CultureInfo.InvariantCulture) == 0)
            {
                return false;
            }
        }
        return true;
    }
    #endregion

    #region CharTexture
    public void SetCharTexture(ENUM.CharDisplayType mType, string charID, RawImage mTexture)
    {
        switch (mType)
        {
            case ENUM.CharDisplayType.wide:
                float bigPosX = (float)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(charID.ToString()).picture_big_x;
                float bigPosY = (float)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(charID.ToString()).picture_big_y;
                // The offset is added to the current local position and written as
                // anchoredPosition, so the result depends on where the image sat before this call.
                Vector2 bigPos = new Vector2(mTexture.transform.localPosition.x + bigPosX, mTexture.transform.localPosition.y + bigPosY);
                mTexture.GetComponent<RectTransform>().anchoredPosition = bigPos;
                float bigScaleXY = (float)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(charID.ToString()).picture_big_scale_xy;
                Vector2 bigScale = new Vector2(bigScaleXY, bigScaleXY);
                mTexture.transform.localScale = bigScale;
                break;
            case ENUM.CharDisplayType.narrow:
                float smallPosX = (float)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(charID.ToString()).picture_small_x;
                float smallPosY = (float)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(charID.ToString()).picture_small_y;
                Vector2 smallPos = new Vector2(mTexture.transform.localPosition.x + smallPosX, mTexture.transform.localPosition.y + smallPosY);
                mTexture.GetComponent<RectTransform>().anchoredPosition = smallPos;
                float smallScaleXY = (float)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(charID.ToString()).picture_small_scale_xy;
                Vector2 smallScale = new Vector2(smallScaleXY, smallScaleXY);
                mTexture.transform.localScale = smallScale;
                float smallAngle = (float)MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().character_data.GetData(charID.ToString()).picture_rotation;
                // Narrow display also sets an absolute z rotation from the master data.
                mTexture.transform.eulerAngles = new Vector3(0, 0, smallAngle);
                break;
        }
        // The image is activated even for a display type matching neither case, with its placement
        // left unchanged.
        mTexture.gameObject.SetActive(true);
    }
    #endregion

    private void OnApplicationQuit()
    {
        API.EventLog("GAME_QUIT", null);
    }

    private void OnApplicationFocus(bool isFocus)
    {
        if (!isFocus)
        {
            // When focus is lost with a logged-in uid and cached user_data, a local notification
            // may be scheduled for when stamina is full.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetLogin() != null && Utility.StringCheck(MonoBehaviourSingleton<GameAPI>.Instance.GetLogin().uid) && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me() != null && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data != null)
            {
                // Seconds until stamina is full. For example, 1800 schedules the notification 30
                // minutes ahead.
                long nextApTimeLeftSec = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.ap_full_timestamp - Utility.GetUtcTimestamp();
                //若有精力需要恢復且有離開遊戲時再推播
                if (nextApTimeLeftSec > 0)
                {
                    DateTime nextApTimeLeft = DateTime.Now.AddSeconds(nextApTimeLeftSec);
                    //若精力恢復時間於指定時間再推播，暫時用9點
                    if (nextApTimeLeft.Hour >= 9)
                    {
                        string pushTitle = Localization.GetString("015000044");
                        string pushMessage = Localization.GetString("015000045");
                        // Scheduled only when the full time falls between 9:00 and 23:59 local
                        // time, so a full time of 8:30 schedules nothing.
                        MonoBehaviourSingleton<API>.Instance.RegisterLocalNotification(pushTitle, pushMessage, (int)nextApTimeLeftSec);
                    }
                }
            }
        }
        else
        {
            // Regaining focus logs the resume and clears pending local notifications, so a stamina
            // reminder set on pause does not fire during play.
            API.EventLog("GAME_RESUME", null);
            MonoBehaviourSingleton<API>.Instance.ClearLocalNotification();
        }
    }

    public string OpenStageConfirm(string stageKey)
    {
        // Returns an empty string when every condition is met. Otherwise it returns one localized
        // line per unmet condition, joined with "\n".
        string result = string.Empty;
        string tempStr = string.Empty;
        bool conditionYet;
        APIClass.Master_Data.Stage_Data nextStageData = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().stage_data.GetData(stageKey);
        if (nextStageData.conditions.stage_clear.Length > 0)
        {
            string areaTypeKey;
            APIClass.Master_Data.Stage_Data priorStage;
            foreach (ObscuredString priorId in nextStageData.conditions.stage_clear)
            {
                conditionYet = true;
                areaTypeKey = ((int)MonoBehaviourSingleton<DataManager>.Instance.GetStageAreaType(priorId)).ToString();
                // A prerequisite counts as cleared only if the player's stage data has its area
                // entry and its stage entry, and that stage is finished. Missing any of these
                // leaves it unmet.
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.ContainsKey(areaTypeKey) && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.GetData(areaTypeKey).stage.ContainsKey(priorId) && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Stage().stage_data.GetData(areaTypeKey).stage.GetData(priorId).is_finished)
                {
                    conditionYet = false;
                }
                if (conditionYet)
                {
                    priorStage = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().stage_data.GetData(priorId);
                    tempStr = string.Format(Localization.GetString("010000069"), Localization.GetString(priorStage.sub_title), Localization.GetString(priorStage.name));
                    result = result == string.Empty ? tempStr : result + "\n" + tempStr;
                }
            }
        }
        // A user_lv of 0 or less means the stage has no level requirement.
        if ((int)nextStageData.conditions.user_lv > 0 && MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level < (int)nextStageData.conditions.user_lv)
        {
            tempStr = string.Format(Localization.GetString("010000068"), nextStageData.conditions.user_lv);
            result = result == string.Empty ? tempStr : result + "\n" + tempStr;
        }
        return result;
    }
}
