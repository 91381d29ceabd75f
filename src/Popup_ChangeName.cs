/*
 * Runs a rename popup for either the player's nickname or the guild's name, with the mode given by
 * the ChangeNameType passed to SetInfo. SetInfo must run before In, because it fills the
 * localization key table and sets the mode that In uses to lay out the texts and load the current
 * name and quartz cost. Pressing OK checks length and legality again, then shows a confirmation:
 * free, paid, or not enough quartz. Confirming calls the server, and the success callback pushes
 * the new name to the panel that displays it and closes this popup.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using ElneRo;

public class Popup_ChangeName : GamePanel
{
    public GameObject ok_btn = null;
    public GameObject cancel_btn = null;    
    public Text title_text = null;
    public Text message_text = null;
    public Text tip_text = null;
    public InputField name_text = null;
    APIClass.Player_Me player = null;
    /// <summary>
    /// Set only by SetInfo. Every mode branch reads it, and any value other than Player is handled
    /// as the guild mode.
    /// </summary>
    ENUM.ChangeNameType changeType;
    string inputNickName = null;
    /// <summary>
    /// Maps readable names to localization ids. KeyListInit fills it and OnDisable empties it, so
    /// each opening rebuilds it through SetInfo.
    /// </summary>
    Dictionary<string, string> keyList = new Dictionary<string, string>();
    /// <summary>
    /// This is only a default. In overwrites it with the player or guild rename cost before the OK
    /// checks compare against it.
    /// </summary>
    int quartzAmount = 300;//修改名字消耗的結晶數量

    int max_textCount = 8;

    int maxIllegalLength = 642;
    int _byte = 3;
    void OnDisable()
    {
        // Emptying the table here lets KeyListInit fill it again on the next SetInfo without
        // hitting duplicate keys.
        keyList.Clear();
    }

    void Start()
    {
        EventListener.Get(ok_btn).onClick += OnCickFunction;
        EventListener.Get(cancel_btn).onClick += OnCickFunction;
        // onEndEdit fires when editing ends, so the name is validated as soon as the player leaves
        // the field, and the OK handler checks it again.
        name_text.onEndEdit.AddListener(s => SendNewNickName(name_text.textComponent));
    }

    public override void In()
    {
        // Relies on SetInfo having run first; with an empty keyList, the keyList lookups in either
        // setup method throw KeyNotFoundException.
        if (changeType == ENUM.ChangeNameType.Player)
            SetChangePlayerNameUI();
        else
            SetChangeGuildNameUI();

        base.In();
    }

    public override void SetInfo(params object[] _data)
    {
        KeyListInit();
        // The first argument must be a boxed ChangeNameType; a missing or differently typed value
        // makes this index or unboxing cast throw.
        changeType = (ENUM.ChangeNameType)_data[0];
    }

    void SetChangePlayerNameUI()
    {
        player = GameAPI.Instance.GetPlayer_Me();
        // Replaces the default cost with the player's rename cost from the cached user info, so
        // the tip text and ChangePlayerNameCheck use the same number.
        quartzAmount = GameAPI.Instance.GetPlayer_User_Info().userinfo_data.rename_cost;
        var userInfo = GameAPI.Instance.GetPlayer_User_Info().userinfo_data;

        name_text.text = DataManager.Instance.GetPlayerNickname();
        Utility.GetComponent<Text>(name_text.gameObject, "Placeholder").text = Localization.GetString(keyList["InputPlayerNameTip"]);
        Utility.GetComponent<Text>(ok_btn, "OK_Text").text = Localization.GetString(keyList["OK"]);
        Utility.GetComponent<Text>(cancel_btn, "Cancel_Text").text = Localization.GetString(keyList["Cancel"]);
        title_text.text = Localization.GetString(keyList["PlayerNameTitle"]);
        message_text.text = Localization.GetString(keyList["playerNameTip"]);
        // The cost line is the localized tip, a literal " [quartz] " token and the amount, so a
        // cost of 300 ends in " [quartz] 300". The free-first-change line is placed above it.
        string changeCostText = Localization.GetString(keyList["PlayerNameChangeTip"]) + " [quartz] " + quartzAmount;

        tip_text.text = Localization.GetString(keyList["FirstChangeFree"]) +"\n"+ changeCostText;
    }

    void SetChangeGuildNameUI()
    {
        // Treats the first entry of the cached guild query as the guild being renamed; its current
        // name prefills the field.
        var coprs_Data = GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.GetDataByIndex(0);
        quartzAmount = GameAPI.Instance.GetMaster_Data().game_settings_table_data.corps_name_change_cost;

        name_text.text = coprs_Data.corps_name;
        Utility.GetComponent<Text>(name_text.gameObject, "Placeholder").text = Localization.GetString(keyList["InputGuildNameTip"]);
        Utility.GetComponent<Text>(ok_btn, "OK_Text").text = Localization.GetString(keyList["OK"]);
        Utility.GetComponent<Text>(cancel_btn, "Cancel_Text").text = Localization.GetString(keyList["Cancel"]);
        title_text.text = Localization.GetString(keyList["GuildNameTitle"]);
        message_text.text = Localization.GetString(keyList["playerNameTip"]);
        // Unlike the player mode, the cost is passed as a format argument to the localized string
        // instead of being appended.
        string changeCostText = Localization.GetString(keyList["ChangeGuildTip"], quartzAmount);
        tip_text.text = changeCostText;
    }

    public void SendNewNickName(Text text)
    {
        // The byte limit is _byte * max_textCount = 3 * 8 = 24. A name that fails shows the length
        // error and leaves the field as typed.
        if (GameManager.Instance.CheckTextBytes(text.text, _byte*max_textCount) == false)
        {
            PanelManager.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]),
                                                            Localization.GetString(keyList["LengthError"]), MessageType.Confirm);
        }
        else if (GameManager.Instance.CheckTextLegal(text.text))
        {
            // The end-edit listener passes the field's own text component, so this copies the
            // displayed text back into the field. An illegal name keeps its text but shows the
            // name error.
            name_text.text = text.text;
        }
        else
        {
            PanelManager.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), 
                                                            Localization.GetString(keyList["NameError"]), MessageType.Confirm);
        }
    }


    void SendChangeName()
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        GameAPI.Instance.Player_Modify_Nickname(name_text.text, OnModifyNickName, true, null);
    }

    void SendChangeGuildName()
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        GameAPI.Instance.System_Corps_Edit(name_text.text, OnSystem_Corps_Edit, true, null);
    }

    void UpdateNickName()
    {
        // Hands the new name to the player info popup, whose SetInfo handles the "UpdateNickName"
        // command by setting its name text.
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.PlayerInfo, "UpdateNickName", name_text.text);
        PanelManager.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]),
                                                        Localization.GetString(keyList["ChangePlayerNameSuccess"]), MessageType.Confirm);
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ChangeName);
    }

    #region 遠端拿取資料的tool區
    void OnModifyNickName(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess == true)
        {
            // A successful rename first refreshes the player data. Only after that reply does
            // OnPlayerMe update the info popup and close this one.
            GameManager.Instance.Player_Me(OnPlayerMe);
        }
        else
        {
            // The error code itself serves as the localization key for the failure text.
            PanelManager.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
        }
    }

    void OnSystem_Corps_Edit(bool isSuccess, int errorCode, object user_data)
    {
        if (isSuccess == true)
        {
            PanelManager.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), Localization.GetString(keyList["ChangeGuildNameSuccess"]), MessageType.Confirm);
            // Writes the new name into the guild main panel before closing, since nothing in this
            // popup reloads guild data.
            PanelManager.Instance.GetPanelScript<Guild_Main>(ENUM.GamePanelType.Guild, ENUM.PanelType.Main).ChangeGuildName(name_text.text);
            PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ChangeName);
        }
        else
        {
            PanelManager.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
        }
    }

    void OnPlayerMe()
    {
        UpdateNickName();
    }
    #endregion

    void ChangePlayerNameCheck()
    {
        // A positive free-rename count skips the quartz check entirely. Accepting the dialog calls
        // SendChangeName.
        if (GameAPI.Instance.GetPlayer_Me().user_data.nickname_free > 0)
        {
            PanelManager.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), Localization.GetString(keyList["FirstChangePlayerNameTip"]), SendChangeName, null);
        }

        else if (DataManager.Instance.GetPlayerTotalQuartz() > quartzAmount)
        {
            // The balance must be strictly greater than the cost. With a cost of 300, a total of
            // 301 reaches this confirmation, but exactly 300 shows the not-enough message.
            var msg = Localization.GetString(keyList["ChangePlayerNameTip"], quartzAmount);
            PanelManager.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), msg, SendChangeName, null);
        }

        else
        {
            // Nothing is sent to the server here; the message uses the GotoBuyQuartz type.
            PanelManager.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), Localization.GetString(keyList["QuartzNotEnoughError"]), MessageType.GotoBuyQuartz);
        }
    }

    void ChangeGuildNameCheck()
    {
        // Guild renames have no free case and use the same strict comparison. The confirmation
        // reuses the player rename text with the cost as its argument.
        if (DataManager.Instance.GetPlayerTotalQuartz() > quartzAmount)
        {
            var msg = Localization.GetString(keyList["ChangePlayerNameTip"], quartzAmount);
            PanelManager.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), msg, SendChangeGuildName, null);
        }
        else
        {
            PanelManager.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]), Localization.GetString(keyList["QuartzNotEnoughError"]), MessageType.GotoBuyQuartz);
        }
    }

    void KeyListInit()
    {
        // Dictionary.Add throws on an existing key, so the table is filled only when empty, even
        // if SetInfo runs again before OnDisable clears it.
        if (keyList.Count == 0)
        {
            keyList.Add("PlayerNameTitle", "021000005");
            keyList.Add("playerNameTip", "021000006");
            keyList.Add("PlayerNameChangeTip", "021000009");
            keyList.Add("FirstChangeFree", "021000008");
            keyList.Add("InputPlayerNameTip", "021000007");
            keyList.Add("OK", "016000005");
            keyList.Add("Cancel", "016000006");
            keyList.Add("SystemTitle", "016000012");
            keyList.Add("FirstChangePlayerNameTip", "021000019");
            keyList.Add("ChangePlayerNameTip", "021000020");
            keyList.Add("QuartzNotEnoughError", "810000002");
            keyList.Add("LengthError", "024000097");
            keyList.Add("NameError", "024000036");
            keyList.Add("ChangePlayerNameSuccess", "021000018");

            keyList.Add("InputGuildNameTip", "024000103");
            keyList.Add("GuildNameTitle", "024000084");
            keyList.Add("ChangeGuildTip", "024000108");
            keyList.Add("ChangeGuildNameSuccess", "024000070");
        }
    }

    void OnCickFunction(GameObject btn)
    {
        if (btn == ok_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_con02");
            // Checks run in order, length then legality, and each failure returns before any cost
            // check or server call.
            if (GameManager.Instance.CheckTextBytes(name_text.text, _byte*max_textCount) == false)
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]),
                                                                Localization.GetString(keyList["LengthError"]), MessageType.Confirm);
                return;
            }
            if (GameManager.Instance.CheckTextLegal(name_text.text) == false)
            {
                PanelManager.Instance.ShowCommonMessage(Localization.GetString(keyList["SystemTitle"]),
                                                                Localization.GetString(keyList["NameError"]), MessageType.Confirm);
                return;
            }
            if (changeType == ENUM.ChangeNameType.Player)
                ChangePlayerNameCheck();
            else
                ChangeGuildNameCheck();
        }
        else if (btn == cancel_btn)
        {
            AudioManager.Instance.PlayEffect("sys_ui_clo");
            GamePanelManager.Instance.ClosePopup(ENUM.PopPanelType.ChangeName);
        }
    }
}
