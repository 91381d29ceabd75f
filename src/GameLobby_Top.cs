/*
 * Drives the lobby's top bar. On each In it pulls the player record, sums the power of party "1",
 * fills the level, VIP, experience, gold, stamina and name labels, and decides whether the
 * first-purchase button shows. While the panel is in, GameManager's onStamina callback points at
 * OnStamina, so recharge text flows into reChargeTime_Text until OnOut or OnDisable clears it.
 * Every button, including the Plus_Btn children of the gold, diamond and stamina buttons, feeds
 * one click handler that opens the matching panel or popup. The Refresh methods are public so
 * single labels can be updated without rerunning In.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using ElneRo;
using ENUM;

public class GameLobby_Top : GamePanel
{
    public Image expBar_Image;
    public Text name_Text;
    public Text power_Text;
    /// <summary>
    /// Holds five zeros until GetMainParty copies party "1" in; if that party is missing, every
    /// slot is looked up as unit key "0".
    /// </summary>
    int[] main_party = new int[5];          //目前正在用的隊伍
    /// <summary>
    /// SetPartyPower adds to this value and GetPartyPower never clears it, so OnOut must reset it
    /// to 0 or the shown power would grow on every re-entry.
    /// </summary>
    int main_power = 0;                     //目前正在使用隊伍的power

    public Text lv_Text;
    public Text exp_Text;
    public Text vip_Text;
    public Text gold_Text;
    public Text diamond_Text;
    public Text stamina_Text;
    public Text reChargeTime_Text;

    public Animation playerInfoAnimation;

    public GameObject playerInfo_btn;
    public GameObject gold_btn;
    public GameObject diamond_btn;
    public GameObject stamina_btn;

    public GameObject infoClose_btn;

    public GameObject mission_btn;
    public GameObject login_btn;
    public GameObject firstpay_btn;
    public GameObject iap_btn;
    public GameObject top_btn;

    public GameObject reChargeTime_obj;
    public Image titleWord_Image;

    public GameObject vipCollider;   //儲值

    public Image exp_image;
    private string timeKey = "StaminaTimer_";
    private float countDownTime = 60;
    APIClass.Player_Me player;
    float m = 0, s = 0;
    /// <summary>
    /// Chooses which clip ShowUI plays next. In sets it false, so the first toggle after entering
    /// plays PlayerInfoClose.
    /// </summary>
    bool isClose = false;

    public Text power_Title_Text;


    void Start()
    {
        RegisterBtnEvent();

        // These labels are written once in Start, while In only rewrites values that depend on
        // player data.
        ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(mission_btn, "Btn_Text").text = ElneRo.Localization.GetString("016000053");
        ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(login_btn, "Btn_Text").text = ElneRo.Localization.GetString("041000004");
        ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(firstpay_btn, "Btn_Text").text = ElneRo.Localization.GetString("016000054");
        ElneRo.Utility.GetComponent<UnityEngine.UI.Text>(iap_btn, "Btn_Text").text = ElneRo.Localization.GetString("016000070");
        power_Title_Text.text = ElneRo.Localization.GetString("021000017");
    }

    /// <summary>
    /// Undoes what In set up: main_power goes back to 0 for the next sum, the stamina callback is
    /// detached, and both purchase buttons are hidden until In or ShowIapIcon shows them again.
    /// </summary>
    protected override void OnOut()
    {
        main_power = 0;
        MonoBehaviourSingleton<GameManager>.Instance.onStamina = null;
        firstpay_btn.SetActive(false);
        iap_btn.SetActive(false);
    }

    void RegisterBtnEvent()
    {
        EventListener.Get(playerInfo_btn).onClick += OnClickFunction;
        EventListener.Get(gold_btn).onClick += OnClickFunction;
        EventListener.Get(diamond_btn).onClick += OnClickFunction;
        EventListener.Get(stamina_btn).onClick += OnClickFunction;
        EventListener.Get(infoClose_btn).onClick += OnClickFunction;
        EventListener.Get(vipCollider).onClick += OnClickFunction;
        EventListener.Get(mission_btn).onClick += OnClickFunction;
        EventListener.Get(login_btn).onClick += OnClickFunction;
        EventListener.Get(firstpay_btn).onClick += OnClickFunction;
        EventListener.Get(top_btn).onClick += OnClickFunction;
        EventListener.Get(iap_btn).onClick += OnClickFunction;

        // The Plus_Btn children get the same handler; OnClickFunction matches them by looking them
        // up again under their parent.
        EventListener.Get(Utility.GetGameObject(gold_btn, "Plus_Btn")).onClick += OnClickFunction;
        EventListener.Get(Utility.GetGameObject(diamond_btn, "Plus_Btn")).onClick += OnClickFunction;
        EventListener.Get(Utility.GetGameObject(stamina_btn, "Plus_Btn")).onClick += OnClickFunction;
    }

    override public void In()
    {
        // GameManager pushes recharge countdown text through this callback into reChargeTime_Text
        // until it is set back to null.
        MonoBehaviourSingleton<GameManager>.Instance.onStamina = OnStamina;
        MonoBehaviourSingleton<GameManager>.Instance.Player_Query_Quartz(null);
        player = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
        // Order matters here. player must be fetched before any label reads user_data, and
        // GetPartyPower must run before SetPlayerInfo because SetPlayerInfo prints main_power.
        GetPartyPower();
        SetPlayerInfo();//填入玩家資訊
        isClose = false;
        RefreshUI();
        CheckShowFirstPurchaseButton();
        // base.In runs last, after every label has been filled.
        base.In();
    }

    void RefreshUI()
    {
        RefreshGoldLabel();
        RefreshStaminaLabel();
        RefreshNickNameLabel();
        RefreshLevelLabel();
        titleWord_Image.sprite = MonoBehaviourSingleton<SpriteManager>.Instance.LoadSprite("title_lobby");
        titleWord_Image.SetNativeSize();
    }

    void SetPlayerInfo()
    {
        name_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname();
        lv_Text.text = player.user_data.level + "";
        vip_Text.text = player.user_data.vip_level + "";
        power_Text.text = main_power + "";
        exp_Text.text = player.user_data.exp + " / " + player.user_data.next_exp;
        // Fill is exp over next_exp from the player record, e.g. 300 / 1200 gives 0.25.
        // RefreshExpLabel instead reads the target from master data and scales expBar_Image.
        exp_image.fillAmount = (float)player.user_data.exp / (float)player.user_data.next_exp;
    }

    void OnStamina(string text)
    {
        reChargeTime_Text.text = text;
    }

    void OnDisable()
    {
        MonoBehaviourSingleton<GameManager>.Instance.onStamina = null;
    }

    /// <summary>
    /// Sums power over every slot of party "1". Each slot id becomes a string key, and
    /// SetPartyPower adds that unit's power to main_power.
    /// </summary>
    void GetPartyPower()
    {
        GetMainParty();
        APIClass.Player_Unit player_unit = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Unit();
        for (int i = 0; i < main_party.Length; i++)
        {
            SetPartyPower(player_unit, main_party[i] + "");
        }
    }

    void GetMainParty()
    {
        APIClass.Player_Party main_party_data = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party();
        if (main_party_data.party_data.ContainsKey("1"))
            main_party = main_party_data.party_data["1"];
    }

    void SetPartyPower(APIClass.Player_Unit unit, string key)   //unit為玩家身上的人物清單，key為隊伍中的單個角色
    {
        // A slot id with no matching entry in the player's unit dictionary adds nothing.
        if (unit.unit_data.data_Dict.ContainsKey(key))
        {
            APIClass.Player_Unit.Unit_Data data = MonoBehaviourSingleton<DataManager>.Instance.GetUnitData(key);
            // The unit data is looked up by key through DataManager, converted to stat data,
            // turned into a power number and added to the running total.
            main_power += MonoBehaviourSingleton<CharacterStatManager>.Instance.Power(MonoBehaviourSingleton<CharacterStatManager>.Instance.ConvertToData(key, data));
        }
    }


    void ShowUI()
    {
        playerInfoAnimation.enabled = true;
        // When isClose is false this plays PlayerInfoClose and flips the flag to true, so the next
        // call plays PlayerInfoOpen; the two clips alternate on each click of infoClose_btn.
        string showType = isClose ? "PlayerInfoOpen" : "PlayerInfoClose";
        isClose = !isClose;
        playerInfoAnimation.Play(showType, PlayMode.StopAll);
    }

    void OnClickFunction(GameObject btn)
    {
        // While the slide animation runs, every button's click is dropped, not only
        // infoClose_btn's.
        if (playerInfoAnimation.isPlaying == true) return;
        if (btn == infoClose_btn)
        {
            ShowUI();
        }
        else if (btn == gold_btn || btn == Utility.GetGameObject(gold_btn, "Plus_Btn"))
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.BuyGold);
        }
        else if (btn == diamond_btn || btn == Utility.GetGameObject(diamond_btn, "Plus_Btn"))
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // SetPanelInfo runs before ShowPanel so the IAP panel receives IAP_Main.Type.IAP as
            // its mode. The VIP branch passes Type.Vip to the same panel.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, new System.Object[] { IAP_Main.Type.IAP });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.IAP);
        }
        else if (btn == stamina_btn || btn == Utility.GetGameObject(stamina_btn, "Plus_Btn"))
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPopPanel(PopPanelType.BuyAp);
        }
        else if (btn == vipCollider)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.IAP, PanelType.Main, new System.Object[] { IAP_Main.Type.Vip });
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.IAP);
        }
        else if (btn == playerInfo_btn || btn == top_btn)
        {
            // Opens the player info panel for the logged-in uid taken from the login record.
            APIClass.Login login = MonoBehaviourSingleton<GameAPI>.Instance.GetLogin();
            MonoBehaviourSingleton<GameManager>.Instance.ShowPlayerInfoPanel(login.uid);
        }
        else if (btn == mission_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Mission);
        }
        else if (btn == login_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.SignIn);
        }
        else if (btn == firstpay_btn)
        {
            // The first-purchase panel opens only after the server call reports success. On
            // failure, the error code as a string is the localization key of the message body.
            MonoBehaviourSingleton<GameAPI>.Instance.Event_First_Transaction((isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.FirstPurchase);
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
                        Localization.GetString("016000012"),
                        Localization.GetString(errorCode.ToString()),
                        ElneRo.MessageType.Confirm
                    );
                }
            });
        }
        else if (btn == iap_btn)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<GameAPI>.Instance.Event_Get_Iap_List((isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    // On success the event IAP panel opens only when the fetched list has
                    // is_activity set; otherwise nothing opens.
                    if (MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_Get_Iap_List().is_activity)
                    {
                        MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.EventIAP);
                    }
                    else
                    {
                    }
                }
                else
                {
                    MonoBehaviourSingleton<PanelManager>.Instance.ShowCommonMessage(
                        Localization.GetString("016000012"),
                        Localization.GetString(errorCode.ToString()),
                        ElneRo.MessageType.Confirm
                    );
                }
            });
        }
    }

    #region Info

    public void RefreshNickNameLabel()
    {
        name_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerNickname();
    }

    public void RefreshLevelLabel()
    {
        player = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
        lv_Text.text = player.user_data.level + "";
    }

    public void RefreshExpLabel()
    {
        player = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
        // The target exp comes from master data for level + 1, e.g. level 9 reads entry "10". With
        // exp 300 and target 1200, the bar's x scale becomes 0.25.
        int next_exp = MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().user_level_data.GetData((player.user_data.level + 1) + "").exp;
        exp_Text.text = player.user_data.exp + " / " + next_exp;
        // A zero target is mapped to 0 instead of being divided by.
        float exp_Percent = (next_exp != 0) ? ((float)player.user_data.exp / next_exp) : 0;
        expBar_Image.rectTransform.localScale = new Vector3(exp_Percent, 1, 1);
    }

    public void RefreshQuartzLabel()
    {
        if (diamond_Text != null)
        {
            diamond_Text.text = MonoBehaviourSingleton<DataManager>.Instance.GetPlayerTotalQuartz() + "";
        }
    }

    public void RefreshStaminaLabel()
    {
        player = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
        // ap above ap_max is printed in one color and otherwise in another, using rich text color
        // tags.
        string color = player.user_data.ap > player.user_data.ap_max ? "#FF4500FF" : "#FFFFFFFF";
        if (stamina_Text != null)
        {
            stamina_Text.text = "<color=" + color + ">" + player.user_data.ap + "</color> / " + player.user_data.ap_max;
        }
        // The recharge timer shows only while ap is below ap_max; at or above the cap it is
        // hidden.
        if (player.user_data.ap < player.user_data.ap_max)
            reChargeTime_obj.SetActive(true);
        else
            reChargeTime_obj.SetActive(false);
    }

    public void RefreshGoldLabel()
    {
        player = ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me();
        if (gold_Text != null)
        {
            gold_Text.text = player.user_data.gold + "";
        }
    }

    private void CheckShowFirstPurchaseButton()
    {
        bool hasEventData = MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction() != null;
        // If the event record is null, both flags stay false and the button hides.
        bool received = hasEventData && MonoBehaviourSingleton<GameAPI>.Instance.GetEvent_First_Transaction().received_status == 2;   //是否領取第一次課金步驟一的獎勵
        // The button shows only when event data exists and received_status is not 2.
        bool showIcon = hasEventData && !received;
        firstpay_btn.SetActive(showIcon);
    }

    #endregion

    #region EventFirstPay

    public void ShowIapIcon(bool show)
    {
        // SetActive is called only when the requested state differs from the current one.
        if (iap_btn.activeSelf != show)
        {
            iap_btn.SetActive(show);
        }
    }

    #endregion
}
