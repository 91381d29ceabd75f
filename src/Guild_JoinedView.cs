/*
 * Fills the joined-guild screen from guild data already queried, then asks the server for the
 * applicant and message lists and rebuilds each pooled row list when its reply arrives. Member and
 * applicant rows are named after the player's uid. A click hands that uid and the row's index in
 * member_list or waiting_list to Guild_Option, and the public methods that take a listIndex expect
 * an index into that same list. Guild_Main is looked up through PanelManager on each use, which
 * loads the Guild group if it is not loaded yet. Init empties the rows and the message box;
 * SetJoinedViewInfo fills them again.
 */
using System.Collections.Generic;
using ElneRo;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Guild_Main's view while the player is in a guild: name, icon, member count, setting, the
/// member list and the applicants (a row opens Guild_Option), the guild's messages, and leaving the guild.
/// </summary>
public class Guild_JoinedView : MonoBehaviour
{
    public Text name_Text;
    public Image icon_Image;
    public Text persons_Text;
    public Text setting_Text;
    public GameObject member_Obj;
    public GameObject waiting_Obj;
    public GameObject message_Obj;
    public Guild_Option option_Obj;
    public GameObject icon_btn;
    public GameObject setting_btn;
    public InputField level_Input;
    public GameObject send_btn;
    public InputField message_Input;
    public GameObject exit_btn;

    /// <summary>
    /// Each list is spawned and despawned under its own tag, and every call here uses the matching
    /// tag for both.
    /// </summary>
    private const string MEMBER_TAG = "GUILD_MEMBER_OBJ", WAITING_TAG = "GUILD_WAITING_OBJ", MESSAGE_TAG = "GUILD_MESSAGE_OBJ";
    /// <summary>
    /// Rows are kept in spawn order, and the indexes given to Guild_Option point into these lists.
    /// RemoveAt shifts every later index down by one.
    /// </summary>
    private List<GameObject> member_list = new List<GameObject>(), waiting_list = new List<GameObject>(), message_list = new List<GameObject>();

    /// <summary>
    /// Localization keys for the rank names. Index = rank - 1 (as Guild_Option).
    /// </summary>
    private readonly string[] positionName = { "024000101", "024000092", "024000093", "024000094" };

    void Start()
    {
        // The member menu reports back to this view.
        option_Obj.joinedView = this;
        // All four buttons share OnClickFunction, which tells them apart by comparing the clicked
        // object with each button field.
        EventListener.Get(icon_btn).onClick = OnClickFunction;
        EventListener.Get(setting_btn).onClick = OnClickFunction;
        EventListener.Get(send_btn).onClick = OnClickFunction;
        EventListener.Get(exit_btn).onClick = OnClickFunction;
    }

    private Guild_Main Main
    {
        // GetPanelScript loads the Guild group on first use. It logs an error and returns null
        // when the Main part is not a Guild_Main.
        get { return PanelManager.Instance.GetPanelScript<Guild_Main>(ENUM.GamePanelType.Guild, ENUM.PanelType.Main); }
    }

    public void Init()
    {
        // All three row lists go back to their pools so a reopened view starts empty;
        // SetJoinedViewInfo and the two server replies refill them.
        PoolManager.Instance.DespawnList(MEMBER_TAG, member_list);
        PoolManager.Instance.DespawnList(WAITING_TAG, waiting_list);
        PoolManager.Instance.DespawnList(MESSAGE_TAG, message_list);
        message_Input.text = string.Empty;
    }

    public void SetJoinedViewInfo()
    {
        // The name is taken from the first entry of the cached guild query, so that query must
        // hold the player's own guild at index 0 before this runs.
        UpdateName(GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.GetDataByIndex(0).corps_name);
        // The sprite name is "guild_icon_guild" followed by the id; for example, id "3" loads
        // guild_icon_guild3.
        UpdateIcon(Main.guildIconID);
        // Members are built at once from the cached member query; applicants and messages arrive
        // later through their callbacks, each of which rebuilds its own list.
        SetMembers();
        GameAPI.Instance.System_Corps_Application_Query(OnSystem_Corps_Application_Query, false);
        GameAPI.Instance.System_Corps_Get_Message(OnSystem_Corps_Get_Message, false);
    }

    public void UpdateIcon(string iconId)
    {
        icon_Image.sprite = SpriteManager.Instance.LoadSprite("guild_icon_guild" + iconId);
    }

    public void UpdateName(string name)
    {
        name_Text.text = name;
    }

    public void UpdateSetting(ENUM.GuildSetting type, int limitLevel)
    {
        // Only the level is shown; for example, limitLevel 30 shows "Lv.30".
        setting_Text.text = "Lv." + limitLevel;
    }

    public void UpdatePosition(int listIndex, int position)
    {
        // position is a rank from 1 to 4, read at positionName[position - 1], so rank 1 reads the
        // first key. The text goes into the "Position_Text" child of the row at listIndex.
        Utility.GetComponent<Text>(member_list[listIndex], "Position_Text").text = Localization.GetString(positionName[position - 1]);
    }

    public void RemoveMember(int listIndex)
    {
        // The row is despawned while listIndex still points at it; after RemoveAt, every later
        // row's index is one lower.
        PoolManager.Instance.Despawn(MEMBER_TAG, member_list[listIndex]);
        member_list.RemoveAt(listIndex);
    }

    public void UpdateGuildPersons()
    {
        // Counts rows rather than query entries, so a removed member shows at once. For example,
        // 12 rows give the localized label, a space and "12".
        persons_Text.text = Localization.GetString("024000014") + " " + member_list.Count;
    }

    public void RemoveWaitingPlayer(int listIndex)
    {
        // The applicant row is dropped at once, but the member rows are rebuilt only when the
        // member query below succeeds.
        PoolManager.Instance.Despawn(WAITING_TAG, waiting_list[listIndex]);
        waiting_list.RemoveAt(listIndex);
        // An approved applicant is a member now.
        GameAPI.Instance.System_Corps_Query_Member(OnSystem_Corps_Query_Member, false);
    }

    private void SetMembers()
    {
        // The rows are rebuilt from scratch, so a second call, such as after an approval, does not
        // duplicate them.
        PoolManager.Instance.DespawnList(MEMBER_TAG, member_list);
        // me is the logged-in player's entry and is null when the uid is not in the member data;
        // it is used only for the setting button below.
        APIClass.System_Corps_Query_Member.Corps_Member_Data me = GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member.GetData(GameAPI.Instance.GetLogin().uid);
        foreach (string uid in GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member.data_Dict.Keys)
        {
            APIClass.System_Corps_Query_Member.Corps_Member_Data member = GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member.GetData(uid);
            // The new row is read back below as member_list.Count - 1, the last entry.
            GameObject row = PoolManager.Instance.SpawnInList(MEMBER_TAG, member_Obj, member_list);
            // The uid kept as the row's name is what OnClickMember passes to Guild_Option.
            row.name = uid;
            Utility.GetComponent<Text>(row, "Name_Text").text = DataManager.Instance.GetNickName(member.nickname);
            row.SetActive(true);
            UpdatePosition(member_list.Count - 1, member.position);
            EventListener.Get(row).onClick = OnClickMember;
        }
        // This runs after the loop, so the count covers every row just spawned.
        UpdateGuildPersons();
        // Only the leader changes the guild's setting.
        setting_btn.SetActive(me != null && me.position == 1);
    }

    private void OnClickMember(GameObject row)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        // IndexOf finds the row's current index, so a row clicked after earlier removals still
        // passes the right one. true marks a member row, while OnClickWaiting passes false for an
        // applicant row.
        option_Obj.SetInfo(true, row.name, member_list.IndexOf(row));
        option_Obj.SetPosition(row.transform);
    }

    private void OnClickWaiting(GameObject row)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        option_Obj.SetInfo(false, row.name, waiting_list.IndexOf(row));
        option_Obj.SetPosition(row.transform);
    }

    private void OnSystem_Corps_Query_Member(bool isSuccess, int errorCode, object userData)
    {
        // On failure the existing member rows stay as they are.
        if (isSuccess)
            SetMembers();
    }

    private void OnSystem_Corps_Application_Query(bool isSuccess, int errorCode, object userData)
    {
        // The rows are despawned before the success check, so a failed query leaves the applicant
        // list empty rather than stale.
        PoolManager.Instance.DespawnList(WAITING_TAG, waiting_list);
        if (!isSuccess)
            return;
        foreach (string uid in GameAPI.Instance.GetSystem_Corps_Application_Query().corps_application_query.data_Dict.Keys)
        {
            GameObject row = PoolManager.Instance.SpawnInList(WAITING_TAG, waiting_Obj, waiting_list);
            row.name = uid;
            Utility.GetComponent<Text>(row, "Name_Text").text = DataManager.Instance.GetNickName(GameAPI.Instance.GetSystem_Corps_Application_Query().corps_application_query.GetData(uid).nickname);
            EventListener.Get(row).onClick = OnClickWaiting;
            row.SetActive(true);
        }
    }

    private void OnSystem_Corps_Get_Message(bool isSuccess, int errorCode, object userData)
    {
        // Likewise, a failed query or a reply with no message_list leaves the message list empty.
        PoolManager.Instance.DespawnList(MESSAGE_TAG, message_list);
        if (!isSuccess || GameAPI.Instance.GetSystem_Corps_Get_Message().message_list == null)
            return;
        foreach (APIClass.System_Corps_Get_Message.Message_List message in GameAPI.Instance.GetSystem_Corps_Get_Message().message_list)
        {
            GameObject row = PoolManager.Instance.SpawnInList(MESSAGE_TAG, message_Obj, message_list);
            // Each row reads "nickname: message", with the nickname passed through
            // DataManager.GetNickName.
            Utility.GetComponent<Text>(row, "Text").text = DataManager.Instance.GetNickName(message.nickname) + ": " + message.message;
            row.SetActive(true);
        }
    }

    private void OnClickFunction(GameObject btn)
    {
        AudioManager.Instance.PlayEffect("sys_ui_con02");
        if (btn == icon_btn)
        {
            PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.SetGuildIcon, true);
            PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.SetGuildIcon);
        }
        else if (btn == setting_btn)
        {
            // The level comes from level_Input, with 1 as the second argument of LoadInt.
            int level = Utility.LoadInt(level_Input.text, 1);
            // The setting sent is ENUM.GuildSetting.Free with the entered level. On success
            // Guild_Main receives SetSetting, Free and that level through SetPanelInfo.
            GameAPI.Instance.System_Corps_Setting((int)ENUM.GuildSetting.Free, level, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                    PanelManager.Instance.SetPanelInfo(ENUM.GamePanelType.Guild, ENUM.PanelType.Main, ENUM.GuildSetting.SetSetting, ENUM.GuildSetting.Free, level);
                else
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
            }, true);
        }
        else if (btn == exit_btn)
        {
            // On failure the error code, turned into a string, is used as the localization key of
            // the message.
            GameAPI.Instance.System_Corps_Exit((isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                    Main.ExitGuildSuccess();
                else
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
            }, true);
        }
        else if (btn == send_btn && message_Input.text != string.Empty)
        {
            // An empty input sends nothing and shows no message.
            GameAPI.Instance.System_Corps_Send_Message(message_Input.text, (isSuccess, errorCode, userData) =>
            {
                if (isSuccess)
                {
                    // The input is cleared only on success, so a failed message stays in the box.
                    // Then the messages are fetched again so the new one appears.
                    message_Input.text = string.Empty;
                    GameAPI.Instance.System_Corps_Get_Message(OnSystem_Corps_Get_Message, false);
                }
                else
                    PanelManager.Instance.ShowCommonMessage(Localization.GetString("016000012"), Localization.GetString(errorCode.ToString()), MessageType.Confirm);
            }, true);
        }
    }
}
