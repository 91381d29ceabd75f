/*
 * Lists the guilds of the cached guild query as pooled rows, sends a quick join, opens the icon
 * popup, and creates a guild. Creation checks the entered name locally first, then makes two
 * server calls, a create check and the create itself, carrying the name through both as userData.
 * Successful create and join replies are handed to Guild_Main.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guild_Main's view while the player is in no guild: the guild list of the ALL query, quick join,
/// and creating a guild (name, icon, create check, create).
/// </summary>
public class Guild_NotJoinView : MonoBehaviour
{
    public GameObject guild_Obj;
    public GameObject quickJoin_btn;
    public GameObject icon_btn;
    public GameObject create_btn;
    public InputField name_Input;
    public Image icon_Image;

    private const string GUILD_TAG = "GUILD_LIST_OBJ";
    /// <summary>
    /// Rows are named after each guild's key in the query data.
    /// </summary>
    private List<GameObject> guild_list = new List<GameObject>();

    /// <summary>
    /// The name check's byte budget: three bytes a character, eight characters (as Popup_ChangeName).
    /// </summary>
    private const int NAME_BYTES = 3 * 8;

    void Start()
    {
        EventListener.Get(quickJoin_btn).onClick = OnClickFunction;
        EventListener.Get(icon_btn).onClick = OnClickFunction;
        EventListener.Get(create_btn).onClick = OnClickFunction;
    }

    private Guild_Main Main
    {
        get { return PanelManager.Instance.GetPanelScript<Guild_Main>(ENUM.GamePanelType.Guild, ENUM.PanelType.Main); }
    }

    public void Init()
    {
        PoolManager.Instance.DespawnList(GUILD_TAG, guild_list);
        name_Input.text = string.Empty;
    }

    public void SetNotJoinViewInfo()
    {
        PoolManager.Instance.DespawnList(GUILD_TAG, guild_list);
        // With either the reply or its data null, the list stays empty, but the icon below is
        // still refreshed.
        if (GameAPI.Instance.GetSystem_Corps_Query() != null && GameAPI.Instance.GetSystem_Corps_Query().corps_query_data != null)
        {
            foreach (string key in GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.data_Dict.Keys)
            {
                GameObject row = PoolManager.Instance.SpawnInList(GUILD_TAG, guild_Obj, guild_list);
                row.name = key;
                Utility.GetComponent<Text>(row, "Name_Text").text = GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.GetData(key).corps_name;
                row.SetActive(true);
            }
        }
        SelectIcon();
    }

    public void SelectIcon()
    {
        // Uses Guild_Main's guildIconID, the same id sent with both create calls.
        icon_Image.sprite = SpriteManager.Instance.LoadSprite("guild_icon_guild" + Main.guildIconID);
    }

    private void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        if (btn == quickJoin_btn)
        {
            // No guild is chosen here; the reply goes to OnJoin.
            GameAPI.Instance.System_Corps_Join_Quickly(OnJoin, true);
        }
        else if (btn == icon_btn)
        {
            // false here, where Guild_JoinedView passes true.
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SetGuildIcon, false);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SetGuildIcon);
        }
        else if (btn == create_btn)
        {
            string name = name_Input.text;
            // An empty name and one over 24 bytes show the same message; legality is checked only
            // after the length passes.
            if (string.IsNullOrEmpty(name) || !GameManager.Instance.CheckTextBytes(name, NAME_BYTES))
                ShowMessage("024000097");
            else if (!GameManager.Instance.CheckTextLegal(name))
                ShowMessage("024000036");
            else
                GameAPI.Instance.System_Corps_Create_Check(name, Main.guildIconID, OnCreateCheck, true, name);
        }
    }

    private void ShowMessage(string key)
    {
        // Every error here shows the same title key. Server errors use the error code, as a
        // string, as the message key.
        PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(key), MessageType.Confirm);
    }

    private void OnCreateCheck(bool isSuccess, int errorCode, object userData)
    {
        // The name comes back as userData and is passed on again as userData, so OnCreate can hand
        // it to Guild_Main.
        if (isSuccess)
            GameAPI.Instance.System_Corps_Create(Utility.LoadString(userData), Main.guildIconID, OnCreate, true, userData);
        else
            ShowMessage(errorCode.ToString());
    }

    private void OnCreate(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
        {
            // The player's quartz is queried again before Guild_Main switches views.
            GameManager.Instance.Player_Query_Quartz();
            Main.CreateGuildSuccess(Utility.LoadString(userData));
        }
        else
            ShowMessage(errorCode.ToString());
    }

    private void OnJoin(bool isSuccess, int errorCode, object userData)
    {
        if (isSuccess)
            Main.JoinSuccess();
        else
            ShowMessage(errorCode.ToString());
    }
}
