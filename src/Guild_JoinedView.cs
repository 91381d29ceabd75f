using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// The guild panel's view for a player who is in a guild: the guild's name, icon and join setting,
/// and its member list (from the SELF corps query and the member query that Guild_Main makes).
/// </summary>
public class Guild_JoinedView : MonoBehaviour
{
    public Text guildName_text;
    public Image guildIcon_image;
    public Text setting_text;
    public Text member_text;

    /// <summary>Clears what the last shown guild left.</summary>
    public void Init()
    {
        guildName_text.text = string.Empty;
        setting_text.text = string.Empty;
        member_text.text = string.Empty;
    }

    public void SetJoinedViewInfo()
    {
        guildName_text.text = GameAPI.Instance.GetSystem_Corps_Query().corps_query_data.GetDataByIndex(0).corps_name;
        List<string> names = new List<string>();
        foreach (APIClass.System_Corps_Query_Member.Corps_Member_Data member in GameAPI.Instance.GetSystem_Corps_Query_Member().corps_member.data_Dict.Values)
        {
            names.Add(member.nickname.str);
        }
        member_text.text = string.Join("\n", names);
    }

    public void UpdateName(string guildName)
    {
        guildName_text.text = guildName;
    }

    /// <summary>Icon ids run from "1"; the sprite is "guild_icon_guild" + id, as Popup_SetGuildIcon names them.</summary>
    public void UpdateIcon(string iconID)
    {
        guildIcon_image.sprite = SpriteManager.Instance.LoadSprite("guild_icon_guild" + iconID);
    }

    public void UpdateSetting(ENUM.GuildSetting guildType, int limitLevel)
    {
        setting_text.text = guildType + " Lv." + limitLevel;
    }
}
