/*
 * A top bar panel that shows the player's gold, quartz and stamina, a title sprite chosen by the
 * current panel, and back and buy buttons. Start routes every button, and the plus icon inside
 * each buy button, to one click handler that picks an action by comparing object identity. In
 * hooks the stamina text callback into GameManager, asks for fresh quartz and player data, and
 * picks the title. Out fades the title frame and OnOut unhooks the callback. The Refresh methods
 * copy values from DataManager and GameAPI into the labels and fall back to placeholder text when
 * no player data exists.
 */
using DG.Tweening;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

public class Member_Top : GamePanel
{

    #region Variables

    //title
    public Image title_Image;
    public GameObject Back_Btn;
    public GameObject TitleFrame_obj;
    public Image TitleText_Image;
    public Image TitleFrame_Image;

    //Gold
    public Text GoldAmount_Text;
    public GameObject GetGold_Button;
    //Gem
    public Text GemAmount_Text;
    public GameObject GetGem_Button;
    //Sushi
    public Text SushiAmount_Text;
    public Text SushiMax_Text;
    public GameObject GetSushi_Button;
    public Text reChargeTime_Text;

    /// <summary>
    /// Gates only the back button; while it is false, a back click matches no branch in
    /// OnClickFunction and does nothing.
    /// </summary>
    public bool CanBack=true;

    #endregion
    #region Methods

    #endregion
    void Start()
    {
       EventListener.Get(Back_Btn).onClick += OnClickFunction;
        EventListener.Get(GetGold_Button).onClick += OnClickFunction;
        EventListener.Get(GetGem_Button).onClick += OnClickFunction;
        EventListener.Get(GetSushi_Button).onClick += OnClickFunction;
        // The frame starts fully transparent so the fade in OnIn rises from 0 instead of jumping
        // down from a visible state.
        TitleFrame_obj.transform.SetAlpha(0);
        // Each plus icon gets its own listener, so a click on the icon or on its parent button
        // reaches the same branch of OnClickFunction.
        EventListener.Get(GetGold_Button.GetGameObject("PlusBtn_Image")).onClick += OnClickFunction;
        EventListener.Get(GetGem_Button.GetGameObject("PlusBtn_Image")).onClick += OnClickFunction;
        EventListener.Get(GetSushi_Button.GetGameObject("PlusBtn_Image")).onClick += OnClickFunction;
    }
    public override void In()
    {
        // Plain assignment replaces any earlier handler rather than adding one, and OnOut sets it
        // back to null, so this panel is the only receiver while it is shown.
        GameManager.Instance.onStamina = OnStamina;
        // Null is passed as the callback, so the labels change only through whatever refresh these
        // requests trigger elsewhere.
        GameManager.Instance.Player_Query_Quartz(null);//get quartz value to refresh
        GameManager.Instance.Player_Me(null);
        // The title is picked before base.In so the sprite is already correct as the panel
        // appears; the default type of 1 means a Stage panel shows the easy sprite.
        CheckTitleWrod();
        base.In();
    }
    protected override void OnOut()
    {
        // Without this, stamina countdown text would keep being written to a panel that is hidden.
        GameManager.Instance.onStamina = null;
    }

    protected override void OnIn()
    {
        {
            // A local float is tweened from 0 to 1 over 0.25 seconds, and each update pushes the
            // current value into the frame's alpha.
            var alpha =0f;
            DOTween.To(() => alpha, (x) => alpha = x, 1, 0.25f)
                .OnUpdate(() =>
                {
                    TitleFrame_obj.transform.SetAlpha(alpha);
                });
        }


    }
    public override void OnUpdated()
    {
        // Calls with the default type, so a Stage panel always gets the easy title here.
        CheckTitleWrod();
    }
    public override void Out(UnityEngine.Events.UnityAction action = null)
    {
        {
            var alpha = 1f;
            // base.Out runs right away rather than when the 0.25 second fade ends, so the fade and
            // the panel's exit overlap.
            DOTween.To(() => alpha, (x) => alpha = x, 0, 0.25f)
                .OnUpdate(() =>
                {
                    TitleFrame_obj.transform.SetAlpha(alpha);
                });
        }
        base.Out(action);
    }



    #region Callbacks

    /// <summary>
    /// Raises the click function event.
    /// </summary>
    /// <param name="btn">Button.</param>
    void OnClickFunction(GameObject btn)
    {

        // The back branch is tested first, and the buy branches test both the button and its plus
        // icon, because both were given listeners in Start.
        if (btn == Back_Btn&&CanBack)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            Debug.Log(btn.name);
            PanelManager.Instance.ShowPreviousPanel();
        }
        else if (btn == GetGold_Button || btn == GetGold_Button.GetGameObject("PlusBtn_Image"))
        {

            AudioManager.Instance.PlayEffect("sys_ui_con02");
            Debug.Log(btn.name);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.BuyGold);
        }
        else if (btn == GetGem_Button || btn == GetGem_Button.GetGameObject("PlusBtn_Image"))
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // The panel info must be set before ShowPanel so the IAP panel opens on its IAP page.
            PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.IAP, ENUM.PanelType.Main, new object[] { IAP_Main.Type.IAP });
            PanelManager.Instance.ShowPanel(ENUM.GamePanelType.IAP, 0f);
            Debug.Log(btn.name);
        }
        else if (btn == GetSushi_Button || btn == GetSushi_Button.GetGameObject("PlusBtn_Image"))

        { 
        AudioManager.Instance.PlayEffect("sys_ui_con02");
            Debug.Log(btn.name);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.BuyAp);
        }





    }
    #endregion
    /// <summary>
    /// 获取最新石头数值
    /// </summary>
    public void RefreshQuartzLabel()
    {
        if (GemAmount_Text != null)
        {
            // N0 adds group separators and no decimals, for example 12345 becomes "12,345" under
            // an English culture; a total of zero gives "0".
            GemAmount_Text.text = DataManager.Instance.GetPlayerTotalQuartz() != 0 ? DataManager.Instance.GetPlayerTotalQuartz().ToString("N0") : "0";
        }
    }
    /// <summary>
    /// 获取最新金币数值
    /// </summary>
    public void RefreshGoldLabel()
    {
        if (GoldAmount_Text != null)
        {
            // Without player data the label shows "0" and no exception is thrown.
            GoldAmount_Text.text = GameAPI.Instance.GetPlayer_Me() != null ? GameAPI.Instance.GetPlayer_Me().user_data.gold.ToString("N0") : "0";
        }
    }
    /// <summary>
    /// 获取最新体力数值
    /// </summary>
    public void RefreshStaminaLabel()
    {
        if (SushiAmount_Text != null)
        {
            // Missing player data shows "?" here and a maximum of " / 100" below.
            SushiAmount_Text.text = GameAPI.Instance.GetPlayer_Me() != null ? GameAPI.Instance.GetPlayer_Me().user_data.ap.ToString("N0") : "?";
        }

        if (SushiMax_Text != null)
        {
            SushiMax_Text.text = " / " + (GameAPI.Instance.GetPlayer_Me() != null ? GameAPI.Instance.GetPlayer_Me().user_data.ap_max.ToString("N0") : "100");
        }
        if (reChargeTime_Text != null && GameAPI.Instance.GetPlayer_Me() != null)
        {
            // The recharge timer's parent is shown only while stamina is below its maximum: ap 40
            // with ap_max 100 shows it, and 100 with 100 hides it. Without player data its
            // visibility is left as it was.
            reChargeTime_Text.transform.parent.gameObject.SetActive(GameAPI.Instance.GetPlayer_Me().user_data.ap < GameAPI.Instance.GetPlayer_Me().user_data.ap_max);
        }
    }

    void OnStamina(string text)
    {
        if (reChargeTime_Text != null)
        {
            // The text is shown exactly as GameManager supplies it.
            reChargeTime_Text.text = text;
        }
    }
        /// <summary>
        /// Picks the title sprite from the current panel's type; type matters only for Stage, where
        /// 1 gives the easy sprite and any other value the normal one. A panel type not listed
        /// keeps the previous sprite.
        /// </summary>
        public void CheckTitleWrod(int type=1)
        {
            switch (GamePanelManager.Instance.CurrentPanel.type)
            {
                case ENUM.GamePanelType.Arena:
                   title_Image.sprite = SpriteManager.Instance.LoadSprite("title_battle");
                    break;
                case ENUM.GamePanelType.Bag:
                    title_Image.sprite = SpriteManager.Instance.LoadSprite("title_bag");
                    break;
                case ENUM.GamePanelType.Cave:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_cave");
            break;
                case ENUM.GamePanelType.Equip:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_equip");
            break;
                case ENUM.GamePanelType.Event:
                case ENUM.GamePanelType.SignIn:
                case ENUM.GamePanelType.FirstPurchase:
                case ENUM.GamePanelType.EventIAP:
                    title_Image.sprite = SpriteManager.Instance.LoadSprite("title_event");
                    break;
                case ENUM.GamePanelType.FieldExploration:
                case ENUM.GamePanelType.ExploreChoiceDifficulty:
                    title_Image.sprite = SpriteManager.Instance.LoadSprite("title_explore");
                    break;            
                case ENUM.GamePanelType.Forging:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_strengthen");
            break;
                case ENUM.GamePanelType.GachaInfo:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_gacha");
            break;
                case ENUM.GamePanelType.Guardian:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_guardian");
            break;
                case ENUM.GamePanelType.Guild:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_guild");
            break;
                case ENUM.GamePanelType.IAP:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_purchase");
            break;
                case ENUM.GamePanelType.SPStage:
                case ENUM.GamePanelType.Improve:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_challenge");
            break;
                case ENUM.GamePanelType.Leaderboard:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_setting");
            break;
                case ENUM.GamePanelType.Mail:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_friend");
            break;
                case ENUM.GamePanelType.Mission:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_mission");
            break;
                case ENUM.GamePanelType.Party:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_team");
            break;
                case ENUM.GamePanelType.PartyUnitInfo:
                case ENUM.GamePanelType.PartyUnitSelect:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_member");
            break;
                case ENUM.GamePanelType.PracticeMenu:
                case ENUM.GamePanelType.Practice:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_practice");
            break;
                case ENUM.GamePanelType.Shop:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_shop");
            break;
                case ENUM.GamePanelType.Soul:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_soul_elc");
            break;
                case ENUM.GamePanelType.SoulWeapon:
            title_Image.sprite = SpriteManager.Instance.LoadSprite("title_soul_weapon");
            break;
                case ENUM.GamePanelType.Stage:
                    if (type == 1)
                    {
                        title_Image.sprite = SpriteManager.Instance.LoadSprite("title_story_easy");
                    }
                    else
                    {
                        title_Image.sprite = SpriteManager.Instance.LoadSprite("title_story_normal");
                    }
                    break;
                case ENUM.GamePanelType.TravelShop:
                    title_Image.sprite = SpriteManager.Instance.LoadSprite("title_travel_shop");
                    break;
            }
            // Runs for every panel type, including unlisted ones, and sizes the image to the
            // sprite's own pixel size, since the title sprites differ in size.
            title_Image.SetNativeSize();
        }
    }
