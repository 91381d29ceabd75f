/*
 * Sends the game's server API calls and routes their responses back to the callers. Each public
 * API method packs its arguments into a dictionary and creates a ListenPack that holds an optional
 * receive hook and the caller's callback. It hands both to HttpRequestToServer, which encrypts the
 * JSON body and starts the OnHttpRequestReceive coroutine. That coroutine adds the session and
 * version headers, waits on the request with a stall timeout, then decrypts the reply and passes
 * it to ParseRequest, which builds a DataPack for the pack. Between SetStart and Execute, requests
 * are deferred, and their results are delivered in submission order once all have finished.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.Networking;
using System.Security.Cryptography;
using System.Text;
using ElneRo;
using APIClass;
using System.Linq;
using UnityEngine.Events;
using CLASS;

public sealed partial class GameAPI : MonoBehaviourSingleton<GameAPI>
{
    /// <summary>
    /// Maps each pack ID to its ListenPack. It is created lazily by the first createListenPack
    /// call, so it is null until then, which GetListenPack checks for.
    /// </summary>
    Dictionary<int, ListenPack> listenPackPool;
    /// <summary>
    /// Next pack ID to hand out. It starts at 0 and rises by one per pack, so the first three packs
    /// get 0, 1 and 2.
    /// </summary>
    int listenPackIDCount = 0;
    /// <summary>
    /// Set by RegisterErrorMessage. When it is null, HttpRequestToServer only logs a reminder and
    /// still sends the request.
    /// </summary>
    public OnError onError;
    /// <summary>
    /// When set, ParseRequest passes it the decrypted JSON text of every response that parsed and
    /// has a status key, before the pack receives the result.
    /// </summary>
    public NotificationDelegate onNotification;

    public void RegisterErrorMessage(OnError action)
    {
        onError = action;
    }

    /// <summary>
    /// Convenience overload that creates the pack with no user data.
    /// </summary>
    public ListenPack createListenPack(OnReceive receiveback, OnCallback callback)
    {
        return createListenPack(receiveback, callback, null);
    }

    /// <summary>
    /// Builds a pack and registers it under a fresh ID. Counter and pool are read and written on
    /// the singleton Instance rather than on this object, so IDs are shared by every caller.
    /// Dictionary.Add throws on a duplicate key, and the counter only grows, so each ID handed out
    /// is new.
    /// </summary>
    public ListenPack createListenPack(OnReceive receiveback, OnCallback callback, object userData)
    {
        ListenPack pack = new ListenPack();
        pack.packID = Instance.listenPackIDCount;
        Instance.listenPackIDCount++;

        pack.receiveback = receiveback;
        pack.callback = callback;
        pack.userData = userData;

        // Lazy creation means the pool costs nothing until the first API call.
        if (Instance.listenPackPool == null)
        {
            Instance.listenPackPool = new Dictionary<int, ListenPack>();
        }

        Instance.listenPackPool.Add(pack.packID, pack);

        return pack;
    }

    /// <summary>
    /// Looks up a registered pack by ID. It returns null when no pack has been created yet or the
    /// ID is unknown, instead of letting the dictionary indexer throw.
    /// </summary>
    public ListenPack GetListenPack(int packID)
    {
        if (Instance.listenPackPool == null || !Instance.listenPackPool.ContainsKey(packID))
        {
            return null;
        }

        return Instance.listenPackPool[packID];
    }

    private string token_9s = "123";
    /// <summary>
    /// True while a request that asked to lock input is in flight. HttpRequestToServer sets it, and
    /// it is cleared after a direct request completes or when NextQueue finishes a deferred batch.
    /// </summary>
    public bool IsQuerying { get { return m_IsQuerying; } }
    /// <summary>
    /// Number of requests deferred since the last batch ran. It supplies the counter suffix in
    /// deferred keys, and NextQueue resets it to 0.
    /// </summary>
    public int RequestCount { get { return m_RequestCount; } }
    /// <summary>
    /// Mean of the per-request progress values, each between 0 and 1. For two tracked requests at
    /// 0.5 and 1 it yields 0.75. Entries are added as requests start and are cleared only by
    /// NextQueue.
    /// </summary>
    public float Progress { get { return m_ProgressDict.Sum(x => x.Value) / m_ProgressDict.Count; } }
    int m_RequestCount = 0;
    bool m_IsQuerying = false;
    float m_Progress = 0;

    /// <summary>
    /// This and the following version fields and language are sent as headers on every request.
    /// They stay empty until the matching setter is called.
    /// </summary>
    string session_Key = string.Empty;
    string master_Version = string.Empty;
    string trans_Version = string.Empty;
    string language = "zh-TW";
    public int Device { get { return device; } }
    /// <summary>
    /// Platform code for the device header: 0 on the iPhone player and 1 on every other platform,
    /// including the editor.
    /// </summary>
    int device
    {
        get
        {
            return Application.platform == RuntimePlatform.IPhonePlayer ? 0 : 1;
        }
    }

    protected override void OnAwake()
    {
        // Keeps the singleton across scene loads; coroutines stop when their GameObject is
        // destroyed, so in-flight requests and queued results would otherwise be lost on a scene
        // change.
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Switches later requests into deferred mode, where they are recorded in the queues instead of
    /// being sent, until Execute runs.
    /// </summary>
    public void SetStart()
    {
        m_Start = true;
    }

    /// <summary>
    /// Leaves deferred mode first, so any request made from here on goes out directly. It then
    /// starts every deferred request and schedules delivery of their results.
    /// </summary>
    public void Execute()
    {
        m_Start = false;
        NextActionQueue();
    }

    /// <summary>
    /// Keys of deferred requests in the order they were made. This order drives both the wait in
    /// CheckQueue and delivery in NextQueue.
    /// </summary>
    Queue<string> m_QueueKey = new Queue<string>();
    /// <summary>
    /// Progress per request key, from 0 to 1, feeding the Progress property.
    /// </summary>
    Dictionary<string, float> m_ProgressDict = new Dictionary<string, float>();
    /// <summary>
    /// Result handlers of deferred requests whose replies have arrived, keyed like m_QueueKey,
    /// waiting to be run in order.
    /// </summary>
    Dictionary<string, UnityAction> m_QueueDict = new Dictionary<string, UnityAction>();
    /// <summary>
    /// Deferred send actions, run in order by NextActionQueue.
    /// </summary>
    Queue<QueueInfo> m_QueueInfo = new Queue<QueueInfo>();

    bool m_Start = false;
    string m_CurrentQueueKey;
    QueueInfo m_CurrentQueueInfo;
    /// <summary>
    /// Common entry point for every API call. A request locks input only if lockButton is true, and
    /// once m_IsQuerying is true a later non-locking call does not clear it. Data is serialized
    /// only when non-empty, so a null or empty dictionary produces an empty body that is never
    /// encrypted.
    /// </summary>
    void HttpRequestToServer(string action, Dictionary<string, object> data, RequestType type, ListenPack pack, bool lockButton)
    {
        if (!m_IsQuerying)
        {
            m_IsQuerying = lockButton;
        }
        if (onError == null)
        {
            Debug.Log("OnError delegate is null, Please remember to register it with === RegisterErrorMessage(OnError action) ===");
        }
        
        string msg = data != null && data.Count > 0 ? Json.Serialize(data) : string.Empty;
        
        Debug.Log("<color=orange>Calling API : </color>" + action);
        if (!string.IsNullOrEmpty(msg))
        {
            Debug.Log("msg : " + msg);
            // The body is logged as plain text first, then replaced by its AES ciphertext in
            // Base64.
            msg = AESEncrypt(msg, KEY, IV);
        }

        string nUrl = GenerateURL(action);
        // The UTC timestamp becomes part of the request's progress key. In deferred mode a counter
        // suffix keeps two calls to the same action within one timestamp apart.
        string timestamp = Utility.GetUtcTimestamp().ToString();

        // In deferred mode the same key goes into m_QueueKey here and into m_QueueDict inside the
        // coroutine, which is how each result is matched to its request. Example: the third
        // deferred call, to action A at timestamp 500, gets timestamp "500_3" and key "A_500_3".
        if (m_Start)
        {

            m_RequestCount++;
            timestamp += "_" + m_RequestCount;
            SetQueue(action + "_" + timestamp);
            // The lambda captures the URL, body and timestamp now, so the request is sent
            // unchanged when Execute runs it later.
            SetActionQueue(() => StartCoroutine(OnHttpRequestReceive(nUrl, msg, type, pack, action, timestamp, true)));
        }
        else
        {
            // Direct mode starts the request immediately and handles the reply as soon as it
            // arrives.
            StartCoroutine(OnHttpRequestReceive(nUrl, msg, type, pack, action, timestamp));
        }
    }

    /// <summary>
    /// Sends one request and turns its outcome into a handler. A direct request runs that handler
    /// at once. A queued request stores it under its key for NextQueue to run later.
    /// </summary>
    IEnumerator OnHttpRequestReceive(string url, string data, RequestType type, ListenPack pack, string targetApi,string timestamp, bool isQueue = false)
    {
        // Only POST carries a body. A GET sends the URL and headers alone, so any data passed with
        // a GET request is not transmitted.
        UnityWebRequest request = type == RequestType.POST ? new UnityWebRequest(url, "POST") : UnityWebRequest.Get(url);
        if (type == RequestType.POST)
        {
            // An empty msg yields a zero-length body.
            byte[] bytes = new System.Text.UTF8Encoding().GetBytes(data);
            request.uploadHandler = new UploadHandlerRaw(bytes);
        }
        // Registers the request at 0 progress, so Progress counts it before any bytes move.
        m_ProgressDict[targetApi + "_" + timestamp] = 0;
        request.downloadHandler = new DownloadHandlerBuffer();
        // Code up to the first yield runs synchronously inside StartCoroutine. The headers
        // therefore reflect the session and versions at the moment the coroutine starts, which for
        // deferred requests is when Execute runs.
        request.SetRequestHeader("app_version", APPVERSION);
        request.SetRequestHeader("session_key", session_Key);
        request.SetRequestHeader("master_version", master_Version);
        request.SetRequestHeader("trans_version",trans_Version);
        request.SetRequestHeader("device", device.ToString());
        request.SetRequestHeader("language", language);
        request.SetRequestHeader("ab_version", assetbunde_version.ToString());
        request.timeout = TIME_OUT;
        AsyncOperation asyncOp = request.Send();

        // duration measures time since the progress value last changed, so TIME_OUT limits a stall
        // rather than the whole transfer. Example with TIME_OUT 10: a download that keeps
        // advancing for 30 seconds continues, but one stuck at 0.4 for 10 seconds of frame time
        // ends the loop.
        float duration = 0;
        float progress = asyncOp.progress;
        // The loop ends when the request is done, when it has stalled for TIME_OUT seconds, or as
        // soon as an error is reported. A TIME_OUT of 0 or less disables the stall check.
        while (!asyncOp.isDone && (TIME_OUT <= 0 || duration < TIME_OUT) && string.IsNullOrEmpty(request.error))
        {
            duration += Time.deltaTime;
            m_ProgressDict[targetApi + "_" + timestamp] = asyncOp.progress;
            if (progress != asyncOp.progress)
            {
                duration = 0;
                progress = asyncOp.progress;
            }
            // Waits one frame between checks, so duration advances by frame time.
            yield return null;
        }

        // Outcomes are checked in a fixed order: stall timeout, then transport error, then
        // success. A timeout wins even if an error was also set.
        UnityAction tempAction = new UnityAction(() => {
            if (TIME_OUT > 0 && duration >= TIME_OUT)
            {
                pack.callFailed(ERROR_CODE_TIME_OUT, "Timeout");
            }
            else if (!string.IsNullOrEmpty(request.error))
            {
                Debug.Log("<color=aqua>Response(" + targetApi + "): </color>");
                Debug.Log("<color=red>HttpErrorCode</color> : " + request.responseCode);

                Debug.Log("Error : " + request.error);

                // The HTTP status code and error text are passed to the pack, with the status cast
                // to int.
                pack.callFailed((int)request.responseCode, request.error);
            }
            else // success
            {
                // AESDecrypt returns an empty string when the body cannot be decoded or decrypted.
                // ParseRequest then reports that as a format error.
                string decryptStr = AESDecrypt(request.downloadHandler.text, KEY, IV);

                Debug.Log("<color=aqua>Response(" + targetApi + "): </color>" + decryptStr);

                // Only a successful transfer marks its entry complete. Failed requests keep their
                // last progress value until NextQueue clears the dictionary.
                m_ProgressDict[targetApi + "_" + timestamp] = 1;
                ParseRequest(decryptStr, pack);
            }
        });

        if (isQueue)
        {
            // Add throws if the key already exists. The counter suffix keeps deferred keys
            // distinct.
            m_QueueDict.Add(targetApi + "_" + timestamp, tempAction);
        }
        else
        {
            tempAction();
            // Clears the input lock after each direct request completes, whatever other requests
            // are still running.
            m_IsQuerying = false;
        }
    }

    /// <summary>
    /// Turns decrypted response text into a DataPack for the pack. It reports
    /// ERROR_CODE_INCORRECTFORMAT instead when the text is not a JSON object with a status field.
    /// </summary>
    void ParseRequest(string jsonStr, ListenPack pack)
    {
        Dictionary<string, object> any = new Dictionary<string, object>();
        try
        {
            // A body that parses to something other than an object makes this cast throw, and the
            // catch reports that as a format error. An empty string from AESDecrypt also ends as a
            // format error, either through the check below or through the catch.
            any = (Dictionary<string, object>)ElneRo.Json.Deserialize(jsonStr);
            if (string.IsNullOrEmpty(jsonStr) || any == null)
            {
                string errMsg = "Json parse failed, the data is empty";
                Debug.Log(errMsg);
                pack.callFailed(ERROR_CODE_INCORRECTFORMAT, errMsg);
                return;
            }
        }
        catch (Exception e)
        {
            string errMsg = "Json parse failed, Exception : " + e;
            Debug.Log(errMsg);
            pack.callFailed(ERROR_CODE_INCORRECTFORMAT, errMsg);
            return;
        }

        // A valid JSON object without the status key is rejected before any notification or
        // DataPack is produced.
        if (!any.ContainsKey(KEY_STATUS))
        {
            string errMsg = "Json parse failed, the data format is incorrect";
            Debug.Log(errMsg);
            pack.callFailed(ERROR_CODE_INCORRECTFORMAT, errMsg);
            return;
        }
        if (onNotification != null)
        {
            onNotification(jsonStr);
        }

        // httpResult is true for any response that gets this far, while apiResult holds the
        // server-level result: true only when the status reads as 200. Example: status 403 gives
        // httpResult true, apiResult false and errorCode 403. LoadInt is given 0 as its default.
        DataPack pk = new DataPack();
        pk.httpResult = true;
        pk.apiResult = Utility.LoadInt(any[KEY_STATUS], 0) == 200; 
        pk.errorCode = Utility.LoadInt(any[KEY_STATUS], 0); 
        // Unlike the status key, the message key is read with the indexer without a prior check,
        // so the response must contain it or this line throws.
        pk.message = Utility.LoadString(any[KEY_MESSAGE], string.Empty); 
        pk.apiData = any;
        pk.apiText = jsonStr;

        // The pack receives the DataPack carrying both the parsed dictionary and the raw text. The
        // receive hooks below populate their caches from the raw text.
        pack.callAction(pk);
    }

    #region ab_version

    /// <summary>
    /// Sent as the ab_version header on every request. It is 0 until SetAssetBundleVersion is
    /// called.
    /// </summary>
    int assetbunde_version = 0;

    Ab_Version mAb_Version;

    /// <summary>
    /// Sends a GET with no body and registers OnAb_Version as the receive hook.
    /// </summary>
    public void Ab_Version(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnAb_Version, callback, userData);
        HttpRequestToServer(ACTION_AB_VERSION, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// Receive hook registered on the pack. It builds the cached object from the raw response text
    /// through ApiGenerator's JSONPopulate.
    /// </summary>
    void OnAb_Version(DataPack pack)
    {
        mAb_Version = (Ab_Version)MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(Ab_Version));
    }

    /// <summary>
    /// Returns the last parsed result, or null before the first response has been parsed.
    /// </summary>
    public Ab_Version GetAb_Version()
    {
        return mAb_Version;
    }

    #endregion //ab_version 

    #region cave_buy_reset_count
    
	/// <summary>
	/// Passes no receive hook, so nothing is cached for this call and only the caller's callback is
	/// attached to the pack.
	/// </summary>
	public void Cave_Buy_Reset_Count(OnCallback callback, bool lockButton = true, object userData = null)
	{
		ListenPack pack = createListenPack(null, callback, userData);
        HttpRequestToServer(ACTION_CAVE_BUY_RESET_COUNT, null, RequestType.GET, pack, lockButton);
	}
    #endregion //cave_buy_reset_count 

    #region cave_current

    Cave_Current mCave_Current;

    public void Cave_Current(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnCave_Current, callback, userData);
        HttpRequestToServer(ACTION_CAVE_CURRENT, null, RequestType.GET, pack, lockButton);
    }

    /// <summary>
    /// After caching, schedules one timer per enemy key for the seconds left until that entry
    /// expires. Example: expired_at 1000 with a current UTC timestamp of 940 schedules 60.
    /// </summary>
    void OnCave_Current(DataPack pack)
    {
        mCave_Current = (Cave_Current)MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(Cave_Current));
        foreach (string key in mCave_Current.enemy_list.data_Dict.Keys)
        {
            Utility.ScheduleTimer(key, mCave_Current.enemy_list.GetData(key).expired_at - Utility.GetUtcTimestamp());
        }
    }

    public Cave_Current GetCave_Current()
    {
        return mCave_Current;
    }

    #endregion //cave_current 

    #region cave_fight_end

    Cave_Fight_End mCave_Fight_End;

    /// <summary>
    /// is_win is sent as an int under the "is_win" key in the encrypted POST body.
    /// </summary>
    public void Cave_Fight_End(int is_win, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnCave_Fight_End, callback, userData);
        Dictionary<string, object> m_data = new Dictionary<string, object>();

        m_data.Add("is_win", is_win);

        HttpRequestToServer(ACTION_CAVE_FIGHT_END, m_data, RequestType.POST, pack, lockButton);
    }

    void OnCave_Fight_End(DataPack pack)
    {
        mCave_Fight_End = (Cave_Fight_End)MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(Cave_Fight_End));
    }

    public Cave_Fight_End GetCave_Fight_End()
    {
        return mCave_Fight_End;
    }

    #endregion //cave_fight_end 

    #region cave_fight_start

    Cave_Fight_Start mCave_Fight_Start;

    public void Cave_Fight_Start(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnCave_Fight_Start, callback, userData);
        HttpRequestToServer(ACTION_CAVE_FIGHT_START, null, RequestType.GET, pack, lockButton);
    }

    void OnCave_Fight_Start(DataPack pack)
    {
        mCave_Fight_Start = (Cave_Fight_Start)MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(Cave_Fight_Start));
    }

    public Cave_Fight_Start GetCave_Fight_Start()
    {
        return mCave_Fight_Start;
    }

    #endregion //cave_fight_start 

    #region cave_reset

    /// <summary>
    /// Like Cave_Buy_Reset_Count, this call has no receive hook and caches no result.
    /// </summary>
    public void Cave_Reset(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        HttpRequestToServer(ACTION_CAVE_RESET, null, RequestType.GET, pack, lockButton);
    }
    #endregion //cave_reset 

    #region cave_special_fight_start
    
    Cave_Special_Fight_Start mCave_Special_Fight_Start;

    /// <summary>
    /// cave_id is sent as an int in the encrypted POST body.
    /// </summary>
    public void Cave_Special_Fight_Start(int cave_id, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnCave_Special_Fight_Start, callback, userData);
        Dictionary<string, object> m_data = new Dictionary<string, object>();

        m_data.Add("cave_id", cave_id);

        HttpRequestToServer(ACTION_CAVE_SPECIAL_FIGHT_START, m_data, RequestType.POST, pack, lockButton);
    }

    void OnCave_Special_Fight_Start(DataPack pack)
    {
        mCave_Special_Fight_Start = (Cave_Special_Fight_Start)MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(Cave_Special_Fight_Start));
    }

    public Cave_Special_Fight_Start GetCave_Special_Fight_Start()
    {
        return mCave_Special_Fight_Start;
    }

    #endregion //cave_special_fight_start 

    #region cave_sweep

    Cave_Sweep mCave_Sweep;

    public void Cave_Sweep(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnCave_Sweep, callback, userData);
        HttpRequestToServer(ACTION_CAVE_SWEEP, null, RequestType.GET, pack, lockButton);
    }

    void OnCave_Sweep(DataPack pack)
    {
        mCave_Sweep = (Cave_Sweep)MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(Cave_Sweep));
    }

    public Cave_Sweep GetCave_Sweep()
    {
        return mCave_Sweep;
    }

    #endregion //cave_sweep 

    #region convert_editor_data

    /// <summary>
    /// No receive hook, so the response is not cached here.
    /// </summary>
    public void Convert_Editor_Data(OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(null, callback, userData);
        HttpRequestToServer(ACTION_CONVERT_EDITOR_DATA, null, RequestType.GET, pack, lockButton);
    }
    #endregion //convert_editor_data 

    #region dungeon_fight_start

    Dungeon_Fight_Start mDungeon_Fight_Start;

    /// <summary>
    /// Both values are posted as ints under the "type" and "difficult" keys.
    /// </summary>
    public void Dungeon_Fight_Start(int type, int difficult, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnDungeon_Fight_Start, callback, userData);
        Dictionary<string, object> m_data = new Dictionary<string, object>();

        m_data.Add("type", type);
        m_data.Add("difficult", difficult);

        HttpRequestToServer(ACTION_DUNGEON_FIGHT_START, m_data, RequestType.POST, pack, lockButton);
    }

    void OnDungeon_Fight_Start(DataPack pack)
    {
        mDungeon_Fight_Start = (Dungeon_Fight_Start)MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(Dungeon_Fight_Start));
    }

    public Dungeon_Fight_Start GetDungeon_Fight_Start()
    {
        return mDungeon_Fight_Start;
    }

    #endregion //dungeon_fight_start 

    #region dungeon_fight_victory

    Dungeon_Fight_Victory mDungeon_Fight_Victory;

    /// <summary>
    /// star is posted as an int under the "star" key.
    /// </summary>
    public void Dungeon_Fight_Victory(int star,OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnDungeon_Fight_Victory, callback, userData);
        Dictionary<string, object> m_data = new Dictionary<string, object>();

        m_data.Add("star", star);

        HttpRequestToServer(ACTION_DUNGEON_FIGHT_VICTORY, m_data, RequestType.POST, pack, lockButton);
    }

    void OnDungeon_Fight_Victory(DataPack pack)
    {
        mDungeon_Fight_Victory = (Dungeon_Fight_Victory)MonoBehaviourSingleton<ApiGenerator>.Instance.JSONPopulate(pack.apiText, typeof(Dungeon_Fight_Victory));
    }

    public Dungeon_Fight_Victory GetDungeon_Fight_Victory()
    {
        return mDungeon_Fight_Victory;
    }

    #endregion //dungeon_fight_victory 

    #region dungeon_list

    Dungeon_List mDungeon_List;

    /// <summary>
    /// Posts type as an int and registers OnDungeon_List as the receive hook.
    /// </summary>
    public void Dungeon_List(int type, OnCallback callback, bool lockButton = true, object userData = null)
    {
        ListenPack pack = createListenPack(OnDungeon_List, callback, userData);
        Dictionary<string, object> m_data = new Dictionary<string, object>();

        m_data.Add("type", type);

        HttpRequestToServer(ACTION_DUNGEON_LIST, m_data, RequestType.POST, pack, lockButton);
    }
    #endregion //dungeon_list 

    #region dungeon_sweep

    Dungeon_Sweep mDungeon_Sweep;

    #endregion //dungeon_sweep 

    #region editor_data

    /// <summary>
    /// Editor data is held in the Master_Data type, the same type as mMaster_Data.
    /// </summary>
    Master_Data mEditor_Data;

    #endregion //editor_data 

    #region event_check_activity_event

    Event_Check_Activity_Event mEvent_Check_Activity_Event;

    #endregion //event_check_activity_event 

    #region event_dau_reclaim

    Event_Dau_Reclaim mEvent_Dau_Reclaim;

    #endregion //event_dau_reclaim 

    #region event_dau_sign_in

    Event_Dau_Sign_In mEvent_Dau_Sign_In;

    #endregion //event_dau_sign_in 

    #region event_exchange_receive

    Event_Exchange_Receive mEvent_Exchange_Receive;

    #endregion //event_exchange_receive 

    #region event_first_reward_list

    Event_First_Reward_List mEvent_First_Reward_List;

    #endregion //event_first_reward_list 

    #region event_first_transaction

    Event_First_Transaction mEvent_First_Transaction;

    #endregion //event_first_transaction 

    #region event_first_transaction_receive

    Event_First_Transaction_Receive mEvent_First_Transaction_Receive;

    #endregion //event_first_transaction_receive 

    #region event_get_activity_list

    Event_Get_Activity_List mEvent_Get_Activity_List;

    #endregion //event_get_activity_list 

    #region event_get_cost_reward_list

    Event_Get_Cost_Reward_List mEvent_Get_Cost_Reward_List;

    #endregion //event_get_cost_reward_list 

    #region event_get_dau_reward_list

    Event_Get_Dau_Reward_List mEvent_Get_Dau_Reward_List;

    #endregion //event_get_dau_reward_list 

    #region event_get_exchange_list

    Event_Get_Exchange_List mEvent_Get_Exchange_List;

    #endregion //event_get_exchange_list 

    #region event_get_grand_total_comsume_reward_list

    Event_Get_Grand_Total_Comsume_Reward_List mEvent_Get_Grand_Total_Comsume_Reward_List;

    #endregion //event_get_grand_total_comsume_reward_list 

    #region event_get_grand_total_cost_reward_list

    Event_Get_Grand_Total_Cost_Reward_List mEvent_Get_Grand_Total_Cost_Reward_List;

    #endregion //event_get_grand_total_cost_reward_list 

    #region event_get_iap_list

    Event_Get_Iap_List mEvent_Get_Iap_List;

    #endregion //event_get_iap_list 

    #region event_get_shop_sale_list

    Event_Get_Shop_Sale_List mEvent_Get_Shop_Sale_List;

    #endregion //event_get_shop_sale_list 

    #region event_get_sign_in_form

    Event_Get_Sign_In_Form mEvent_Get_Sign_In_Form;

    #endregion //event_get_sign_in_form 

    #region event_get_sign_in_reward

    Event_Get_Sign_In_Reward mEvent_Get_Sign_In_Reward;

    #endregion //event_get_sign_in_reward 

    #region event_get_turntable_data

    Event_Get_Turntable_Data mEvent_Get_Turntable_Data;

    #endregion //event_get_turntable_data 

    #region event_get_turntable_list

    Event_Get_Turntable_List mEvent_Get_Turntable_List;

    #endregion //event_get_turntable_list 

    #region event_grand_total_comsume_receive

    Event_Grand_Total_Comsume_Receive mEvent_Grand_Total_Comsume_Receive;

    #endregion //event_grand_total_comsume_receive 

    #region event_grand_total_cost_receive

    Event_Grand_Total_Cost_Receive mEvent_Grand_Total_Cost_Receive;

    #endregion //event_grand_total_cost_receive 

    #region event_list_of_awards

    Event_List_Of_Awards mEvent_List_Of_Awards;

    #endregion //event_list_of_awards 

    #region event_shop_sale_receive

    Event_Shop_Sale_Receive mEvent_Shop_Sale_Receive;

    #endregion //event_shop_sale_receive 

    #region event_single_cost_receive

    Event_Single_Cost_Receive mEvent_Single_Cost_Receive;

    #endregion //event_single_cost_receive 

    #region event_turntable_list_receive

    Event_Turntable_List_Receive mEvent_Turntable_List_Receive;

    #endregion //event_turntable_list_receive 

    #region event_turntable_lottery

    Event_Turntable_Lottery mEvent_Turntable_Lottery;

    #endregion //event_turntable_lottery 

    #region explore_explore_receive_award

    Explore_Explore_Receive_Award mExplore_Explore_Receive_Award;

    #endregion //explore_explore_receive_award 

    #region explore_get_explore_list

    Explore_Get_Explore_List mExplore_Get_Explore_List;

    #endregion //explore_get_explore_list 

    #region friend_agree

    Friend_Agree mFriend_Agree;

    #endregion //friend_agree 

    #region friend_agree_all

    Friend_Agree_All mFriend_Agree_All;

    #endregion //friend_agree_all 

    #region friend_agree_list

    Friend_Agree_List mFriend_Agree_List;

    #endregion //friend_agree_list 

    #region friend_giftap_all

    Friend_Giftap_All mFriend_Giftap_All;

    #endregion //friend_giftap_all 

    #region friend_list

    Friend_List mFriend_List;

    #endregion //friend_list 

    #region friend_receiveap_all

    Friend_Receiveap_All mFriend_Receiveap_All;

    #endregion //friend_receiveap_all 

    #region friend_recommend_list

    Friend_Recommend_List mFriend_Recommend_List;

    #endregion //friend_recommend_list 

    #region friend_refresh_recommend

    Friend_Refresh_Recommend mFriend_Refresh_Recommend;

    #endregion //friend_refresh_recommend 

    #region friend_search

    Friend_Search mFriend_Search;


    #endregion //friend_search

    #region gacha_draw

    Gacha_Draw mGacha_Draw;

    #endregion //gacha_draw 

    #region gacha_list

    Gacha_List mGacha_List;

    #endregion //gacha_list 

    #region login

    Login mLogin;

    #endregion //login 

    #region mail_delete

    Mail_Delete mMail_Delete;

    #endregion //mail_delete 

    #region mail_detail

    Mail_Detail mMail_Detail;

    #endregion //mail_detail 

    #region mail_list

    Mail_List mMail_List;

    #endregion //mail_list 

    #region mail_receive

    Mail_Receive mMail_Receive;

    #endregion //mail_receive 

    #region mail_receiveall

    Mail_Receiveall mMail_Receiveall;

    #endregion //mail_receiveall 

    #region master_data

    Master_Data mMaster_Data;

    #endregion //master_data 

    #region master_version

    Master_Version mMaster_Version;

    #endregion //master_version 

    #region mission_complete

    Mission_Complete mMission_Complete;

    #endregion //mission_complete 

    #region mission_list

    Mission_List mMission_List;

    #endregion //mission_list 

    #region player_arena_mission_list

    Player_Arena_Mission_List mPlayer_Arena_Mission_List;

    #endregion //player_arena_mission_list 

    #region player_arena_ranking_list

    Player_Arena_Ranking_List mPlayer_Arena_Ranking_List;

    #endregion //player_arena_ranking_list 

    #region player_buy_ap

    Player_Buy_Ap mPlayer_Buy_Ap;

    #endregion //player_buy_ap 

    #region player_buy_gold

    Player_Buy_Gold mPlayer_Buy_Gold;

    #endregion //player_buy_gold 

    #region player_buy_quartz_list

    Player_Buy_Quartz_List mPlayer_Buy_Quartz_List;

    #endregion //player_buy_quartz_list 

    #region player_buy_quartz_order

    Player_Buy_Quartz_Order mPlayer_Buy_Quartz_Order;

    #endregion //player_buy_quartz_order 

    #region player_buy_quartz_result

    Player_Buy_Quartz_Result mPlayer_Buy_Quartz_Result;

    #endregion //player_buy_quartz_result 

    #region player_enter_stage

    Player_Enter_Stage mPlayer_Enter_Stage;

    #endregion //player_enter_stage 

    #region player_get_lng_list

    Player_Get_Lng_List mPlayer_Get_Lng_List;

    #endregion //player_get_lng_list 

    #region player_get_soul_list

    Player_Get_Soul_List mPlayer_Get_Soul_List;

    #endregion //player_get_soul_list 

    #region player_guardian

    Player_Guardian mPlayer_Guardian;

    #endregion //player_guardian 

    #region player_item

    Player_Item mPlayer_Item;

    #endregion //player_item 

    #region player_item_use

    Player_Item_Use mPlayer_Item_Use;

    #endregion //player_item_use 

    #region player_me

    Player_Me mPlayer_Me;

    #endregion //player_me 

    #region player_party

    Player_Party mPlayer_Party;

    #endregion //player_party 

    #region player_practice_query

    Player_Practice_Query mPlayer_Practice_Query;

    #endregion //player_practice_query 

    #region player_query_buy_ap

    Player_Query_Buy_Ap mPlayer_Query_Buy_Ap;

    #endregion //player_query_buy_ap 

    #region player_query_buy_gold

    Player_Query_Buy_Gold mPlayer_Query_Buy_Gold;

    #endregion //player_query_buy_gold 

    #region player_query_fate

    Player_Query_Fate mPlayer_Query_Fate;

    #endregion //player_query_fate 

    #region player_query_quartz

    Player_Query_Quartz mPlayer_Query_Quartz;

    #endregion //player_query_quartz 

    #region player_query_vip_pack

    Player_Query_Vip_Pack mPlayer_Query_Vip_Pack;

    #endregion //player_query_vip_pack 

    #region player_ranking_list

    Player_Ranking_List mPlayer_Ranking_List;

    #endregion //player_ranking_list 

    #region player_ranking_realtime_challengebuy

    Player_Ranking_Realtime_Challengebuy mPlayer_Ranking_Realtime_Challengebuy;

    #endregion //player_ranking_realtime_challengebuy 

    #region player_ranking_realtime_challengeresult

    Player_Ranking_Realtime_Challengeresult mPlayer_Ranking_Realtime_Challengeresult;

    #endregion //player_ranking_realtime_challengeresult 

    #region player_ranking_realtime_challengetarget

    Player_Ranking_Realtime_Challengetarget mPlayer_Ranking_Realtime_Challengetarget;

    #endregion //player_ranking_realtime_challengetarget 

    #region player_ranking_realtime_dojo

   Player_Ranking_Realtime_Dojo mPlayer_Ranking_Realtime_Dojo;

    #endregion //player_ranking_realtime_dojo 

    #region player_ranking_realtime_list

    Player_Ranking_Realtime_List mPlayer_Ranking_Realtime_List;

    #endregion //player_ranking_realtime_list 

    #region player_refresh_ranking_realtime_list

    Player_Refresh_Ranking_Realtime_List mPlayer_Refresh_Ranking_Realtime_List;

    #endregion //player_refresh_ranking_realtime_list 

    #region player_refresh_shop

    /// <summary>
    /// Refresh-shop results use the same Player_Shop_Info type as mPlayer_Shop_Info.
    /// </summary>
    Player_Shop_Info mPlayer_Refresh_Shop;

    #endregion //player_refresh_shop 

    #region player_shop_info

    Player_Shop_Info mPlayer_Shop_Info;

    #endregion //player_shop_info 

    #region player_stage

    Player_Stage mPlayer_Stage;

    #endregion //player_stage 

    #region player_stage_charge_sweep_count

    Player_Stage_Charge_Sweep_Count mPlayer_Stage_Charge_Sweep_Count;

    #endregion //player_stage_charge_sweep_count 

    #region player_stage_support

    Player_Stage_Support mPlayer_Stage_Support;

    #endregion //player_stage_support 

    #region player_stage_sweep

    Player_Stage_Sweep mPlayer_Stage_Sweep;

    #endregion //player_stage_sweep 

    #region player_stage_treasure_info

    Player_Stage_Treasure_Info mPlayer_Stage_Treasure_Info;

    #endregion //player_stage_treasure_info 

    #region player_stage_victory

    Player_Stage_Victory mPlayer_Stage_Victory;

    #endregion //player_stage_victory 

    #region player_unit

    Player_Unit mPlayer_Unit;

    #endregion //player_unit 

    #region player_unit_intimacy_batch_up

    Player_Unit_Intimacy_Batch_Up mPlayer_Unit_Intimacy_Batch_Up;

    #endregion //player_unit_intimacy_batch_up 

    #region player_unit_intimacy_up

    Player_Unit_Intimacy_Up mPlayer_Unit_Intimacy_Up;

    #endregion //player_unit_intimacy_up 

    #region player_user_info

    Player_User_Info mPlayer_User_Info;

    #endregion //player_user_info

    #region player_user_teaminfo

    Player_User_Teaminfo mPlayer_User_Teaminfo;

    #endregion //player_user_teaminfo 

    #region player_vip_status

    Player_Vip_Status mPlayer_Vip_Status;

    #endregion //player_vip_status

    #region server_list

    Server_List mServer_List;

    #endregion //server_list 

    #region story_list

    Story_List mStory_List;

    #endregion //story_list 

    #region system_corps_application_query

    System_Corps_Application_Query mSystem_Corps_Application_Query;

    #endregion //system_corps_application_query 

    #region system_corps_get_message

    System_Corps_Get_Message mSystem_Corps_Get_Message;

    #endregion //system_corps_get_message 

    #region system_corps_query

    System_Corps_Query mSystem_Corps_Query;

    #endregion //system_corps_query 

    #region system_corps_query_member

    System_Corps_Query_Member mSystem_Corps_Query_Member;

    #endregion //system_corps_query_member 

    #region system_get_banner

    System_Get_Banner mSystem_Get_Banner;

    #endregion //system_get_banner 

    #region system_get_marquee

    System_Get_Marquee mSystem_Get_Marquee;

    #endregion //system_get_marquee 

    #region system_get_setting

    System_Get_Setting mSystem_Get_Setting;

    #endregion //system_get_setting 

    #region system_receive_systemreward

    System_Receive_Systemreward mSystem_Receive_Systemreward;

    #endregion //system_receive_systemreward 

    #region trans_data

    Trans_Data mTrans_Data;

    #endregion //trans_data 


    #region AESCrypto
    string m_PlatformID;
    string m_Token;

    /// <summary>
    /// Joins DOMAIN, BASE and the action with slashes, so an action string s becomes DOMAIN/BASE/s.
    /// </summary>
    string GenerateURL(string action)
    {
        return DOMAIN + "/" + BASE + "/" + action;
    }


    
    /// <summary>
    /// Encrypts UTF-8 text with Rijndael using the library defaults: 128-bit block, CBC mode and
    /// PKCS7 padding. The key and IV strings are each replaced by their 16-byte MD5 hash, so
    /// strings of any length give a 128-bit key and IV, and the receiving side has to derive them
    /// the same way. The ciphertext is returned as Base64 so it can travel as text.
    /// </summary>
    private string AESEncrypt(string string_secretContent, string key, string iv)
    {
        byte[] secretContent = Encoding.UTF8.GetBytes(string_secretContent);
        byte[] a_key = Encoding.UTF8.GetBytes(key);
        byte[] a_iv = Encoding.UTF8.GetBytes(iv);

        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] keyToBytesByMD5 = md5.ComputeHash(a_key);
        byte[] ivTBytesByMD5 = md5.ComputeHash(a_iv);

        RijndaelManaged mCrypto = new RijndaelManaged();
        ICryptoTransform encryptor = mCrypto.CreateEncryptor(keyToBytesByMD5, ivTBytesByMD5);               
        byte[] byDataEncrypt = encryptor.TransformFinalBlock(secretContent, 0, secretContent.Length);        
        return Convert.ToBase64String(byDataEncrypt);

    }

    /// <summary>
    /// Reverses AESEncrypt: it Base64-decodes the text, derives the same MD5 key and IV, decrypts
    /// and reads the bytes as UTF-8. Any failure, such as input that is not Base64 or padding that
    /// does not check out, is absorbed by the catch and yields an empty string.
    /// </summary>
    private string AESDecrypt(string ciphertext, string key, string iv)
    {
        try
        {
            byte[] ciphertextBytes = Convert.FromBase64String(ciphertext);
            byte[] keyBytes = Encoding.UTF8.GetBytes(key);
            byte[] ivBytes = Encoding.UTF8.GetBytes(iv);

            MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
            byte[] keyToBytesByMD5 = md5.ComputeHash(keyBytes);
            byte[] ivTBytesByMD5 = md5.ComputeHash(ivBytes);

            RijndaelManaged mCrypto = new RijndaelManaged();
            ICryptoTransform decryptor = mCrypto.CreateDecryptor(keyToBytesByMD5, ivTBytesByMD5);
            byte[] byDataDecrypt = decryptor.TransformFinalBlock(ciphertextBytes, 0, ciphertextBytes.Length);
            string finaltext = Encoding.UTF8.GetString(byDataDecrypt);
            return finaltext;
        }
        catch
        { }
        return string.Empty;

    }

    #endregion


    /// <summary>
    /// Stores the session sent as the session_key header. It affects only requests whose coroutine
    /// starts after this call.
    /// </summary>
    public void SetSession(string session)
    {
        session_Key = session;
    }

    /// <summary>
    /// Stored for the master_version header on later requests.
    /// </summary>
    public void SetMasterVersion(string masterVersion)
    {
        master_Version = masterVersion;
    }

    /// <summary>
    /// Stored for the trans_version header on later requests.
    /// </summary>
    public void SetTransVersion(string transVersion)
    {
        trans_Version = transVersion;
    }

    /// <summary>
    /// Stored for the ab_version header on later requests.
    /// </summary>
    public void SetAssetBundleVersion(int assetbundleVersion)
    {
        assetbunde_version = assetbundleVersion;
    }

    /// <summary>
    /// Records a deferred request's key. Its position fixes the order in which results are
    /// delivered.
    /// </summary>
    void SetQueue(string key)
    {
        m_QueueKey.Enqueue(key);
    }

    /// <summary>
    /// Records the deferred send action, with the second QueueInfo argument left null.
    /// </summary>
    void SetActionQueue(UnityAction action)
    {
        m_QueueInfo.Enqueue(new QueueInfo(action, null));
    }

    /// <summary>
    /// Waits until every deferred request has stored its handler, which is when the handler count
    /// equals the key count, and only then starts delivery. With three deferred calls, delivery
    /// begins once the last reply arrives, whichever request it belongs to. With nothing deferred
    /// both counts are 0, so NextQueue runs at once and just resets the batch state.
    /// </summary>
    IEnumerator CheckQueue()
    {
        yield return new WaitUntil(() => m_QueueDict.Count == m_QueueKey.Count);

        NextQueue();
    }
    /// <summary>
    /// Runs the deferred send actions in order, recursing until the queue is empty. Each action
    /// starts its coroutine, which runs up to its first yield before the next action starts.
    /// CheckQueue is started once, after the last action.
    /// </summary>
    void NextActionQueue()
    {
        if(m_QueueInfo.Count > 0)
        {
            m_CurrentQueueInfo = m_QueueInfo.Dequeue();
            m_CurrentQueueInfo.action();
            NextActionQueue();
        }
        else
        {
            StartCoroutine(CheckQueue());
        }

    }

    /// <summary>
    /// Delivers stored results in the order the requests were made, not the order their replies
    /// arrived, and removes each handler after it runs. When no keys are left, it resets the
    /// counter, input lock and progress tracking, which ends the deferred batch.
    /// </summary>
    void NextQueue()
    {
        if (m_QueueKey.Count > 0)
        {
            m_CurrentQueueKey = m_QueueKey.Dequeue();
            // A handler may itself make new API calls. Because m_Start is already false, those
            // calls are sent directly and do not join this batch.
            m_QueueDict[m_CurrentQueueKey]();
            m_QueueDict.Remove(m_CurrentQueueKey);
            NextQueue();
        }
        else
        {
            // Resetting the counter means the next batch's keys start again at suffix 1.
            m_RequestCount = 0;
            m_IsQuerying = false;
            m_Progress = 0f;
            m_ProgressDict.Clear();
        }
    }
}
