/*
 * Runs the lobby screen. In loads the background, music, banners and the guardian spirit, then
 * hands off to the base panel once asset preloading ends. When the base calls OnIn and no story
 * event is playing, three story checks are queued and run one at a time through NextQueue, and
 * each re-runs itself until its kind has no pending story. Once the queue drains,
 * CheckNextPopupState walks a fixed chain of entry popups: big banner, daily sign-in and IAP
 * activity. It ends with checkPopupDoneAction, which starts the marquee and the daily VIP dialog.
 * Button and banner clicks open other panels through PanelManager, a guardian touch restarts a
 * looping speech bubble, and Update polls the travel-shop close time every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using ElneRo;
using Spine.Unity;

/// <summary>
/// 遊戲畫面 - 大廳[主]
/// </summary>
public class GameLobby_Main : GamePanel
{
    /// <summary> 背景圖片 </summary>
    public RawImage bg_RawImage;
    /// <summary> banner 替換 </summary>
    public InfiniteScroll _bannerScroll;

    /// <summary>
    /// guardian_obj starts hidden in In and is shown only by ShowSpine once its animation state
    /// exists; talk_obj is the speech bubble that ShowCharLog scales between 0 and 1.
    /// </summary>
    [Header("精霊")]
    /// <summary> 守護靈Spine </summary>
    public SkeletonGraphic guardian_obj;
    /// <summary> 台詞物件 </summary>
    public GameObject talk_obj;

    /// <summary>
    /// banner_obj is hidden when the server returns no banners; UpdateBanner looks up bannerList
    /// children by name, using the banner index as text, and a click anywhere on the strip goes to
    /// BannerActionFunction.
    /// </summary>
    [Header("Banner")]
    /// <summary> banner </summary>
    public GameObject banner_obj;
    /// <summary> banner列表物件 </summary>
    public GameObject bannerList;

    /// <summary>
    /// Every button here is wired to OnClickFunction in Start, which tells them apart by reference;
    /// rank_btn and improve_btn are also greyed by player level in In and OnFocus.
    /// </summary>
    [Header("左下功能按鈕")]
    /// <summary> 旅行商人 </summary>
    public GameObject travelShop_btn;
    /// <summary> 商城 </summary>
    public GameObject shop_btn;
    /// <summary> 挑戰 </summary>
    public GameObject improve_btn;
    /// <summary> 召喚 </summary>
    public GameObject gacha_btn;
    /// <summary> 活動 </summary>
    public GameObject event_btn;
    /// <summary> 故事 </summary>
    public GameObject story_btn;
    /// <summary> 排行榜 </summary>
    public GameObject rank_btn;
    /// <summary> 公告 </summary>
    public GameObject news_btn;
    /// <summary> 系統選單 </summary>
    public GameObject options_btn;
    /// <summary> 守護靈互動按鈕 </summary>
    public GameObject guard_btn;

    /// <summary> 跑馬燈腳本 </summary>
    public Marquee marqueeScript;



    /// <summary> 守護靈台詞動畫序列 </summary>
    Sequence m_DialogSequence;
    /// <summary>
    /// Blink loop started by ShowSpine; it is killed and rebuilt there, so re-entry never leaves
    /// two loops running.
    /// </summary>
    Sequence m_Sequence;

    /// <summary> 守護靈key </summary>
    string guardkey = string.Empty;
    /// <summary> 觸碰聲 </summary>
    string[] touchVoice = new string[3];
    /// <summary> 觸碰文字 </summary>
    string[] touchMsg = new string[3];

    /// <summary> 迴圈次數 </summary>
    int loopCount = -1;
    /// <summary> 台詞秀出來時間 </summary>
    float animationTime = 10.0f;
    /// <summary> bannerindex </summary>
    int bannerIndex;
    /// <summary> 當前顯示的 banner index </summary>
    int viewIndex;

    bool startCheckTravelShopTimeLeft;

    /// <summary>
    /// 啟始事件
    /// </summary>
    void Start()
    {
        // Resetting to DEFAULT means the first CheckNextPopupState call advances to
        // CHECK_BIG_BANNER, and firstInLobby being true lets that first chain include the
        // big-banner and sign-in steps.
        checkAutoPopUpState = CHECK_AUTO_POPUP_STATE.DEFAULT;
        firstInLobby = true;

        // 增加功能按鈕點擊事件
        EventListener.Get(travelShop_btn).onClick = OnClickFunction;
        // One handler serves every button and compares the clicked object against each field, so a
        // button added here also needs its own branch in OnClickFunction.
        EventListener.Get(shop_btn).onClick = OnClickFunction;
        EventListener.Get(gacha_btn).onClick = OnClickFunction;
        EventListener.Get(event_btn).onClick = OnClickFunction;
        EventListener.Get(story_btn).onClick = OnClickFunction;
        EventListener.Get(news_btn).onClick = OnClickFunction;
        EventListener.Get(options_btn).onClick = OnClickFunction;
        EventListener.Get(rank_btn).onClick = OnClickFunction;
        EventListener.Get(improve_btn).onClick = OnClickFunction;
        EventListener.Get(guard_btn.gameObject).onClick = OnClickFunction;
        // The whole banner strip shares one click handler; the banner that acts is taken from the
        // scroll's centred index, not from the clicked child.
        EventListener.Get(bannerList).onClick = BannerActionFunction;

        // 多語系
        Utility.GetComponent<Text>(travelShop_btn, "Btn_Text").text = Localization.GetString("001000042");
        Utility.GetComponent<Text>(shop_btn, "Btn_Text").text = Localization.GetString("026000033");
        Utility.GetComponent<Text>(rank_btn, "Btn_Text").text = Localization.GetString("031000024");
        Utility.GetComponent<Text>(news_btn, "Btn_Text").text = Localization.GetString("017000012");
        Utility.GetComponent<Text>(options_btn, "Btn_Text").text = Localization.GetString("016000055");
        // The four large buttons get their titles through separately assigned Text fields instead
        // of a Btn_Text child.
        improve_Btn_Title_Text.text = Localization.GetString("016000056");
        gacha_Btn_Title_Text.text = Localization.GetString("009000023");
        event_Btn_Title_Text.text = Localization.GetString("016000057");
        story_Btn_Title_Text.text = Localization.GetString("016000058");
        // Runs once per popup chain, when CheckNextPopupState reaches CHECK_DONE, so the marquee
        // starts only after every entry popup has been dealt with.
        checkPopupDoneAction = () => { 

            // 開啟跑馬燈功能
            marqueeScript.StartUp();

            // The VIP dialog keeps its own day key, apart from the sign-in step's, so it shows
            // once a day.
            int lastShowDay = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_Auto_Show_VIP + CONST.Player_Uid);
            if (lastShowDay != DateTime.Now.Day)
            {
                ElneRo.MonoBehaviourSingleton<ElneRo.API>.Instance.VIPDialog(2, MonoBehaviourSingleton<GameManager>.Instance.OnVipBindBack);
                ElneRo.MonoBehaviourSingleton<ElneRo.API>.Instance.ToollistVIPCallback(MonoBehaviourSingleton<GameManager>.Instance.OnVipBindBack);
                // Only the day of the month is stored. Shown on the 14th, it stores 14, so later
                // chains that day skip the dialog and the 15th shows it again.
                CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Auto_Show_VIP + CONST.Player_Uid, DateTime.Now.Day);
            }
        };
    }

    /// <summary>
    /// 每幀事件
    /// </summary>
    void Update()
    {
        // Polled each frame so the travel-shop button hides itself as soon as its close time
        // passes, with no separate timer.
        CheckGetTravelShopOpenStatus();
    }

    /// <summary>
    /// 覆寫畫面聚焦事件
    /// </summary>
    public override void OnFocus()
    {
        // 判斷是否有等級設定，來顯示圖示
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("3").act_lv)
        {
            // Rank is key "3" in ui_activate_data: white once the player's level reaches act_lv,
            // grey below it. The click handler repeats the same test, so the colour only signals
            // the state.
            rank_btn.transform.SetColor(Color.white);
        }
        else
        {
            rank_btn.transform.SetColor(Color.gray);
        }

        // 判斷是否有等級設定，來顯示圖示
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("7").act_lv)
        {
            // Improve uses key "7" and tints its parent, so the whole button group changes colour;
            // the inner Image is set fully transparent in both branches.
            improve_btn.transform.parent.SetColor(Color.white);
            improve_btn.GetComponent<Image>("Image").color = new Color(0, 0, 0, 0);
        }
        else
        {
            improve_btn.transform.parent.SetColor(Color.gray);
            improve_btn.GetComponent<Image>("Image").color = new Color(0, 0, 0, 0);
        }
    }

    /// <summary>
    /// 畫面進入
    /// </summary>
    public override void In()
    {
        // 判斷是否有等級設定，來顯示圖示
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("3").act_lv)
        {
            // Same level gating as OnFocus, repeated so the colours are right on entry as well as
            // on refocus.
            rank_btn.transform.SetColor(Color.white);
        }
        else
        {
            rank_btn.transform.SetColor(Color.gray);
        }

        // 判斷是否有等級設定，來顯示圖示
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("7").act_lv)
        {
            improve_btn.transform.parent.SetColor(Color.white);
            improve_btn.GetComponent<Image>("Image").color = new Color(0, 0, 0, 0);
        }
        else
        {
            improve_btn.transform.parent.SetColor(Color.gray);
            improve_btn.GetComponent<Image>("Image").color = new Color(0, 0, 0, 0);
        }

        // 請求Banner
        MonoBehaviourSingleton<GameAPI>.Instance.System_Get_Banner(2, "zh-TW", OnGetBanner, true);

        // Hidden until ShowSpine runs, so the skeleton is not seen while the guardian's data
        // loads.
        guardian_obj.gameObject.SetActive(false);

        // 守護靈初始化
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian() != null)
        {
            // Picks the guardian whose guardian_using is 1. The loop does not break, so if several
            // entries carry the flag, the last key enumerated wins and supplies touchMsg and
            // touchVoice.
            foreach (var item in MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.data_Dict.Keys)
            {
                if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Guardian().guardian_data.GetData(item).guardian_using == 1)
                {
                    guardkey = item;
                    // Three touch lines and three voices, kept index-aligned so ShowCharLog can
                    // use one index for both arrays.
                    touchMsg = new string[]
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().guardian_data.GetData(item).touch_word_1,
                        MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().guardian_data.GetData(item).touch_word_2,
                        MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().guardian_data.GetData(item).touch_word_3
                    };
                    touchVoice = new string[]
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().guardian_data.GetData(item).touch_voice_1,
                        MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().guardian_data.GetData(item).touch_voice_2,
                        MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().guardian_data.GetData(item).touch_voice_3
                    };
                    MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardianSpine(item, null);
                }
            }
        }

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("lobby_bg", bg_RawImage);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBGM("lobby_bgm_Loop");

        // guardkey is set only by the loop above. Only when it passes Utility.StringCheck is the
        // spine bound to guardian_obj, and ShowSpine starts from the load's callback.
        if (Utility.StringCheck(guardkey))
        {
            MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadGuardianSpine(guardkey, guardian_obj, true, () =>
            {
                StartCoroutine(ShowSpine());
            });
        }

        // Asks for travel-shop data only when DataManager's flag allows it; the result feeds
        // travelShopCloseTime, which Update polls.
        CheckGetTravelShopData();

        // 讀取轉圈圖
        DOTween.Kill(loading_Image.transform);
        // Killing first stops repeated In calls from stacking rotations; -360 degrees per second
        // with FastBeyond360 and -1 loops spins the image without end.
        loading_Image.transform.DOLocalRotate(new Vector3(0, 0, -360), 1.0f, RotateMode.FastBeyond360).SetLoops(-1);

        // 檢查是否有Queue要執行
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            // 播放背景音樂
            MonoBehaviourSingleton<AudioManager>.Instance.PlayBGMSmooth("lobby_bgm_Loop");

            // 執行完預讀
            base.In();
        }, true);
    }

    /// <summary>
    /// 顯示守護靈
    /// </summary>
    IEnumerator ShowSpine()
    {
        // AnimationState can still be null right after Initialize, so the coroutine waits for it
        // before any SetAnimation call.
        guardian_obj.Initialize(true);
        yield return new WaitUntil(() => guardian_obj.AnimationState != null);

        guardian_obj.gameObject.SetActive(true);
        // Track 0 loops idle while effects use track 2 and blinks use track 1, so each layers over
        // idle instead of replacing it.
        guardian_obj.AnimationState.SetAnimation(0, "idle", true);
        guardian_obj.AnimationState.SetAnimation(2, "fx_A", true);
        guardian_obj.AnimationState.SetAnimation(2, "fx_B", true);

        // Killing before rebuilding means a second ShowSpine, for example on re-entering the
        // lobby, leaves only one blink loop.
        m_Sequence.Kill();
        m_Sequence = DOTween.Sequence();
        // The interval is drawn once, when the sequence is built (say 4.2 s), and every loop
        // repeats that same spacing; each cycle plays eye once on track 1.
        m_Sequence.AppendInterval(UnityEngine.Random.Range(3f, 6f)).AppendCallback(delegate
        {
            guardian_obj.AnimationState.SetAnimation(1, "eye", false);
        }).SetLoops(-1);
    }

    /// <summary>
    /// 執行進入畫面行為
    /// </summary>
    protected override void OnIn()
    {
        // With no story event playing, the checks are queued in the order force, level, event, and
        // NextQueue starts the first; otherwise only the guardian's entry line plays.
        if (!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
        {
            SetQueue(CheckForceEvent);
            SetQueue(CheckLevelEvent);
            SetQueue(CheckEventEvent);

            // NextQueue locks the buttons until the queue drains, then starts the popup chain.
            NextQueue();
        }
        else
        {
            // 如果有守護靈
            if (guardkey != string.Empty)
            {
                // 顯示守護靈台詞
                ShowCharLog("In", true);
            }
        }
    }

    /// <summary>
    /// 離開畫面行為
    /// </summary>
    protected override void OnOut()
    {
        // 關閉守護靈
        guardian_obj.skeletonDataAsset = null;
        // 關閉守護靈台詞
        m_DialogSequence.Kill(true);

        // 關閉跑馬燈
        marqueeScript.Stop();
    }

    /// <summary>
    /// 判斷強制事件
    /// </summary>
    void CheckForceEvent()
    {
        // Each Check*Event passes itself as CheckEvent's callback, so when one story ends it looks
        // again and plays the next one; only when no ID is left does the queue move on.
        string id = MonoBehaviourSingleton<EventManager>.Instance.GetForceStoryID();

        if (Utility.StringCheck(id))
        {
            MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.ForceTutorial, id, CheckForceEvent);
        }
        else
        {
            NextQueue();
        }
    }

    /// <summary>
    /// 判斷等級事件
    /// </summary>
    void CheckLevelEvent()
    {
        // 如果不是在大廳
        if (!IsIn)
        {
            // Leaving the lobby mid-queue skips the remaining checks but still drains the queue,
            // so the final NextQueue releases the button lock.
            NextQueue();
            return;
        }

        // Level stories are looked up by the player's current level, so a level with several
        // stories plays them one after another through the callback.
        string id = MonoBehaviourSingleton<EventManager>.Instance.GetLevelStoryID(MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level);

        if (Utility.StringCheck(id))
        {
            MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.LevelTutorial, id, CheckLevelEvent);
        }
        else
        {
            NextQueue();
        }
    }

    /// <summary>
    /// 判斷活動事件
    /// </summary>
    void CheckEventEvent()
    {
        // 如果不是在大廳
        if (!IsIn)
        {
            NextQueue();
            return;
        }

        // Event stories follow the same self-repeating pattern as the force and level checks,
        // ending with a call that advances the queue.
        string id = MonoBehaviourSingleton<EventManager>.Instance.GetEventStoryID();

        if (Utility.StringCheck(id))
        {
            MonoBehaviourSingleton<EventManager>.Instance.CheckEvent(EventManager.StoryType.EventTutorial, id, CheckEventEvent);
        }
        else
        {
            NextQueue();
        }
    }

    /// <summary>
    /// 畫面離開
    /// </summary>
    /// <param name="action"></param>
    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        // Scaling the bubble to zero hides any line still on screen at once; the dialog sequence
        // itself is stopped in OnOut.
        talk_obj.transform.localScale = Vector3.zero;

        base.Out(action);
    }



    /// <summary> 是否為每次開啟遊戲第一次進入大廳 </summary>
    bool firstInLobby = true;

    /// <summary> popup 檢查完成後執行的事件 </summary>
    UnityEngine.Events.UnityAction checkPopupDoneAction;

    /// <summary>
    /// The order of these values is the order of the popup chain, because CheckNextPopupState
    /// advances with ++. Inserting a value shifts every step after it.
    /// </summary>
    enum CHECK_AUTO_POPUP_STATE
    {
        DEFAULT,
        CHECK_BIG_BANNER,
        CHECK_SIGN_IN,
        CEHCK_IAP,
        CHECK_DONE
    }

    CHECK_AUTO_POPUP_STATE checkAutoPopUpState = CHECK_AUTO_POPUP_STATE.DEFAULT;

    /// <summary>
    /// 檢查進入遊戲時需要顯示的 popup 狀態
    /// </summary>
    public void CheckNextPopupState()
    {
        // Advances first, then acts: called in DEFAULT, it handles CHECK_BIG_BANNER. A step that
        // opens a panel returns without advancing, so the chain waits for another call; a step
        // with nothing to show recurses into the next.
        CHECK_AUTO_POPUP_STATE nextState = ++checkAutoPopUpState;
        switch (nextState)
        {
            case CHECK_AUTO_POPUP_STATE.CHECK_BIG_BANNER:
                if (firstInLobby) 
                {
                    // The big banner shows only in the first chain after Start, and only if
                    // DataManager lists banners for today.
                    if (MonoBehaviourSingleton<DataManager>.Instance.GettodayNeedToShowbigBannerIdList().Count > 0)
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.BigBanner);
                    }
                    else 
                    {
                        CheckNextPopupState();
                    }
                }
                else 
                {
                    CheckNextPopupState();
                }
                break;

            case CHECK_AUTO_POPUP_STATE.CHECK_SIGN_IN:
                if (firstInLobby)
                {
                    // Cleared here, so every later chain skips both big banner and sign-in and
                    // runs only the IAP check and the done action.
                    firstInLobby = false;
                    int lastShowDay = CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_Auto_Show_SignIn + CONST.Player_Uid);
                    // With no stored key, sign-in opens unconditionally. With a key, it opens only
                    // when the stored day differs from today's (stored 14 on the 15th opens it),
                    // and today's day is then saved.
                    if(CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.HasKey(CONST.Player_Perfs_Key_Auto_Show_SignIn + CONST.Player_Uid))
                    {
                        if (lastShowDay != DateTime.Now.Day)
                        {
                            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.SignIn);
                            CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Auto_Show_SignIn + CONST.Player_Uid, DateTime.Now.Day);
                        }
                        else 
                        {
                            CheckNextPopupState();
                        }
                    }
                    else 
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.SignIn);
                        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.SetInt(CONST.Player_Perfs_Key_Auto_Show_SignIn + CONST.Player_Uid, DateTime.Now.Day);
                    }
                }
                else 
                {
                    CheckNextPopupState();
                }
                break;

            case CHECK_AUTO_POPUP_STATE.CEHCK_IAP:
                // Two chained server calls: the activity check, then the IAP list. If either
                // fails, the IAP icon is hidden, the localized error is shown and the chain
                // advances.
                MonoBehaviourSingleton<GameAPI>.Instance.Event_Check_Activity_Event((isSuccess, errorCode, userData)=> 
                { 
                    if(isSuccess)
                    {
                        MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Iap_List((isSuccess2, errorCode2, userData2)=> 
                        {
                            if(isSuccess2)
                            {
                                // is_activity from the IAP list decides the top bar's IAP icon;
                                // is_display from the activity check decides whether EventIAP pops
                                // up, which holds the chain until it is advanced again.
                                if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Iap_List().is_activity)
                                {
                                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).ShowIapIcon(true);
                                    if(MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Check_Activity_Event().is_display)
                                    {
                                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.EventIAP);
                                    }
                                    else 
                                    {
                                        CheckNextPopupState();
                                    }
                                }
                                else
                                {
                                    MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).ShowIapIcon(false);
                                    CheckNextPopupState();
                                }
                            }
                            else 
                            {
                                MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).ShowIapIcon(false);
                                // The numeric error code, as text, is used as the localization key
                                // for the message body.
                                MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString(errorCode2.ToString()));
                                CheckNextPopupState();
                            }
                        }, true);
                    }
                    else 
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.GetPanelScript<GameLobby_Top>(ENUM.GamePanelType.GameLobby, ENUM.PanelType.Top).ShowIapIcon(false);
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(ElneRo.Localization.GetString("016000012"), ElneRo.Localization.GetString(errorCode.ToString()));
                        CheckNextPopupState();
                    }
                }, true);
                break;

            case CHECK_AUTO_POPUP_STATE.CHECK_DONE:
                // Runs the done action, then returns to DEFAULT, so the next chain starts again
                // from CHECK_BIG_BANNER.
                checkPopupDoneAction?.Invoke();
                checkAutoPopUpState = CHECK_AUTO_POPUP_STATE.DEFAULT;
                break;
        }
    }

    /// <summary>
    /// 說話
    /// </summary>
    /// <param name="type">說話種類</param>
    /// <param name="isLoop">是否迴圈</param>
    void ShowCharLog(string type, bool isLoop)
    {
        // Any running line is cut off before a new one starts, so touches restart the bubble
        // instead of stacking. Completing snaps the old bubble shut; its own callbacks, the loop
        // one included, do not run.
        m_DialogSequence.Kill(true);

        // Timeline: the bubble grows over 0.25 s, then the line and voice are set. It stays 5 s,
        // shrinks over 0.25 s, and 8 s pass before the loop callback, so a looping line repeats
        // every 13.5 s.
        m_DialogSequence = DOTween.Sequence();

        m_DialogSequence
            .PrependCallback(() =>
            {
                // Text is blanked before scaling up so the previous line does not flash inside the
                // growing bubble.
                Utility.GetComponent<Text>(talk_obj, "Talk_Text").text = string.Empty;
            })
            .Append(talk_obj.GetComponent<RectTransform>().DOScale(new Vector3(1, 1, 1), 0.25f).SetEase(Ease.OutBack))
            .AppendCallback(() =>
            {
                // Random Talk Msg
                string msg = string.Empty;
                string voice = string.Empty;

                // "touch" picks one of the three touch entries, "In" uses the login line, and any
                // other type with isLoop uses the idle line; another type without isLoop leaves
                // msg and voice empty.
                if (type == "touch")
                {
                    System.Random rnd = new System.Random();
                    // The upper bound is exclusive, so _index is 0, 1 or 2, matching the
                    // three-entry arrays filled in In.
                    int _index = rnd.Next(0, 3);

                    msg = touchMsg[_index];
                    voice = touchVoice[_index];
                }
                else if (type == "In")
                {
                    msg = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().guardian_data.GetData(guardkey).login_word;
                    voice = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().guardian_data.GetData(guardkey).login_voice;
                }
                else if (isLoop)
                {
                    msg = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().guardian_data.GetData(guardkey).idle_word;
                    voice = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().guardian_data.GetData(guardkey).idle_voice;
                }

                // msg is a localization key and is looked up here rather than shown as it is.
                Utility.GetComponent<Text>(talk_obj, "Talk_Text").text = Localization.GetString(msg);
                MonoBehaviourSingleton<AudioManager>.Instance.PlayVoice(voice);
            })
            .AppendInterval(5f)
            .Append(talk_obj.GetComponent<RectTransform>().DOScale(new Vector3(0, 0, 0), 0.25f).SetEase(Ease.InBack))
            .AppendInterval(8f)
            .AppendCallback(()=>
            {
                // The loop continues with an empty type, so after a touch or login line every
                // later line is the idle line.
                if(isLoop)
                {
                    ShowCharLog(string.Empty, true);
                }
            });
    }

    /// <summary>
    /// Banner替換事件
    /// </summary>
    /// <param name="_index"></param>
    public void UpdateBanner(int _index)
    {
        // The slot's child is found by this index as its name, so bannerList children must be
        // named 0, 1, 2 and so on to receive an image.
        viewIndex = _index;

        // Called by the scroll with the index of each slot it fills, which may be a neighbour of
        // the banner on screen.
        APIClass.System_Get_Banner.Banner_Data data = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Banner().banner_data.GetDataByIndex(_index);

        // 已下載過的圖片直接使用
        if (mSpriteDic.ContainsKey(data.url))
        {
            // A cached sprite is assigned at once, with no download.
            Utility.GetComponent<Image>(bannerList.transform.Find(viewIndex.ToString()).gameObject, "Banner_Image").sprite = mSpriteDic[data.url];
        }
        // 尚未下載則開始下載
        else if (!alreadyLoad.Contains(data.url))
        {
            // The spinner shows for the download and is hidden by onBannerDownload.
            loading_Image.gameObject.SetActive(true);
            MonoBehaviourSingleton<DownloadManager>.Instance.DownloadPictureAsSpriteFromUrl(data.url, Utility.GetComponent<Image>(bannerList.transform.Find(viewIndex.ToString()).gameObject, "Banner_Image"), onBannerDownload, mSpriteDic);
            // The URL is marked as started before it completes, so a slot asking for the same URL
            // mid-download gets neither a sprite nor a second request; DownloadManager is handed
            // mSpriteDic to fill.
            alreadyLoad.Add(data.url);
        }
    }

    /// <summary>
    /// Banner下載完成
    /// </summary>
    void onBannerDownload()
    {
        loading_Image.gameObject.SetActive(false);
    }

    /// <summary> 設定等級圖片 </summary>
    public Text improve_Btn_Title_Text;
    /// <summary> 設定轉蛋圖片 </summary>
    public Text gacha_Btn_Title_Text;
    /// <summary> 設定活動圖片 </summary>
    public Text event_Btn_Title_Text;
    /// <summary> 設定故事圖片 </summary>
    public Text story_Btn_Title_Text;

    /// <summary>
    /// Spinner rotated without end from In and made visible only while a banner download runs.
    /// </summary>
    public Image loading_Image;
    /// <summary>
    /// 點擊事件
    /// </summary>
    /// <param name="btn"></param>
    void OnClickFunction(GameObject btn)
    {
        // Clicks are ignored unless IsIn is set.
        if (!IsIn)
        {
            return;
        }

        // 旅行商人
        if (btn == travelShop_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.TravelShop);
            Utility.DebugLog("開啟旅行商人頁面");
        }
        // 商城
        else if (btn == shop_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Shop);
            Utility.DebugLog("開啟商城頁面");
        }
        // 挑戰
        else if (btn == improve_btn)
        {
            // The level gate is repeated at click time; below act_lv, a toast shows the required
            // level as the format argument instead of opening the panel.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("7").act_lv)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Improve);
                Utility.DebugLog("開啟挑戰頁面");
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000059",
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("7").act_lv));
            }
        }
        // 召喚
        else if (btn == gacha_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            Utility.DebugLog("開啟召喚頁面");

            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.GachaInfo);
        }
        // 活動
        else if (btn == event_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Event);
            Utility.DebugLog("開啟活動頁面");
        }
        // 故事
        else if (btn == story_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            Utility.DebugLog("顯示故事關卡頁面");
            // The story panel opens only after the player's stage data comes back, in
            // OnPlayerStage.
            MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage(OnPlayerStage);
        }
        else if (btn == rank_btn)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("3").act_lv)
            {
                MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Leaderboard);
                Utility.DebugLog("顯示排行榜頁面");
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000059",
                    MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("3").act_lv));
            }
        }
        // 公告
        else if (btn == news_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.News);
            Utility.DebugLog("顯示公告頁");
        }
        // 系統選單
        else if (btn == options_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");

            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.Options);
            Utility.DebugLog("顯示系統選單頁面");
        }
        // 守護靈
        else if (btn == guard_btn)
        {
            // A touch restarts the bubble with a random touch line, then keeps looping idle lines.
            ShowCharLog("touch", true);
        }
    }

    /// <summary>
    /// Banner事件
    /// </summary>
    /// <param name="btn"></param>
    public void BannerActionFunction(GameObject btn)
    {
        // Uses the scroll's centre index, not the clicked object nor viewIndex (the banner last
        // passed to UpdateBanner, a neighbour), so the action follows the banner on screen.
        APIClass.System_Get_Banner.Banner_Data data = MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Banner().banner_data.GetDataByIndex(_bannerScroll.viewIndex);

        // move selects the target panel; values outside 1 to 7 do nothing.
        switch (data.move)
        {
            // 商城
            case 1:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Shop);
                break;

            // 召喚
            case 2:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.GachaInfo);
                break;

            // 會員成長
            case 3:
                // The IAP panel is told which tab to open before it is shown.
                MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, IAP_Main.Type.Vip);
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.IAP);
                break;

            // 活動
            case 4:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Event);
                break;

            // 跑馬燈
            case 5:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(ENUM.PopPanelType.News);
                break;

            // 故事
            case 6:
                // Same route as the story button: fetch stage data, then open Stage in
                // OnPlayerStage.
                MonoBehaviourSingleton<GameAPI>.Instance.Player_Stage(OnPlayerStage);
                break;

            //挑戰
            case 7:
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Improve);
                break;
        }
    }

    /// <summary>
    /// 取得banner
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="errorCode"></param>
    /// <param name="userData"></param>
    void OnGetBanner(bool isSuccess, int errorCode, object userData)
    {
        // A failed request leaves the banner area as it was.
        if (!isSuccess)
        {
            return;
        }

        // banner 數量
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Banner().banner_data.Count > 0)
        {
            // banner 替換
            _bannerScroll.SetInfo(UpdateBanner, 0, MonoBehaviourSingleton<GameAPI>.Instance.GetSystem_Get_Banner().banner_data.Count);
        }
        else
        {
            // With no banners, the whole banner area is hidden rather than showing an empty
            // scroll.
            banner_obj.SetActive(false);
        }
    }

    /// <summary>
    /// 取得關卡
    /// </summary>
    /// <param name="isSuccess"></param>
    /// <param name="errorCode"></param>
    /// <param name="userData"></param>
    void OnPlayerStage(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Stage);
        }
        else
        {
            // On failure only a log line is written; no panel opens and the player gets no
            // message.
            UnityEngine.Debug.LogError("Request Player Stage Error!!!");
        }
    }


    /// <summary>
    /// 取得是否需要呼叫API取得旅行店家資料
    /// </summary>
    void CheckGetTravelShopData()
    {
        // The DataManager flag makes this one-shot: it is cleared before the request, so
        // re-entering the lobby does not ask again until the flag is set back.
        if (!MonoBehaviourSingleton<DataManager>.Instance.shouldGetTravelShopDataInGameLobby)
        {
            return;
        }
        MonoBehaviourSingleton<DataManager>.Instance.shouldGetTravelShopDataInGameLobby = false;
        MonoBehaviourSingleton<DataManager>.Instance.Player_Shop_Info(new int[] { 6 });
    }
    /// <summary>
    /// 檢查旅行商人開啟狀態
    /// </summary>
    void CheckGetTravelShopOpenStatus()
    {
        // 無資料不開啟
        if(MonoBehaviourSingleton<DataManager>.Instance.travelShopCloseTime == 0)
        {
            // A close time of 0 means no travel-shop data yet, and the button is left as it is.
            return;
        }
        // 確認結束時間
        CLASS.TimeLeftInfo timeLeftInfo = MonoBehaviourSingleton<GameManager>.Instance.CheckTimeLeft((long)MonoBehaviourSingleton<DataManager>.Instance.travelShopCloseTime, true);
        // 代表超過時間了
        if(timeLeftInfo.timeOut)
        {
            // SetActive is called only on a change, not every frame, while the countdown text
            // below is rewritten each frame.
            if(travelShop_btn.activeSelf)
            {
                travelShop_btn.SetActive(false);
            }
        }
        // 未超過時間
        else 
        {
            if(!travelShop_btn.activeSelf)
            {
                travelShop_btn.SetActive(true);
            }
            // 設定剩餘時間
            travelShop_btn.GetComponent<Text>("LimitTime_Text").text = timeLeftInfo.displayString;
        }
    }

    /// <summary> 已開始下載的 banner 網址 </summary>
    List<string> alreadyLoad = new List<string>();

    /// <summary> 已下載的 banner 圖片 </summary>
    Dictionary<string, Sprite> mSpriteDic = new Dictionary<string, Sprite>();


    /// <summary>
    /// 佇列資訊
    /// </summary>
    Queue<CLASS.QueueInfo> m_QueueInfo = new Queue<CLASS.QueueInfo>();
    /// <summary>
    /// 當前佇列資訊
    /// </summary>
    CLASS.QueueInfo m_CurrentQueueInfo;

    /// <summary>
    /// 設定Queue資訊
    /// </summary>
    void SetQueue(UnityEngine.Events.UnityAction action)
    {
        // Only queued here; nothing runs until NextQueue dequeues it.
        m_QueueInfo.Enqueue(new CLASS.QueueInfo(action));
    }

    /// <summary>
    /// 進入下一個Queue
    /// </summary>
    void NextQueue()
    {
        // Buttons are locked while queue items run, but not when a story event is already playing.
        if (!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying)
        {
            // 鎖定操作
            MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(true);
        }

        if (m_QueueInfo.Count > 0)
        {
            // The item that runs must end by calling NextQueue, directly or through a story
            // callback, or the queue stalls and the lock is never released.
            m_CurrentQueueInfo = m_QueueInfo.Dequeue();
            m_CurrentQueueInfo.action();
        }
        else
        {
            // Popups start only when the queue is drained, no event is playing and the lobby is
            // still shown; the unlock follows right after the chain's first step has been started.
            if (!MonoBehaviourSingleton<EventManager>.Instance.IsPlaying && IsIn)
            {
                // 檢查是否要顯示 popup
                CheckNextPopupState();
            }

            // 解除操作
            MonoBehaviourSingleton<GameManager>.Instance.SetButtonLock(false);
        }
    }
}
