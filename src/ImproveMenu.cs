/*
 * Shows a menu of six buttons, each opening another game panel once the player's level reaches an
 * unlock level read from master data. In() starts loading the background and a preload. The
 * preload callback fills the button labels and tip text, then calls the base In(). SetButtonStatus
 * is called directly from In() rather than from that callback; it either attaches OnClickFunction
 * or clears the handler on each button. OnClickFunction matches the clicked object against the six
 * fields to choose which panel to open.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

using ElneRo;
using APIClass;

public class ImproveMenu : GamePanel
{
    
    #region Field

    /// <summary>
    /// Each button object must have these children: main, main/Btn_Text, unLockTip,
    /// unLockTip/Tip_Text and BtnTip_Text. transform.Find returns null for a missing child, and the
    /// chained calls that follow would then throw.
    /// </summary>
    public GameObject button1;
    public GameObject button2;
    public GameObject button3;
    public GameObject button4;
    public GameObject button5;
    public GameObject button6;
    /// <summary>
    /// Receives the "explore_bg" background that In() requests from AssetBundleManager.
    /// </summary>
    public RawImage background_rawImage;
    /// <summary>
    /// Its text is filled inside the Preload callback, not when In() starts.
    /// </summary>
    public Text tip_text;
    

    #endregion

    
    #region Private Function
    
    #endregion


    #region Unity's Function

    void Start()
    {
    }

    /// <summary>
    /// The base In() is called inside the Preload callback, so the base entry step runs only after
    /// SetButton and the tip text have filled the labels.
    /// </summary>
    public override void In()
    {

        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("explore_bg", background_rawImage, true);
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(() =>
        {
            SetButton();

            tip_text.text = Localization.GetString("016000051");

            base.In();
            
        }, true);
        // This call is made in In() itself, not in the callback, so lock colours and click
        // handlers are applied on every In() call whenever the callback fires.
        SetButtonStatus();
        
    }
        #endregion

    #region Private Function
    void SetIcon()
    {

    }

    /// <summary>
    /// Runs the same unlock check for each button, comparing the player's level with the act_lv of
    /// a ui_activate_data entry. At or above that level, the main child is tinted white, the lock
    /// tip is hidden and OnClickFunction is attached. Below it, main is grey and the tip shows the
    /// required level through string 016000076. Example: with act_lv 10, player level 10 unlocks
    /// and level 9 stays locked.
    /// </summary>
    void SetButtonStatus()
    {

        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("26").act_lv)
        {
            Utility.SetColor(button1.transform.Find("main"), Color.white);
            
            button1.transform.Find("unLockTip").gameObject.SetActive(false);
            EventListener.Get(button1).onClick = OnClickFunction;

        }
        else
        {
            Utility.SetColor(button1.transform.Find("main"), Color.gray);
            button1.transform.Find("unLockTip").gameObject.SetActive(true);
            Utility.GetComponent<Text>(button1, "unLockTip/Tip_Text").text = Localization.GetString("016000076", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("26").act_lv);
            // Assigning null replaces any handler attached by an earlier SetButtonStatus call, so
            // a locked button ignores clicks.
            EventListener.Get(button1).onClick = null;
        }

        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("27").act_lv)
        {
            Utility.SetColor(button2.transform.Find("main"), Color.white);
            button2.transform.Find("unLockTip").gameObject.SetActive(false);
            EventListener.Get(button2).onClick = OnClickFunction;

        }
        else
        {
            Utility.SetColor(button2.transform.Find("main"), Color.gray);

            button2.transform.Find("unLockTip").gameObject.SetActive(true);
            Utility.GetComponent<Text>(button2, "unLockTip/Tip_Text").text = Localization.GetString("016000076", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("27").act_lv);
            EventListener.Get(button2).onClick = null;
        }

        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("28").act_lv)
        {
            Utility.SetColor(button3.transform.Find("main"), Color.white);
            button3.transform.Find("unLockTip").gameObject.SetActive(false);
            EventListener.Get(button3).onClick = OnClickFunction;

        }
        else
        {
            Utility.SetColor(button3.transform.Find("main"), Color.gray);
            button3.transform.Find("unLockTip").gameObject.SetActive(true);
            Utility.GetComponent<Text>(button3, "unLockTip/Tip_Text").text = Localization.GetString("016000076", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("28").act_lv);
            EventListener.Get(button3).onClick = null;
        }

        // The ids are not in button order: button4 is checked against entry 24, and button6 below
        // uses 25.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("24").act_lv)
        {
            Utility.SetColor(button4.transform.Find("main"), Color.white);
            button4.transform.Find("unLockTip").gameObject.SetActive(false);
            EventListener.Get(button4).onClick = OnClickFunction;

        }
        else
        {
            Utility.SetColor(button4.transform.Find("main"), Color.gray);
            button4.transform.Find("unLockTip").gameObject.SetActive(true);
            Utility.GetComponent<Text>(button4, "unLockTip/Tip_Text").text = Localization.GetString("016000076", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("24").act_lv);
            EventListener.Get(button4).onClick = null;
        }


        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("29").act_lv)
        {
            Utility.SetColor(button5.transform.Find("main"), Color.white);
            button5.transform.Find("unLockTip").gameObject.SetActive(false);
            EventListener.Get(button5).onClick = OnClickFunction;

        }
        else
        {
            Utility.SetColor(button5.transform.Find("main"), Color.gray);
            button5.transform.Find("unLockTip").gameObject.SetActive(true);
            Utility.GetComponent<Text>(button5, "unLockTip/Tip_Text").text = Localization.GetString("016000076", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("29").act_lv);
            EventListener.Get(button5).onClick = null;
        }

        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("25").act_lv)
        {
            Utility.SetColor(button6.transform.Find("main"), Color.white);
            button6.transform.Find("unLockTip").gameObject.SetActive(false);
            EventListener.Get(button6).onClick = OnClickFunction;

        }
        else
        {
            Utility.SetColor(button6.transform.Find("main"), Color.gray);
            button6.transform.Find("unLockTip").gameObject.SetActive(true);
            Utility.GetComponent<Text>(button6, "unLockTip/Tip_Text").text = Localization.GetString("016000076", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("25").act_lv);
            EventListener.Get(button6).onClick = null;
        }
    }

    /// <summary>
    /// Sets each button's title (main/Btn_Text) and subtitle (BtnTip_Text) from fixed localization
    /// keys. It is only called from the Preload callback in In().
    /// </summary>
    void SetButton()
    {
        Utility.GetComponent<Text>(button1, "main/Btn_Text").text = Localization.GetString("027000005");
        Utility.GetComponent<Text>(button2, "main/Btn_Text").text = Localization.GetString("027000007");
        Utility.GetComponent<Text>(button3, "main/Btn_Text").text = Localization.GetString("027000001");
        Utility.GetComponent<Text>(button4, "main/Btn_Text").text = Localization.GetString("034000011");
        Utility.GetComponent<Text>(button5, "main/Btn_Text").text = Localization.GetString("025000001");
        Utility.GetComponent<Text>(button6, "main/Btn_Text").text = Localization.GetString("031000027");

        Utility.GetComponent<Text>(button1, "BtnTip_Text").text = Localization.GetString("027000006");
        Utility.GetComponent<Text>(button2, "BtnTip_Text").text = Localization.GetString("027000008");
        Utility.GetComponent<Text>(button3, "BtnTip_Text").text = Localization.GetString("027000002");
        Utility.GetComponent<Text>(button4, "BtnTip_Text").text = Localization.GetString("034000012");
        Utility.GetComponent<Text>(button5, "BtnTip_Text").text = Localization.GetString("025000002");
        Utility.GetComponent<Text>(button6, "BtnTip_Text").text = Localization.GetString("031000028");
    }

    #endregion


    #region EventHandler
    /// <summary>
    /// Identifies the sender by reference equality against the six button fields; an object that
    /// matches none of them does nothing. The first three buttons all open SPStage and differ only
    /// in the StageType given for its Main section (Coin, Exp or Challenge). For all three, Bottom
    /// is set to SPParty, and both SetPanelInfo calls come before ShowPanel so the info is already
    /// set when the panel is shown.
    /// </summary>
    void OnClickFunction(GameObject btn)
    {
        if (btn == button1) //SP
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Main, ENUM.StageType.Coin);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom, ENUM.SelectType.SPParty);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.SPStage);
        }
        else if (btn == button2) //SP
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Main, ENUM.StageType.Exp);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom, ENUM.SelectType.SPParty);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.SPStage);
        }
        else if (btn == button3) //SP
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Main, ENUM.StageType.Challenge);
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom, ENUM.SelectType.SPParty);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.SPStage);
        }
        else if (btn == button4)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // This sets SPStage's Bottom info to Explore, while the panel shown next is
            // FieldExploration.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.SPStage, ENUM.PanelType.Bottom, ENUM.SelectType.Explore);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.FieldExploration);
        }
        else if (btn == button5)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Arena here, and Cave below, are shown without any SetPanelInfo call beforehand.
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Arena);
        }
        else if (btn == button6)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Cave);
        }
    }
    #endregion

    #region 一般事件或屬性
    #endregion

}
