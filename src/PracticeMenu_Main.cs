/*
 * Practice menu with three entries. Each entry unlocks once the player's level reaches an act_lv
 * from master ui_activate_data; a locked entry is grayed, shows a tip with the required level and
 * has no click handler. In localizes the labels, applies the lock state, loads the background and
 * calls base.In only when the preload callback fires. Two of the entries open their panels with
 * the first unit of party "1".
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using ElneRo;
using ENUM;

public class PracticeMenu_Main : GamePanel
{
    public GameObject button1;
    public GameObject button2;
    public GameObject button3;
    public RawImage bg_RawImage;

    void Awake()
    {
        // button1 gets no handler here. SetButtonStatus assigns or clears it and also overwrites
        // these two, and because it assigns with =, re-entering replaces handlers rather than
        // stacking them.
        EventListener.Get(button2).onClick = OnClick;
        EventListener.Get(button3).onClick = OnClick;
    }

    override public void In()
    {
        TempSetBtnText();
        // Runs on every In, so the lock state follows the player's current level each time the
        // panel is entered.
        SetButtonStatus();
        MonoBehaviourSingleton<AssetBundleManager>.Instance.LoadBackground("practice_bg", bg_RawImage);
        // base.In is deferred to the preload callback, so the panel finishes entering only after
        // loading reports done.
        MonoBehaviourSingleton<AssetBundleManager>.Instance.Preload(delegate
        {
            base.In();
        });
    }

    void SetButtonStatus()
    {
        // E.g. with act_lv 10, a player at level 9 takes the else branch and a player at level 10
        // or above unlocks the entry.
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("19").act_lv)
        {
            Utility.SetColor(button1.transform.Find("main"), Color.white);
            button1.transform.Find("unLockTip").gameObject.SetActive(false);
            EventListener.Get(button1).onClick = OnClick;
        }
        else
        {
            Utility.SetColor(button1.transform.Find("main"), Color.gray);
            button1.transform.Find("unLockTip").gameObject.SetActive(true);
            // The tip formats the required act_lv into a localized message.
            Utility.GetComponent<Text>(button1, "unLockTip/Tip_Text").text = ElneRo.Localization.GetString("016000076",
                ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("19").act_lv);
            // Clearing the handler makes the grayed button inert.
            EventListener.Get(button1).onClick = null;
        }
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("22").act_lv)
        {
            Utility.SetColor(button2.transform.Find("main"), Color.white);
            button2.transform.Find("unLockTip").gameObject.SetActive(false);
            EventListener.Get(button2).onClick = OnClick;
        }
        else
        {
            Utility.SetColor(button2.transform.Find("main"), Color.gray);
            button2.transform.Find("unLockTip").gameObject.SetActive(true);
            Utility.GetComponent<Text>(button2, "unLockTip/Tip_Text").text = ElneRo.Localization.GetString("016000076",
                ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("22").act_lv);
            EventListener.Get(button2).onClick = null;
        }
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("20").act_lv)
        {
            Utility.SetColor(button3.transform.Find("main"), Color.white);
            button3.transform.Find("unLockTip").gameObject.SetActive(false);
            EventListener.Get(button3).onClick = OnClick;
        }
        else
        {
            Utility.SetColor(button3.transform.Find("main"), Color.gray);
            button3.transform.Find("unLockTip").gameObject.SetActive(true);
            Utility.GetComponent<Text>(button3, "unLockTip/Tip_Text").text = ElneRo.Localization.GetString("016000076",
                ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("20").act_lv);
            EventListener.Get(button3).onClick = null;
        }
    }

    void TempSetBtnText()
    {
        // Fills each entry's label and tip text on every In.
        Utility.GetComponent<Text>(button1, "main/Btn_Text").text = ElneRo.Localization.GetString("028000001");
        Utility.GetComponent<Text>(button1, "BtnTip_Text").text = ElneRo.Localization.GetString("028000002");

		Utility.GetComponent<Text>(button2, "main/Btn_Text").text = ElneRo.Localization.GetString("030000099");
		Utility.GetComponent<Text>(button2, "BtnTip_Text").text = ElneRo.Localization.GetString("030000101");

        Utility.GetComponent<Text>(button3, "main/Btn_Text").text = ElneRo.Localization.GetString("030000098");
		Utility.GetComponent<Text>(button3, "BtnTip_Text").text = ElneRo.Localization.GetString("030000100");
    }

    void OnClick(GameObject btn)
    {
        if (btn == button1)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Practice);
        }
        else if(btn == button2)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // Assumes party "1" exists with at least one slot. Its first unit id is handed to the
            // SoulWeapon panel before the panel is shown.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.SoulWeapon,PanelType.Main,new System.Object[]{ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data["1"][0]});
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.SoulWeapon);
        }
        else if(btn == button3)
        {
            MonoBehaviourSingleton<AudioManager>.Instance.PlayEffect("sys_ui_con02");
            // The same first unit of party "1" is passed to the Soul panel.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(GamePanelType.Soul, PanelType.Main,new System.Object[]{ElneRo.MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party().party_data["1"][0]});
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(GamePanelType.Soul);
        }
    }
}
