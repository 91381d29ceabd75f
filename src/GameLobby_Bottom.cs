/*
 * Drives the lobby's bottom menu bar. Every button goes through one click handler, which opens a
 * panel, plays a sound, or toggles the menu's open and close animation. Three buttons (guild,
 * patron saint, practice) are gated by player level against a master-data unlock level found under
 * keys "1", "2" and "4". In and OnFocus use the same keys to grey or whiten those buttons. isClose
 * holds the menu state shared by ShowMenu, CloseUI and SetInfo, and char_id carries the party's
 * first character id from the party button to the member button.
 */
using ElneRo;
using UnityEngine;
using UnityEngine.UI;
using APIClass;

public class GameLobby_Bottom : GamePanel
{
    public Animation menu_animation;
    public GameObject menu_btn;
    public GameObject guild_btn;
    public GameObject practice_btn;
    public GameObject box_btn;
    public GameObject member_btn;
    public GameObject party_btn;
    public GameObject patronsaint_btn;
    public GameObject email_btn;

    /// <summary>
    /// Set only by the party button; the member button sends whatever is stored, so before any
    /// party click it sends "0".
    /// </summary>
    int char_id;

    /// <summary>
    /// True after ShowMenu has played "MenuClose"; In resets it to false without playing any
    /// animation.
    /// </summary>
    public bool isClose;

    private Color lock_color = Color.grey;
    private Color unlock_color = Color.white;

    void Start()
    {
        // Assigning with = replaces any handler already on each button instead of adding to it.
        EventListener.Get(menu_btn).onClick = OnClickFunction;
        EventListener.Get(box_btn).onClick = OnClickFunction;
        EventListener.Get(member_btn).onClick = OnClickFunction;
        EventListener.Get(party_btn).onClick = OnClickFunction;
        EventListener.Get(email_btn).onClick = OnClickFunction;
        EventListener.Get(guild_btn).onClick = OnClickFunction;
        EventListener.Get(patronsaint_btn).onClick = OnClickFunction;
        EventListener.Get(practice_btn).onClick = OnClickFunction;

        // The menu button gets no label; each of the others gets localized text on the Text looked
        // up by the name "Btn_Text".
        guild_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("024000048");
        practice_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("028000001");
        box_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("016000059");
        member_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("024000014");
        party_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("025000006");
        patronsaint_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("016000060");
        email_btn.GetComponent<Text>("Btn_Text").text = Localization.GetString("016000061");
    }

    /// <summary>
    /// Resets isClose and recolors the three level-gated buttons each time the panel comes in,
    /// before calling the base In.
    /// </summary>
    public override void In()
    {
        SetBtns();
        isClose = false;
        CheckLevelButtonStatus("1", guild_btn);
        CheckLevelButtonStatus("2", patronsaint_btn);
        CheckLevelButtonStatus("4", practice_btn);

        base.In();
    }

    /// <summary>
    /// Expects at least one argument. When the first one loads as true, the menu is closed if it is
    /// open; otherwise nothing happens.
    /// </summary>
    public override void SetInfo(params object[] _data)
    {
        if (_data[0].LoadBool())
        {
            CloseUI();
        }
    }

    void CloseUI()
    {
        // ShowMenu toggles, so this guard keeps an already closed menu from reopening.
        if (!isClose) ShowMenu();
    }

    #region SetBtns
    void SetBtns()
    {
    }

    void SetBtnText(GameObject btn_obj, string _text)
    {
        btn_obj.GetComponentInChildren<Text>().text = _text;
    }

    void SetBtnColor(GameObject btn, Color color)
    {
        btn.GetComponentInChildren<Text>().color = color;
        btn.GetComponentInChildren<Image>().color = color;
    }
    #endregion

    void ShowMenu()
    {
        // Picks the clip from the state before flipping it: from open (isClose false) it plays
        // "MenuClose" and sets isClose true, and the next call plays "MenuOpen".
        string anima = isClose ? "MenuOpen" : "MenuClose";

        isClose = !isClose;

        menu_animation.Play(anima, PlayMode.StopAll);
    }

    public override void OnFocus()
    {
        CheckLevelButtonStatus("1", guild_btn);
        CheckLevelButtonStatus("2", patronsaint_btn);
        CheckLevelButtonStatus("4", practice_btn);
    }

    void OnClickFunction(GameObject btn)
    {
        // Ignores every button while a menu clip runs, so a toggle is never cut off mid-clip and
        // isClose stays in step with what is shown.
        if (menu_animation.isPlaying) return;

        if (btn == menu_btn)
        {
            ShowMenu();
        }
        else if (btn == guild_btn)
        {
            // Opens the guild panel only when the player's level reaches the unlock level under
            // key "1"; for example, level 9 against act_lv 10 shows the toast instead.
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("1").act_lv)
            {
                AudioManager.Instance.PlayEffect("sys_ui_con02");
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Guild, 0f);
            }
            else
            {
                // The toast shows the localized message with the required level passed in as its
                // argument.
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000059", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("1").act_lv), 1f);
            }
        }
        else if (btn == practice_btn)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("4").act_lv)
            {
                AudioManager.Instance.PlayEffect("sys_ui_con02");
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.PracticeMenu, 0f);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000059", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("4").act_lv), 1f);
            }
        }
        else if (btn == box_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Bag, 0f);
        }
        else if (btn == member_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Sends char_id as a string to the unit selection panel before showing it.
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.PartyUnitSelect, ENUM.PanelType.Main, char_id.ToString());
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.PartyUnitSelect, 0f);
        }
        else if (btn == party_btn)
        {
            Player_Party party = MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Party();
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Looks up the active party by its number as a string key (use_party 2 reads "2") and
            // keeps that party's first id in char_id for the member button.
            char_id = party.party_data[party.use_party.ToString()][0];
            MonoBehaviourSingleton<PanelManager>.Instance.SetPanelInfo(ENUM.GamePanelType.Party, ENUM.PanelType.Main, char_id, party.use_party);
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Party, 0f);
        }
        else if (btn == patronsaint_btn)
        {
            if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("2").act_lv)
            {
                AudioManager.Instance.PlayEffect("sys_ui_con02");
                MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Guardian, 0f);
            }
            else
            {
                MonoBehaviourSingleton<PanelManager>.Instance.ShowToastMessage(Localization.GetString("015000059", MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData("2").act_lv), 1f);
            }
        }
        else if (btn == email_btn)
        {
            // Mail uses a different sound effect from the other panels.
            AudioManager.Instance.PlayEffect("sys_ui_bi");
            MonoBehaviourSingleton<PanelManager>.Instance.ShowPanel(ENUM.GamePanelType.Mail, 0f);
        }
    }

    /// <summary>
    /// Uses the same level test as the click gate: the button turns white when unlocked and gray
    /// when not, through SetColor on its transform.
    /// </summary>
    void CheckLevelButtonStatus(string key, GameObject btn)
    {
        if (MonoBehaviourSingleton<GameAPI>.Instance.GetPlayer_Me().user_data.level >= MonoBehaviourSingleton<GameAPI>.Instance.GetMaster_Data().ui_activate_data.GetData(key).act_lv)
        {
            btn.transform.SetColor(Color.white);
        }
        else
        {
            btn.transform.SetColor(Color.gray);
        }
    }
}
