using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using ElneRo;

/// <summary>
/// The guild panel's view for a player in no guild: the guilds to join (from the ALL corps query
/// that Guild_Main makes) and the icon picked for a new guild.
/// </summary>
public class Guild_NotJoinView : MonoBehaviour
{
    public Text guildList_text;
    public Image newGuildIcon_image;

    public void Init()
    {
        guildList_text.text = string.Empty;
    }

    public void SetNotJoinViewInfo()
    {
        List<string> names = new List<string>();
        APIClass.System_Corps_Query query = GameAPI.Instance.GetSystem_Corps_Query();
        if (query != null && query.corps_query_data != null)
        {
            foreach (APIClass.System_Corps_Query.Corps_Query_Data corps in query.corps_query_data.data_Dict.Values)
            {
                names.Add(corps.corps_name);
            }
        }
        guildList_text.text = string.Join("\n", names);
    }

    /// <summary>Shows the icon that Popup_SetGuildIcon handed to Guild_Main for the guild to create.</summary>
    public void SelectIcon()
    {
        string iconID = PanelManager.Instance.GetPanelScript<Guild_Main>(ENUM.GamePanelType.Guild, ENUM.PanelType.Main).guildIconID;
        newGuildIcon_image.sprite = SpriteManager.Instance.LoadSprite("guild_icon_guild" + iconID);
    }
}
