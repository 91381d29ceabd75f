/*
 * Runs an editor test panel that logs a test account in, syncs server data, and then edits a local
 * test party and stage before starting gameplay. The login button starts a chain of GameAPI
 * callbacks: Ab_Version, then Server_List, then CheckMasterData and CheckTransData (each either
 * downloads or loads local data), then Login, then the player requests, and finally
 * OnPlayer_Guardian, which reveals the update panel. The update and skip-update buttons then fetch
 * data and call SetCharacter, which fills the character frames. State is shared through
 * PlayerPrefs keys TESTID and StageID, ObscuredPrefs keys Master_Version and Trans_Version, and
 * m_Index, the selected frame.
 */
using ElneRo;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class Popup_EditorTest : GamePanel
{
    #region Variable
    /// <summary>
    /// Frame i shows the party character stored under the string key i.ToString(), and m_Index
    /// indexes into this array.
    /// </summary>
    public CharacterFrameLR[] character_Frames;

    public EditorTest_Info infoTest;
    public EditorTest_Guardian guardianTest;
    public EditorTest_Story storyTest;

    public GameObject main_Obj;
    public GameObject top_Obj;
    public GameObject player_Obj;
    public GameObject start_Obj;
    public GameObject reset_Obj;
    public GameObject mainUpdate_Obj;
    public GameObject update_Obj;
    public GameObject skipUpdate_Obj;
    public GameObject login_Obj;
    public GameObject guardian_Obj;
    public GameObject story_Obj;
    public GameObject login_Button;
    public GameObject delete_Button;

    public InputField id_Field;
    public InputField mapID_Field;

    public WebViewObject webView_Obj;

    /// <summary>
    /// True when main_Obj is inactive; Hide and Show toggle the same object, so this reflects their
    /// last call.
    /// </summary>
    public bool IsHide { get { return !main_Obj.activeSelf; } }

    public GameObject info_Obj;
    public Text status_Text;

    private string m_ID;
    /// <summary>
    /// Index of the last clicked character frame, set in OnCharacterFrame and read by
    /// RefreshCharacter; it stays 0 until a frame is clicked.
    /// </summary>
    private int m_Index;

    /// <summary>
    /// Set by SetInfo and read by In, so SetInfo has to run before In for the flag to take effect.
    /// </summary>
    private bool m_IsRestart;
    #endregion

    #region Unity function
    private void Start()
    {
        // All buttons share one handler, which tells them apart by comparing the sender
        // GameObject.
        EventListener.Get(start_Obj).onClick = OnClick;
        EventListener.Get(reset_Obj).onClick = OnClick;
        EventListener.Get(update_Obj).onClick = OnClick;
        EventListener.Get(skipUpdate_Obj).onClick = OnClick;
        EventListener.Get(login_Button).onClick = OnClick;
        EventListener.Get(guardian_Obj).onClick = OnClick;
        EventListener.Get(delete_Button).onClick = OnClick;
        EventListener.Get(story_Obj).onClick = OnClick;

        status_Text.text = "請點擊下方更新總表";

        // The typed string passed to the listener is ignored; ValueCheck reads the field's text
        // itself, which lets it overwrite the field.
        id_Field.onEndEdit.AddListener((a) => ValueCheck(id_Field));
        mapID_Field.onEndEdit.AddListener(((a) => ValueCheck(mapID_Field)));

        for (int i = 0; i < character_Frames.Length; i++)
            character_Frames[i].onClick = OnCharacterFrame;

        MonoBehaviourSingleton<GameManager>.Instance.RegisterSceneListener();
        // Every web view callback only writes to the log; no JavaScript message changes panel
        // state.
        webView_Obj.Init(
            (string msg) =>
            {
                Debug.Log(string.Format("CallFromJS[{0}]", msg));
            },
            false,
            string.Empty,
            (string msg) =>
            {
                Debug.Log(string.Format("CallOnError[{0}]", msg));
            },
            (string msg) =>
            {
                Debug.Log(string.Format("CallOnLoaded[{0}]", msg));
            }, true);
    }
    #endregion

    #region Function
    /// <summary>
    /// 設定資料
    /// </summary>
    public override void SetInfo(params object[] data)
    {
        // Expects at least one argument, and only data[0] is read, as the restart flag.
        m_IsRestart = Utility.LoadBool(data[0]);
    }
    /// <summary>
    /// 進場
    /// </summary>
    public override void In()
    {
        base.In();
        // A normal entry shows only the login area and hides the party, top bar and update panel;
        // a restart skips login and goes straight to SetCharacter.
        if (!m_IsRestart)
        {
            login_Obj.SetActive(true);
            player_Obj.SetActive(false);
            top_Obj.SetActive(false);
            mainUpdate_Obj.SetActive(false);

            // Prefills the last ID, which ValueCheck saves under TESTID whenever the ID field
            // finishes editing.
            string id = PlayerPrefs.GetString("TESTID", string.Empty);

            if (!string.IsNullOrEmpty(id))
                id_Field.text = id;
        }
        else
            SetCharacter();
    }
    /// <summary>
    /// 關閉介面
    /// </summary>
    public void Hide()
    {
        main_Obj.SetActive(false);
    }
    /// <summary>
    /// 顯示介面
    /// </summary>
    public void Show()
    {
        main_Obj.SetActive(true);
    }
    /// <summary>
    /// 更新角色
    /// </summary>
    public void RefreshCharacter()
    {
        // m_Index serves as both the party key and the frame index; for example, m_Index 2 reads
        // GetData("2") and redraws character_Frames[2].
        GameplayTestManager.PartyTest.Character character = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData(m_Index.ToString());
        character_Frames[m_Index].SetInfo(character.id, character.level, character.star_lv, character.quality_lv);
    }
    /// <summary>
    /// 設定主資料
    /// </summary>
    private void SetMasterData()
    {
        // Last step of the login chain, reached only from OnPlayer_Guardian on success; it swaps
        // the login area for the update panel.
        login_Obj.SetActive(false);
        mainUpdate_Obj.SetActive(true);
    }
    /// <summary>
    /// 顯示網頁
    /// </summary>
    private IEnumerator ShowWebView()
    {
        string m_URL = "http://www.google.com";

        if (m_URL.StartsWith("http"))
            webView_Obj.LoadURL(m_URL.Replace(" ", "%20"));
        else
        {
            var exts = new string[]{
            ".jpg",
            ".html"  // should be last
            };

            foreach (var ext in exts)
            {
                var url = m_URL.Replace(".html", ext);
                var src = System.IO.Path.Combine(Application.streamingAssetsPath, url);
                var dst = System.IO.Path.Combine(Application.persistentDataPath, url);

                byte[] result = null;

                if (src.Contains("://"))  // for Android
                {
                    var www = new WWW(src);
                    yield return www;
                    result = www.bytes;
                }
                else
                    result = System.IO.File.ReadAllBytes(src);

                System.IO.File.WriteAllBytes(dst, result);

                if (ext == ".html")
                {
                    webView_Obj.LoadURL("file://" + dst.Replace(" ", "%20"));
                    break;
                }
            }
        }

        webView_Obj.SetVisibility(true);
    }
    /// <summary>
    /// 設置角色
    /// </summary>
    private void SetCharacter()
    {
        // Shared completion callback for the update and skip-update buttons and for the restart
        // path, so it reloads GameplayTestManager before reading the party.
        mainUpdate_Obj.SetActive(false);
        player_Obj.SetActive(true);
        top_Obj.SetActive(true);
        status_Text.text = string.Empty;

        MonoBehaviourSingleton<GameplayTestManager>.Instance.Load();
        GameplayTestManager.PartyTest partyTest = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party;

        // Bounded by both counts; with 5 frames and 3 party characters, frames 0 to 2 are filled
        // and frames 3 and 4 keep whatever they showed before.
        for (int i = 0; i < character_Frames.Length && i < partyTest.character.Count; i++)
        {
            GameplayTestManager.PartyTest.Character character = partyTest.character.GetData(i.ToString());
            character_Frames[i].SetInfo(character.id, character.level, character.star_lv, character.quality_lv);
        }
        guardianTest.SetInfo();
        // StageID is written only by ValueCheck after a successful stage_data lookup; if nothing
        // is stored, the default key is used and pushed to DataManager.
        mapID_Field.text = PlayerPrefs.GetString("StageID", "main_0101");
        MonoBehaviourSingleton<DataManager>.Instance.SetStageID(mapID_Field.text);
    }
    /// <summary>
    /// 驗證數值
    /// </summary>
    private void ValueCheck(InputField target)
    {
        // The ID is saved as typed, with no check; only the map ID field is validated.
        if (target == id_Field)
            PlayerPrefs.SetString("TESTID", id_Field.text);
        else if (target == mapID_Field)
        {
            // An unknown stage key replaces the field text with an error message and is not saved,
            // so StageID keeps the last valid value; the start button then does nothing, because
            // the message is not a stage key.
            if (!MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().stage_data.ContainsKey(mapID_Field.text))
                mapID_Field.text = "關卡ID輸入錯誤";
            else
            {
                PlayerPrefs.SetString("StageID", mapID_Field.text);
                MonoBehaviourSingleton<DataManager>.Instance.SetStageID(mapID_Field.text);
            }
        }
    }
    /// <summary>
    /// 統一按鈕管理
    /// </summary>
    private void OnClick(GameObject obj)
    {
        if (obj == start_Obj)
        {
            // Gameplay loads only for a non-empty, known stage key; any other input makes the
            // click do nothing, without feedback.
            if (!string.IsNullOrEmpty(mapID_Field.text) && MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().stage_data.ContainsKey(mapID_Field.text))
                MonoBehaviourSingleton<GameManager>.Instance.LoadScenes("Gameplay");
        }
        else if (obj == reset_Obj)
        {
            // Clearing both stores empties Master_Version and Trans_Version, so the next login
            // downloads master and translation data again; the GameplayTest scene is then
            // reloaded.
            PlayerPrefs.DeleteAll();
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteAll();
            StartCoroutine(LoadScene());
        }
        else if (obj == update_Obj)
        {
            status_Text.text = "更新中";
            // Downloads data through GameplayTestManager and then fills the party; the status text
            // stays on the in-progress message until SetCharacter clears it.
            MonoBehaviourSingleton<GameplayTestManager>.Instance.GetMasterData(SetCharacter);
        }
        else if (obj == login_Button)
        {
            if (!string.IsNullOrEmpty(id_Field.text))
            {
				// An empty ID field makes the button do nothing; otherwise the platform ID and
				// token are set before the version request is issued and Execute is called.
				MonoBehaviourSingleton<GameAPI>.Instance.SetStart();
                MonoBehaviourSingleton<GameAPI>.Instance.SetPlatformID(id_Field.text);
                MonoBehaviourSingleton<GameAPI>.Instance.SetToken("123");
                MonoBehaviourSingleton<GameAPI>.Instance.Ab_Version(delegate (bool isSuccess, int errorCode, System.Object userData)
                {
                    if (isSuccess)
                    {
                        // On success, the asset bundle version and CDN are configured before the
                        // master version and server list are requested; OnServer_List continues
                        // the chain.
                        MonoBehaviourSingleton<GameAPI>.Instance.SetAssetBundleVersion(MonoBehaviourSingleton<GameAPI>.Instance.GetAb_Version().ab_version);
                        AssetbundleLoader.setCDNUrl(CONST.CDN_DOWNLOAD_PATH);
                        AssetbundleLoader.setDownloadAssetbundleVersion(MonoBehaviourSingleton<GameAPI>.Instance.GetAb_Version().ab_version.ToString());
                        MonoBehaviourSingleton<GameAPI>.Instance.Master_Version();
						MonoBehaviourSingleton<GameAPI>.Instance.Server_List(OnServer_List);
                    }
                    else
                        Debug.LogError("伺服器沒回你 Assetbundle Version");
                });
				MonoBehaviourSingleton<GameAPI>.Instance.Execute();
			}
		}
        else if (obj == delete_Button)
        {
            // Clears the same two stores as reset_Obj but leaves the scene loaded.
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.DeleteAll();
            PlayerPrefs.DeleteAll();
        }
        else if (obj == skipUpdate_Obj)
        {
            // Same flow as update_Obj, but it calls GetEditorData instead of GetMasterData.
            MonoBehaviourSingleton<GameplayTestManager>.Instance.GetEditorData(SetCharacter);
        }
        else if (obj == guardian_Obj)
        {
            guardianTest.SetInfo();
            guardianTest.gameObject.SetActive(true);
            // The guardian panel hides the top bar, while the story panel below leaves it visible.
            top_Obj.SetActive(false);
        }
        else if (obj == story_Obj)
        {
            storyTest.SetInfo();
            storyTest.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// 檢查現在和遠端版本是否相同
    /// </summary>
    private void OnServer_List(bool isSuccess, int errorCode, System.Object userData)
    {
        // A failed server list request ends the chain without any message.
        if (isSuccess)
            CheckMasterData();
    }
    /// <summary>
    /// 檢查現在和遠端版本是否相同
    /// </summary>
    private void CheckMasterData()
    {
        string master_version = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("Master_Version", string.Empty);
        string serverMasterVersion = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().master_version;
        // The server version is handed to GameAPI before the comparison, so GameAPI receives it
        // whichever branch runs.
        MonoBehaviourSingleton<GameAPI>.Instance.SetMasterVersion(serverMasterVersion);

        // An empty stored version counts as outdated, so a fresh install or a cleared prefs store
        // always downloads master data instead of loading a local copy. The server version is
        // saved only after the download succeeds.
        if (!Utility.StringCheck(master_version) || master_version != serverMasterVersion)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Master_Data(OnMaster_Data);
        }
        else
        {
            MonoBehaviourSingleton<GameAPI>.Instance.LoadMaster_Data();
            CheckTransData();
        }
    }
    /// <summary>
    /// Stores the server's master version only on success; after a failure the stale value remains,
    /// so the next login retries the download, and the chain stops here.
    /// </summary>
    private void OnMaster_Data(bool isSuccess, int errorCode, System.Object userData)
    {
        if (isSuccess)
        {
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("Master_Version", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().master_version);
            CheckTransData();
        }
    }
    /// <summary>
    /// 檢查現在和遠端版本是否相同
    /// </summary>
    private void CheckTransData()
    {
        string trans_version = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetString("Trans_Version", string.Empty);
        string serverTransVersion = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().trans_version;
        // As in CheckMasterData, the server value is passed to GameAPI before the comparison.
        MonoBehaviourSingleton<GameAPI>.Instance.SetTransVersion(serverTransVersion);
        // Same rule as master data: an empty or differing translation version triggers a download,
        // and the new version is stored only after the download succeeds.
        if (!Utility.StringCheck(trans_version) || trans_version != serverTransVersion)
        {
            MonoBehaviourSingleton<GameAPI>.Instance.Trans_Data(OnTrans_Data);
        }
        else
        {
            MonoBehaviourSingleton<GameAPI>.Instance.LoadTrans_Data();
            // Both branches end in the same Login call with the "S1" argument, reached either
            // directly or through OnTrans_Data.
            MonoBehaviourSingleton<GameAPI>.Instance.Login("S1", OnLogin);
        }
    }
    /// <summary>
    /// 翻譯檔回應
    /// </summary>
    /// <param name="isSuccess">成功失敗</param>
    /// <param name="errorCode">錯誤代碼</param>
    /// <param name="userData">使用者自訂資料</param>
    private void OnTrans_Data(bool isSuccess, int errorCode, System.Object userData)
    {
        if (isSuccess)
        {
            // Saves the translation version only on success; a failed download stops the chain and
            // leaves the stored version unchanged.
            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetString("Trans_Version", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Version().trans_version);
            MonoBehaviourSingleton<GameAPI>.Instance.Login("S1", OnLogin);
        }
    }
    /// <summary>
    /// 登入玩家
    /// </summary>
    /// <param name="isSuccess">成功失敗</param>
    /// <param name="errorCode">錯誤代碼</param>
    /// <param name="userData">使用者自訂資料</param>
    private void OnLogin(bool isSuccess, int errorCode, System.Object userData)
    {
        if (isSuccess)
        {
            // The session is stored before the player requests are issued; only Player_Guardian
            // has a callback, so it alone moves the panel forward.
            APIClass.Login login = MonoBehaviourSingleton<GameAPI>.Instance.GetLogin();
            MonoBehaviourSingleton<GameAPI>.Instance.SetSession(login.session);

			MonoBehaviourSingleton<GameAPI>.Instance.SetStart();
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Me();
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Lng_List();
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Get_Soul_List();
			MonoBehaviourSingleton<GameAPI>.Instance.Player_Practice_Query();
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Guardian(OnPlayer_Guardian);
			MonoBehaviourSingleton<GameAPI>.Instance.Execute();
        }
        else
        {
            // Only error code 601 leads to Player_Create; any other login failure ends the chain
            // without any message.
            if (errorCode == 601)
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Create("S1", OnPlayer_Create);
        }
    }
    /// <summary>
    /// 建立玩家
    /// </summary>
    /// <param name="isSuccess">成功失敗</param>
    /// <param name="errorCode">錯誤代碼</param>
    /// <param name="userData">使用者自訂資料</param>
    private void OnPlayer_Create(bool isSuccess, int errorCode, System.Object userData)
    {
        // Creating a player retries Login, which re-enters OnLogin, so a repeated 601 creates
        // again and retries again.
        if (isSuccess)
            MonoBehaviourSingleton<GameAPI>.Instance.Login("S1", OnLogin);
        else
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage("Error when creating player");
    }
    /// <summary>
    /// 取得守護者
    /// </summary>
    /// <param name="isSuccess">成功失敗</param>
    /// <param name="errorCode">錯誤代碼</param>
    /// <param name="userData">使用者自訂資料</param>
    private void OnPlayer_Guardian(bool isSuccess, int errorCode, System.Object userData)
    {
        if (isSuccess)
            SetMasterData();
        else
            MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage("Error when getting guardian");
    }
    /// <summary>
    /// 角色框架點擊
    /// </summary>
    /// <param name="id">ID</param>
    /// <param name="obj">角色框架物件</param>
    private void OnCharacterFrame(string id, GameObject obj)
    {
        // Finds the clicked frame by its GameObject; if none matches, m_Index keeps its previous
        // value and infoTest is not re-indexed.
        for (int i = 0; i < character_Frames.Length; i++)
        {
            if (character_Frames[i].gameObject == obj)
            {
                m_Index = i;
                infoTest.SetIndex(m_Index);
                break;
            }
        }

        // An empty id or "0" counts as an empty slot and opens the character setup for that index;
        // any other id opens the detail view for that character.
        if (!Utility.StringCheck(id) || id == "0")
            infoTest.SetCharacterInfo(m_Index);
        else
        {
            m_ID = id;
            infoTest.SetID(m_ID);
            infoTest.ShowDetail();
        }
    }
    private IEnumerator LoadScene()
    {
        // Polls once per frame until the scene has loaded; the coroutine yields nothing else.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync("GameplayTest");
        while (!asyncLoad.isDone)
            yield return null;
    }
    #endregion
}
