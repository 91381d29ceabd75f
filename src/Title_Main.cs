/*
 * Runs the title screen and the whole path to login. Showing the panel plays the intro animation,
 * which ends by starting third-party auth with up to five attempts. On success, StartUp requests
 * the master version and server list. OnServer_List then chains master-data and translation-data
 * checks, each downloading or loading locally, and finally reaches SetServerInfo. SetServerInfo
 * picks the target server and enables the touch button. Touching logs in, creating a player first
 * when login returns 601, then loads the Menu scene; m_TargetServer and m_CanClick carry state
 * across these callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using ElneRo;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using static APIClass.Server_List;

public class Title_Main : GamePanel 
{
    public Transform      mask_Transform;
    public Transform      logo_Transform;

    public RectTransform  cloud_Rect;
    public RectTransform  temple_Rect;
    public RectTransform  torii_Rect;

    public GameObject     templeWave_Obj;
    public GameObject     templeNormal_Obj;
    public GameObject     pillarWave_Obj;
    public GameObject     pillarNormal_Obj;

    public GameObject     loading_Obj;

    public GameObject     info_Obj;

    public GameObject     buttons_Obj;
    public GameObject     serverButton_Obj;
    public GameObject     touchButton_Obj;
    public GameObject     newsButton_Obj;
    public GameObject     accountButton_Obj;
    public GameObject creating_Obj;
    public Text       creating_Text;
    private Sequence TextSequence;
    public Text loading_Text;

    /// <summary>
    /// While true, Update redraws the progress bar every frame. It is set before a master or
    /// translation download and cleared when that download succeeds.
    /// </summary>
    private bool   m_IsUpdating;
    /// <summary>
    /// Set once player creation succeeds; it stops CreatingAnimation from scheduling itself again.
    /// </summary>
    private bool   m_IsCreated;
    /// <summary>
    /// Guards touch-to-login against repeat taps. It is set back to true when a login attempt
    /// fails.
    /// </summary>
    private bool   m_CanClick = true;
    /// <summary>
    /// Server key used for login and player creation. SetServerInfo sets it from the last-login
    /// data, and UpdateServerInfo overwrites it when a server is picked.
    /// </summary>
    private string m_TargetServer;
    /// <summary>
    /// Dot counter for the creating text, cycling 0 to 3.
    /// </summary>
    private int    count;

    /// <summary>
    /// Seconds for the cloud, temple and torii moves in the intro, which also sets the length of
    /// the first joined group.
    /// </summary>
    private float m_Duration = 3.0f;

    void Start()
    {
        // The touch button is not wired here. In clears its handler, and only SetServerInfo
        // assigns it, once all data is ready.
        EventListener.Get(serverButton_Obj)     .onClick = OnClick;
        EventListener.Get(newsButton_Obj)       .onClick = OnClick;
        EventListener.Get(accountButton_Obj)    .onClick = OnClick;
        m_CanClick = true;
    }

    void Update()
    {
        if (m_IsUpdating)
        {
            Loading();
        }
    }

    #region Panel
    public override void In()
    {
        if (ObscuredPrefs.HasKey("BGM"))
        {
            MonoBehaviourSingleton<AudioManager>.Instance.EnableBGM(ObscuredPrefs.GetBool("BGM"));
        }

        if (ObscuredPrefs.HasKey("Effect"))
        {
            MonoBehaviourSingleton<AudioManager>.Instance.EnableEffect(ObscuredPrefs.GetBool("Effect"));
        }

        // Removing the handler keeps a touch from starting login before the server list and data
        // checks have run.
        EventListener.Get(touchButton_Obj).onClick = null;
        base     .In();
    }

    protected override void OnIn()
    {
        API.Init();
        MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("login_bgm_Loop", true);
        // Kill(true) completes any leftover creating-dots sequence before killing it.
        TextSequence.Kill(true); 
        TitleAnimation();
        API.EventLog("GAME_START");
    }

    protected override void OnOut()
    {
        MonoBehaviourSingleton<PanelManager>.Instance.RemovePanel(ENUM.GamePanelType.Title);
    }
    #endregion
    #region Loading
    void Loading()
    {
        loading_Obj.SetActive(true);

        // Both components are looked up by path on every frame that loading is active.
        Text      percentage_Text = Utility.GetComponent<Text>     (loading_Obj, "Info/Texts/Percentage_Text");
        RectTransform maskImage_Rect  = Utility.GetComponent<RectTransform>(loading_Obj, "Mask/Mask_Image");

        float  progress = MonoBehaviourSingleton<GameAPI>.Instance.Progress;

        // Progress is treated as a 0–1 fraction. For example, 0.42 gives "42%" and a bar 0.42 ×
        // 1470 = 617.4 wide and 35 high.
        percentage_Text.text   = Mathf.RoundToInt(progress * 100) + "%";
        maskImage_Rect.sizeDelta = new Vector2(progress * 1470, 35);
    }
    #endregion

    private void TitleAnimation()
    {
        // One local is shared by both fades. The mask fade drives it 1 → 0 over 1 s, so the logo
        // fade later starts from 0 and rises to 1 in 0.25 s.
        float fadeValue = 1;

        // Timeline: the first group lasts m_Duration (3 s), with the 1 s mask fade joined to the
        // moves. It is followed by a 0.25 s wait, the switch to the wave objects, another 0.25 s
        // wait and the 0.25 s logo fade. Galletec therefore starts about 3.75 s in.
        Sequence titleSeq = DOTween.Sequence()
                                      .PrependCallback(() =>
                                       {
                                           templeWave_Obj.SetActive(false);
                                           templeNormal_Obj.SetActive(true);
                                           pillarWave_Obj.SetActive(false);
                                           pillarNormal_Obj.SetActive(true);
                                       })
                                      .Append(DOTween.To(() => fadeValue, x => fadeValue = x, 0f, 1)
                                                     .OnUpdate(()=>{ Utility.SetAlpha(mask_Transform, fadeValue); }))
                                      .Join(cloud_Rect.DOAnchorPosY(131f, m_Duration)    .SetEase(Ease.OutExpo))
                                      .Join(temple_Rect.DOAnchorPosY(375f, m_Duration) .SetEase(Ease.OutExpo))
                                      .Join(temple_Rect.DOScale(new Vector3(0.33f, 0.33f,1f), m_Duration).SetEase(Ease.OutExpo))
                                      .Join(torii_Rect.DOAnchorPosY(65.5f, m_Duration)  .SetEase(Ease.OutExpo))
                                      .Join(torii_Rect.DOScale(new Vector3(1f, 1f, 1f), m_Duration). SetEase(Ease.OutExpo))
                                      .AppendInterval(0.25f)
                                      .AppendCallback(() =>
                                      {
                                          templeWave_Obj.SetActive(true);
                                          templeNormal_Obj.SetActive(false);
                                          pillarWave_Obj.SetActive(true);
                                          pillarNormal_Obj.SetActive(false);
                                      })
                                      .AppendInterval(0.25f)
                                      .Append(DOTween.To(() => fadeValue, x => fadeValue = x, 1f, 0.25f)
                                                     .OnUpdate(()=>{ Utility.SetAlpha(logo_Transform, fadeValue); }))
                                      .AppendCallback(()=>{ Galletec(); });
    }

    /// <summary>
    /// Each 0.25 s pass adds a dot until three are shown; the fourth pass resets to the base text.
    /// One cycle therefore lasts 1 s. It keeps rescheduling itself until m_IsCreated is true.
    /// </summary>
    void CreatingAnimation()
    {
        if(!m_IsCreated)
        {
            TextSequence = DOTween.Sequence()
                                    .AppendCallback(() =>
                                    {
                                        if(count < 3)
                                        {
                                            count++;
                                            creating_Text.text += ".";
                                        }
                                        else
                                        {
                                            count = 0;
                                            creating_Text.text = Localization.GetString("015000060");
                                        }
                                    })
                                    .AppendInterval(0.25f)
                                    .AppendCallback(()=>{ CreatingAnimation(); });
        }
    }

    /// <summary>
    /// The attempt number is passed through as user data so the callback knows how many tries have
    /// been made.
    /// </summary>
    void Galletec(int count = 0)
    {
        MonoBehaviourSingleton<API>.Instance.GalleTecAuth("cht", OnGalleTecAuth, count);
    }

    void OnGalleTecAuth(bool isSuccess, object userData)
    {
        int count = Utility.LoadInt(userData);

        if (isSuccess)
        {
            API.UserInfo userInfo = MonoBehaviourSingleton<API>.Instance.GetUserInfo();

            MonoBehaviourSingleton<GameAPI>.Instance.SetPlatformID(userInfo.uid);
            MonoBehaviourSingleton<GameAPI>.Instance.SetToken(userInfo.token);
            StartUp();
        }
        else
        {
            // Attempts run with counts 0 through 4, 2 s apart. A failure on the count-4 call
            // raises count to 5, which shows the restart message instead, so auth is tried five
            // times in all.
            count++;
            if (count < 5)
            {
                Sequence seq = DOTween.Sequence()
                                      .AppendInterval(2.0f)
                                      .AppendCallback(() =>
                                       {
                                           Galletec(count);
                                       });
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage("System Info", "Login is error,please restart", MessageType.RestartGame);
            }
        }
    }

    void StartUp()
    {
        // Master_Version has no callback of its own. The chain continues from OnServer_List, and
        // CheckMasterData reads GetMaster_Version, so the version result is expected to be present
        // when the server-list callback runs.
        MonoBehaviourSingleton<GameAPI>.Instance.SetStart();
        MonoBehaviourSingleton<GameAPI>.Instance.Master_Version();
        MonoBehaviourSingleton<GameAPI>.Instance.Server_List(OnServer_List,true);
        MonoBehaviourSingleton<GameAPI>.Instance.Execute();
    }

    /// <summary>
    /// 檢查Master資料
    /// </summary>
    void CheckMasterData()
    {
        // StringCheck returning false counts as no stored version, so a first run always
        // downloads.
        string currVersion = ObscuredPrefs.GetString("Master_Version", string.Empty);
        string MasterVersion = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().master_version; 
        MonoBehaviourSingleton<GameAPI>.Instance.SetMasterVersion(MasterVersion);
        // An empty or different stored version triggers a download. The new version is saved
        // only after the download succeeds.
        if (Utility.StringCheck(currVersion) == false || currVersion != MasterVersion)
        {
            m_IsUpdating = true;
            MonoBehaviourSingleton<GameAPI>.Instance.Master_Data(OnMaster_Data,true);
        }

        else
        {
            // When the version matches, the local-loading text is shown, and after 0.5 s the
            // cached master data is loaded before the translation check runs.
            DOTween.Sequence()
                   .PrependCallback(() =>
                    {
                        loading_Text.text = "讀取本地資源中...";
                        loading_Text.gameObject.SetActive(true);
                    })
                   .AppendInterval(0.5f)
                   .AppendCallback(() =>
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.LoadMaster_Data();
                        CheckTransData();
                    });
        }
    }
    void CheckTransData()
    {
        string currVersion = ObscuredPrefs.GetString("Trans_Version", string.Empty);
        string TransVersion = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().trans_version;
        MonoBehaviourSingleton<GameAPI>.Instance.SetTransVersion(TransVersion);
        // Same rule as the master-data check. The stored version is written after Trans_Data
        // reports success.
        if (Utility.StringCheck(currVersion) == false || currVersion != TransVersion)
        {
            m_IsUpdating = true;
            MonoBehaviourSingleton<GameAPI>.Instance.Trans_Data(OnTrans_Data,true);
        }
        else
        {
            // Matching translation version: cached translations are loaded and the flow goes
            // straight to SetServerInfo.
            MonoBehaviourSingleton<GameAPI>.Instance.LoadTrans_Data();
            SetServerInfo();
        }
    }

    /// <summary>
    /// 設置伺服器資訊 
    /// </summary>
    void SetServerInfo()
    {
        // Base text for the creating animation, so the dots later append to a known string.
        creating_Text.text = Localization.GetString("015000060");

        loading_Text   .gameObject.SetActive(false);
        loading_Obj    .            SetActive(false);

        info_Obj       .            SetActive(true);
        buttons_Obj    .            SetActive(true);
         
        // Only the first key enumerated from the last-login dictionary is used. With no usable
        // key, it falls back to "S1".
        string lastLoginServerKey = string.Empty;
        foreach (string key in MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_last_login.data_Dict.Keys)
        {
            lastLoginServerKey = key;
            break;
        }

        if (!Utility.StringCheck(lastLoginServerKey))
        {
            lastLoginServerKey = "S1";
        }

        // server_name is a localization key; it is translated when the label is built below.
        string serverName = MonoBehaviourSingleton<GameAPI>.Instance.GetServer_List().server_list_data.GetData(lastLoginServerKey).server_name;

        m_TargetServer = lastLoginServerKey;

        Text serverInfo_Text   = Utility.GetComponent<Text>(info_Obj,    "Server_Button/Texts/Server_Text");
        Text touch_Text        = Utility.GetComponent<Text>(info_Obj,    "Server_Button/Texts/Touch_Text");
        Text news_Text         = Utility.GetComponent<Text>(buttons_Obj, "News_Button/News_Text");
        Text account_Text      = Utility.GetComponent<Text>(buttons_Obj, "Account_Button/Account_Text");

        serverInfo_Text.text   = lastLoginServerKey + " " + Localization.GetString(serverName);
        touch_Text.text        = Localization.GetString("017000010");
        news_Text.text         = Localization.GetString("017000012");
        account_Text.text      = Localization.GetString("017000013");

        // Login by touch becomes possible only from this point.
        EventListener.Get(touchButton_Obj).onClick = OnClick; 
    }

    /// <summary>
    /// 更新伺服器資訊
    /// </summary>
    public void UpdateServerInfo(string _pickServerNum, string _pickServerName)
    {
        // Called from a server entry's click. The name arrives already localized, so it is shown
        // as given, and the picked number becomes the login target.
        Text serverInfo_Text = Utility.GetComponent<Text>(info_Obj, "Server_Button/Texts/Server_Text"); 
        serverInfo_Text.text = _pickServerNum + " " + _pickServerName;

        m_TargetServer       = _pickServerNum;
    }

    #region Callback
    /// <summary>
    /// Only success continues to the master-data check.
    /// </summary>
    void OnServer_List(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            CheckMasterData();
        }
    }

    void OnMaster_Data(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The new version is saved only here, so a failed download leaves the old or empty
            // value and the next run downloads again.
            ObscuredPrefs.SetString("Master_Version", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().master_version);
            m_IsUpdating = false; 
            CheckTransData(); 
        }
    }

    void OnTrans_Data(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            ObscuredPrefs.SetString("Trans_Version", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().trans_version);
            m_IsUpdating = false;
            SetServerInfo();
        }
    }
     

    /// <summary>
    /// Success stores the server id and loads Menu. Error 601 starts player creation: it scales
    /// creating_Obj to full over 0.25 s, runs the dots, logs "0" and calls Player_Create, leaving
    /// m_CanClick false meanwhile. Other errors re-enable touch.
    /// </summary>
    void OnLogin(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_sh_ga04");
            MonoBehaviourSingleton<DataManager>.Instance.NowLoginServerId = m_TargetServer;
            MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("Menu");
        }
        else if (errorCode == 601)
        {
            creating_Obj.transform.DOScale(Vector3.one, 0.25f);
            CreatingAnimation();
            API.EventLog("ROLE_CREATE",new []{ "0" });
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Create(m_TargetServer,OnPlayer_Create,true);
        }
        else
        {
            m_CanClick = true;
        }
    }
    /// <summary>
    /// Success logs "2" and logs in again to the same server, so control returns to OnLogin.
    /// Setting m_IsCreated stops the dots on their next pass. Failure shows the error code's
    /// localized text and re-enables touch.
    /// </summary>
    void OnPlayer_Create(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            API.UserInfo userInfo = MonoBehaviourSingleton<API>.Instance.GetUserInfo();
            MonoBehaviourSingleton<API>.Instance.SetToolListInfo(userInfo.uid, m_TargetServer);
            API.EventLog("ROLE_CREATE",new []{ "2" });
            MonoBehaviourSingleton<GameAPI>.Instance.Login(m_TargetServer, OnLogin, true);
            m_IsCreated = true;
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString(errorCode.ToString()), 1.0f);
            m_CanClick = true;
        }
    }
    #endregion
    #region UI Event
    /// <summary>
    /// The touch branch clears m_CanClick before calling Login, so further taps are ignored until a
    /// failure callback sets it back. The server button opens the ChoiceServer popup, whose entries
    /// call UpdateServerInfo.
    /// </summary>
    void OnClick(GameObject obj)
    {
        if (obj == touchButton_Obj && m_CanClick)
        {
            m_CanClick = false;
            MonoBehaviourSingleton<API>.Instance.SetToolListInfo(MonoBehaviourSingleton<GameAPI>.Instance.PlatformID, m_TargetServer);
            MonoBehaviourSingleton<GameAPI>.Instance.Login(m_TargetServer, OnLogin, true);
        }

        else if (obj == serverButton_Obj)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.ChoiceServer);
        }
        
        else if (obj == newsButton_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.News);
        }

        else if (obj == accountButton_Obj)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<API>.Instance.AccountSwitchAndBind(OnAccountSwitchAndBind);
        }
    }

    /// <summary>
    /// Only the "Switch" and "Binding" types choose a message key. Success shows a restart-game
    /// message, and failure shows a confirm message with a fixed key.
    /// </summary>
    void OnAccountSwitchAndBind(bool isSuccess, object userData)
    {
        API.SwitchAndBindInfo switchAndBindInfo = MonoBehaviourSingleton<API>.Instance.GetSwitchAndBindInfo();

        if (isSuccess)
        {
            string tempId = string.Empty;
            switch (switchAndBindInfo.type)
            {
                case "Switch":
                {
                    tempId = "015000048";
                    break;
                }
                case "Binding":
                {
                    tempId = "015000061";
                    break;
                }
            }

            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"),
                                                                            Localization.GetString(tempId),
                                                                            MessageType.RestartGame);
        }
        else
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(Localization.GetString("016000012"),
                                                                            Localization.GetString("015000049"),
                                                                            MessageType.Confirm);
        }
    }
    #endregion
}
