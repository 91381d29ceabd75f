/*
 * Runs the monthly sign-in panel. On entry it loads the background, builds one pooled reward tile
 * for each day key of the current month from master data, shows the day's Spine character and
 * line, and picks the action button. Progress is read through playerSignInData. The daily claim
 * and the paid make-up claim both call the same reward request. On success each updates that form
 * locally, stamps the tile at index count minus one, refreshes the buttons and shows the reward.
 * Leaving clears textures and pooled tiles and lets the lobby continue its popups.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DG.Tweening;
using ENUM;
using Spine.Unity;
using System;
using ElneRo;

public class SignIn_Main : GamePanel
{
    /// <summary>
    /// Read through GameAPI on every access rather than kept in a field; the claim handlers write
    /// their counter updates through it.
    /// </summary>
    private APIClass.Event_Get_Sign_In_Form.Daily_Reward_Data playerSignInData { get { return GameAPI.Instance.GetEvent_Get_Sign_In_Form().daily_reward_data; } }
    /// <summary>
    /// Make-up cost in quartz: 20 while fewer than 1 purchase is recorded, otherwise 20 plus 10 per
    /// purchase beyond the first, so counts 0 and 1 cost 20, 2 costs 30 and 4 costs 50.
    /// </summary>
    private int patchQuartzCost { get { return (playerSignInData.buy_sign_in_conut < 1) ? 20 : (20 + (playerSignInData.buy_sign_in_conut - 1) * 10); } }
    private const string SIGN_IN_BG_WITHOUT_EFFECT_SPRITE_NAME = "sign_button1";
    private const string SIGN_IN_BG_WITH_EFFECT_SPRITE_NAME = "sign_button2";

    [SerializeField] public RawImage bg_RawImage;
    [SerializeField] public ScrollRect scrollRect;
    [SerializeField] public SkeletonGraphic charSpineScript;
    [SerializeField] public Text charMurmurText;
    [SerializeField] public GameObject switchToCharInfoBtnObj;
    [SerializeField] public GameObject patchBtnObj;
    [SerializeField] public GameObject confirmBtnObj;
    [SerializeField] public GameObject helpBtnObj;
    [SerializeField] public GameObject dailyRewardObj;

    private static UnityAction onInCallback;

    /// <summary>
    /// Tiles in the order the day keys were enumerated; SetRewarObjAsReceived indexes this list by
    /// day minus one.
    /// </summary>
    private List<GameObject> m_dailyRewardItemObjList = new List<GameObject>();
    private readonly string DAILY_REWARD_ITEM_OBJECT_TAG = "DAILY_REWARD_ITEM_OBJECT_TAG";

    private void Awake()
    {
        RegisterBtnsEvent();
        SetUILocalizationLabel();
    }

    private void RegisterBtnsEvent()
    {
        EventListener.Get(confirmBtnObj).onClick = OnClickFunction;
        EventListener.Get(patchBtnObj).onClick = OnClickFunction;
        EventListener.Get(switchToCharInfoBtnObj).onClick = OnClickFunction;
        EventListener.Get(helpBtnObj).onClick = OnClickFunction;
    }

    private void SetUILocalizationLabel()
    {
        patchBtnObj.GetComponent<Text>("Text").text = Localization.GetString("041000005");
    }

    /// <summary>
    /// Tells the buttons apart by comparing the clicked object with each serialized button; every
    /// button registered in Awake routes here.
    /// </summary>
    public void OnClickFunction(GameObject clickedObj)
    {
        if (clickedObj == confirmBtnObj)
        {
            //音效
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // 簽到
            if (playerSignInData.today_sign_in) return;
            else
            {
                // Reached only while today is unclaimed. On success the cached form is updated
                // locally, so a count of 4 becomes 5 and the tile at index 4 (day 5) is stamped
                // before SetButton re-evaluates; on failure the error code serves as the
                // localization key.
                GameAPI.Instance.Event_Get_Sign_In_Reward((isSuccess, errorCode, userData) =>
                {
                    if (isSuccess)
                    {
                        API.EventLog("DAILY_CHECK", new string[] { "1" });

                        playerSignInData.today_sign_in = true;
                        playerSignInData.month_sign_in_count++;
                        SetRewarObjAsReceived(playerSignInData.month_sign_in_count);
                        SetButton();
                        ShowReceivedReward();
                    }
                    else
                    {
                        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                    }
                });
            }
        }
        else if (clickedObj == patchBtnObj)
        {
            //音效
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Make-up claims are only possible after today's regular claim, the same state in
            // which SetButton shows this button.
            if (playerSignInData.today_sign_in == false) return;

            // The balance is read once when the dialog opens; the right-button closure compares
            // this captured value with the cost.
            int playerQuartz = DataManager.Instance.GetPlayerTotalQuartz();
            string msg = string.Format(Localization.GetString("041000006"), "<color=#60fdfbff>" + patchQuartzCost + "</color>");
            UnityAction buttonLeftAction = () =>
            {
                //音效
                AudioManager.Instance.PlayEffect("sys_ui_clo");
                PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
            };
            UnityAction buttonRightAction = () =>
            {
                //音效
                AudioManager.Instance.PlayEffect("sys_ui_con02");

                // With a cost of 30 and 25 quartz this goes to the buy-quartz prompt instead of
                // calling the server.
                if (playerQuartz >= patchQuartzCost)
                {
                    // On success the purchase count rises, so the next make-up costs 10 more (0 to
                    // 1 stays at 20), and today_sign_in is left untouched, keeping the make-up
                    // button up while missed days remain.
                    GameAPI.Instance.Event_Get_Sign_In_Reward((isSuccess, errorCode, userData) =>
                    {
                        if (isSuccess)
                        {
                            playerSignInData.buy_sign_in_conut++;
                            playerSignInData.month_sign_in_count++;
                            SetRewarObjAsReceived(playerSignInData.month_sign_in_count);
                            SetButton();

                            PanelManager.Instance.ClosePopPanel(PopPanelType.CommonMessage);
                            ShowReceivedReward();
                        }
                        else
                        {
                            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
                        }
                    });
                }
                else
                {
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString("810000002"), MessageType.GotoBuyQuartz);
                }
            };
            // Right button buys, left button cancels; the cost in the text is wrapped in a color
            // tag.
            PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), msg, buttonRightAction, buttonLeftAction);
        }
        else if (clickedObj == switchToCharInfoBtnObj)
        {
            // The month comes from the device clock, the day from the server's now_day; both serve
            // as string keys into the master reward table.
            string month = Utility.LoadString(DateTime.Now.Month, string.Empty);
            string day = Utility.LoadString(playerSignInData.now_day, string.Empty);
            string modelID = GameAPI.Instance.GetMaster_Data().daily_reward_data.GetData(month).day.GetData(day).model_id;
            if (Utility.StringCheck(modelID))
            {
                PanelManager.Instance.SetPanelInfo(GamePanelType.PartyUnitInfo, PanelType.Main, modelID);
                PanelManager.Instance.ShowPanel(GamePanelType.PartyUnitInfo);
            }
        }
        else if (clickedObj == helpBtnObj)
        {
            //音效
            AudioManager.Instance.PlayEffect("sys_ui_con02");
        }

    }

    /// <summary>
    /// The background shows itself when its own load finishes, independently of the preload, whose
    /// callback builds the UI before calling base.In.
    /// </summary>
    public override void In()
    {
        // 背景
        AssetBundleManager.Instance.LoadBackground("lobby_bg", bg_RawImage, true, () =>
        {
            bg_RawImage.transform.SetAlpha(1f);
        });
        AssetBundleManager.Instance.Preload(() =>
        {
            RefreshUI();
            base.In();
        });
    }

    protected override void OnIn()
    {
        // 滾到最上方
        scrollRect.verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// Returns to the pre-entry state: scrollbar at top, background transparent until the next load
    /// restores it, tiles back in the pool.
    /// </summary>
    private void Reset()
    {
        scrollRect.verticalScrollbar.value = 1f;
        bg_RawImage.transform.SetAlpha(0f);
        PoolManager.Instance.DespawnList(DAILY_REWARD_ITEM_OBJECT_TAG, m_dailyRewardItemObjList);
    }

    /// <summary>
    /// The lobby is asked for its next popup only when no event sequence is playing.
    /// </summary>
    protected override void OnOut()
    {
        bg_RawImage.texture = null;
        charSpineScript.skeletonDataAsset = null;
        Reset();

        if (!EventManager.Instance.IsPlaying)
            PanelManager.Instance.GetPanelScript<GameLobby_Main>(GamePanelType.GameLobby).CheckNextPopupState();
    }

    private void RefreshUI()
    {
        SetChar();
        CreateDailyRewardsAndSetInfo();
        SetButton();
    }

    private void SetChar()
    {
        string month = Utility.LoadString(DateTime.Now.Month, string.Empty);
        string day = Utility.LoadString(playerSignInData.now_day, string.Empty);

        // Zero scale hides the character until its Spine data loads; the callback loops idle on
        // track 0 and sets x scale to -1.2, mirroring it.
        charSpineScript.transform.localScale = Vector3.zero;

        // 角色
        if (Utility.StringCheck(GameAPI.Instance.GetMaster_Data().daily_reward_data.GetData(month).day.GetData(day).model_id))
        {
            UnityAction loadFinishCB = () =>
            {
                charSpineScript.Initialize(true);
                charSpineScript.AnimationState.SetAnimation(0, "idle", true);
                charSpineScript.transform.localScale = new Vector3(-1.2f, 1.2f, 1f);
            };

            AssetBundleManager.Instance.LoadCharacterSpine(GameAPI.Instance.GetMaster_Data().daily_reward_data.GetData(month).day.GetData(day).model_id, charSpineScript, false, loadFinishCB);
        }
        else
        {
            switchToCharInfoBtnObj.SetActive(false);
        }

        // 旁白
        if (Utility.StringCheck(GameAPI.Instance.GetMaster_Data().daily_reward_data.GetData(month).day.GetData(day).char_text))
        {
            // The line is localized from the char_text key; without one, the text's whole parent
            // container is hidden.
            charMurmurText.gameObject.SetActive(true);
            charMurmurText.text = Localization.GetString(GameAPI.Instance.GetMaster_Data().daily_reward_data.GetData(month).day.GetData(day).char_text);
        }
        else
        {
            charMurmurText.transform.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the result of the latest reward response, so it is only called after a successful
    /// Event_Get_Sign_In_Reward callback.
    /// </summary>
    private void ShowReceivedReward()
    {
        GameManager.Instance.ShowCommonObtain(
            new CLASS.ItemInfo[] {
                new CLASS.ItemInfo(){
                    count = GameAPI.Instance.GetEvent_Get_Sign_In_Reward().receive_list.quantity,
                    id = GameAPI.Instance.GetEvent_Get_Sign_In_Reward().receive_list.reward_id,
                    type = (ENUM.ItemOneSlotType)(GameAPI.Instance.GetEvent_Get_Sign_In_Reward().receive_list.reward_type),
                    lv = GameAPI.Instance.GetEvent_Get_Sign_In_Reward().receive_list.reward_lv
                }
            });
    }

    /// <summary>
    /// Rebuilds the month from scratch: old tiles go back to the pool, then one tile is spawned per
    /// day key and named after it.
    /// </summary>
    private void CreateDailyRewardsAndSetInfo()
    {
        string month = Utility.LoadString(DateTime.Now.Month, string.Empty);

        PoolManager.Instance.DespawnList(DAILY_REWARD_ITEM_OBJECT_TAG, m_dailyRewardItemObjList);
        foreach (string day in GameAPI.Instance.GetMaster_Data().daily_reward_data.GetData(month).day.data_Dict.Keys)
        {
            APIClass.Master_Data.Daily_Reward_Data.Day _day_data = GameAPI.Instance.GetMaster_Data().daily_reward_data.GetData(month).day.GetData(day);
            GameObject _go = PoolManager.Instance.SpawnInList(DAILY_REWARD_ITEM_OBJECT_TAG, dailyRewardObj, m_dailyRewardItemObjList);
            _go.name = day;

            if (_day_data.vip_lv > 0)
            {
                _go.transform.Find("Vip").gameObject.SetActive(true);
                _go.GetComponent<Text>("Vip/Text").text = "<color=#FAFF65FF>" + _day_data.vip_lv + "</color> <color=whit>X" + _day_data.vip_add + "</color>";
            }
            else
            {
                _go.transform.Find("Vip").gameObject.SetActive(false);
            }

            // 設定獎勵
            string reward_id = _day_data.reward_id;
            // Every reward entry writes into this one slot, so with several UnitData or ItemData
            // entries the last one stays shown; other types are skipped.
            Item_OneSlot2 giftItem = _go.GetComponentInChildren<Item_OneSlot2>(true);
            for (int j = 0; j < GameAPI.Instance.GetMaster_Data().giftbox_reward_data.GetData(reward_id).reward_list.Length; j++)
            {
                APIClass.Master_Data.Reward_Data.reward_list_data data = GameAPI.Instance.GetMaster_Data().giftbox_reward_data.GetData(reward_id).reward_list[j];
                // 單位
                if (data.type == (int)ItemOneSlotType.UnitData)
                {
                    // Collection items and units are set with a level. Only this unit branch
                    // enables long-press details.
                    if (DataManager.Instance.GetItemType(data.item_id) == (int)ItemType.COLLECTION_ITEM
                        || DataManager.Instance.GetItemType(data.item_id) == (int)ItemType.UNIT)
                    {
                        giftItem.SetInfo(data.item_id, data.count, data.lv, (ItemOneSlotType)data.type)
                            .EnableLongPressShowItemDetail()
                            .UsePreload();
                    }
                    else
                    {
                        giftItem.SetInfo(data.item_id, data.count, (ItemOneSlotType)data.type)
                            .EnableLongPressShowItemDetail()
                            .UsePreload();
                    }
                }
                // 道具
                else if (data.type == (int)ItemOneSlotType.ItemData)
                {
                    giftItem.SetInfo(data.item_id, data.count, (ItemOneSlotType)data.type)
                        .UsePreload();
                }
            }

            // 設定bg
            string _bgName = _day_data.show_reward_effect ? SIGN_IN_BG_WITH_EFFECT_SPRITE_NAME : SIGN_IN_BG_WITHOUT_EFFECT_SPRITE_NAME;
            // Below, a tile is stamped when its parsed day is at or below month_sign_in_count, and
            // its label is zero-padded (7 shows as 07).
            _go.GetComponent<Image>("Bg_Image").sprite = SpriteManager.Instance.LoadSprite(_bgName);

            // 領獎印章
            _go.transform.Find("Received").gameObject.SetActive(Utility.LoadInt(day, 0) <= playerSignInData.month_sign_in_count);
            // 第幾天
            _go.GetComponent<Text>("Text").text = Utility.LoadInt(day, 0).ToString("00");
            // Days after now_day are faded: with now_day 12, tiles 13 onward are at half alpha.
            if (Utility.LoadInt(day, 0) > playerSignInData.now_day)
            {
                _go.transform.SetAlpha(0.5f);
            }
            else _go.transform.SetAlpha(1f);

            if (Utility.LoadInt(day, 0) <= playerSignInData.month_sign_in_count)
            {
                _go.transform.Find("Received/whiteBg_Image").SetAlpha(0.5f);
            }
            giftItem.SetBlackMaskAlpha(0f);
            _go.SetActive(true);
        }
    }

    /// <summary>
    /// With now_day 10 and 8 claims, an unclaimed today shows the claim button and a claimed today
    /// the make-up button with its cost; once claims reach now_day only a dimmed claim button with
    /// another label remains.
    /// </summary>
    private void SetButton()
    {
        if (playerSignInData.now_day > playerSignInData.month_sign_in_count)
        {
            confirmBtnObj.SetActive(!playerSignInData.today_sign_in);
            patchBtnObj.SetActive(playerSignInData.today_sign_in);
            if (playerSignInData.today_sign_in)
            {
                patchBtnObj.GetComponent<Text>("Quartz/Text").text = patchQuartzCost.ToString();
                confirmBtnObj.SetActive(false);
                patchBtnObj.SetActive(true);
            }
            else
            {
                confirmBtnObj.transform.SetAlpha(1f);
                confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("041000004");
                confirmBtnObj.SetActive(true);
                patchBtnObj.SetActive(false);
            }
        }
        else
        {
            confirmBtnObj.transform.SetAlpha(0.5f);
            confirmBtnObj.GetComponent<Text>("Text").text = Localization.GetString("005000042");
            confirmBtnObj.SetActive(true);
            patchBtnObj.SetActive(false);
        }
    }

    /// <summary>
    /// Day 5 maps to element 4; this relies on the tiles having been spawned in day order starting
    /// at 1.
    /// </summary>
    private void SetRewarObjAsReceived(int day)
    {
        AudioManager.Instance.PlayEffect("sys_ui_su02");

        GameObject _go = m_dailyRewardItemObjList[(day - 1)];
        _go.transform.Find("Received").gameObject.SetActive(true);
        Color _color = _go.GetComponent<Image>("Received/whiteBg_Image").color;
        _color.a = 0.5f;
        _go.GetComponent<Image>("Received/whiteBg_Image").color = _color;
    }
}
