// Issue 15: guild, guardian, field exploration and missions, tapped through from the start against the server stand-in.
using System.Linq;
using Newtonsoft.Json.Linq;
using StandIn;
using Xunit;

public class GuildTests
{
    static void Settle()
    {
        Player.RunUntil(() => !GamePanelManager.Instance.InTransition, 5);
    }

    static void LogIn(Session s)
    {
        s.Until("Touch to start");
        s.Tap("touchButton_Obj");
        s.Until("GameLobby_Top/name_Text");
        Settle();
    }

    static JObject Guild(Session s) { return s.Server.Dispatcher.Player.Data["corps"] as JObject; }

    /// <summary>From the lobby to the guild panel's not-joined view with the guild list.</summary>
    static void OpenGuild(Session s)
    {
        s.Until("GameLobby_Bottom/guild_btn");
        Settle();
        s.Tap("GameLobby_Bottom/guild_btn");
        s.Until("Guild_Main/");
        Settle();
    }

    static void CreateGuild(Session s, string name)
    {
        OpenGuild(s);
        Assert.True(ScreenText.Type("noJoinView_obj/name_Input", name));
        s.Tap("noJoinView_obj/create_btn");
        s.Until("joinedView_obj/name_Text  \"" + name + "\"");
        Settle();
    }

    [Fact]
    public void NewPlayerQuickJoinsAGuildAndSeesItsMembers()
    {
        using (var s = new Session(account: "g1"))
        {
            LogIn(s);
            OpenGuild(s);
            s.Until("noJoinView_obj/1/Name_Text  \"Stand-in Guild\"");
            s.Tap("noJoinView_obj/quickJoin_btn");
            s.Until("joinedView_obj/name_Text  \"Stand-in Guild\"");
            s.Until("joinedView_obj/20001/Name_Text  \"Kael\"");
            string me = s.Server.Dispatcher.Player.Uid;
            Assert.Contains("joinedView_obj/" + me + "/Name_Text  \"Hero\"", s.Screen);
            Assert.Contains("joinedView_obj/persons_Text  \"Members 2\"", s.Screen);
            Assert.DoesNotContain("noJoinView_obj/quickJoin_btn", s.Screen);
            Assert.NotNull(Guild(s));
        }
    }

    [Theory]
    [InlineData("ThisNameIsFarTooLongForAGuild")]   // over the 24-byte budget
    [InlineData("text 022000001")]                   // a banned word (case ignored)
    public void AGuildNameTheCodeRefusesIsRefused(string name)
    {
        using (var s = new Session(account: "g2"))
        {
            LogIn(s);
            OpenGuild(s);
            Assert.True(ScreenText.Type("noJoinView_obj/name_Input", name));
            s.Tap("noJoinView_obj/create_btn");
            s.Until(name.Length > 24 ? "The name is too long." : "That name cannot be used.");
            Player.Run(0.5f);
            Assert.Null(Guild(s));
            Assert.Contains("noJoinView_obj/create_btn", s.Screen);
        }
    }

    [Fact]
    public void LeaderApprovesAnApplicant()
    {
        using (var s = new Session(account: "g3"))
        {
            LogIn(s);
            CreateGuild(s, "My Guild");
            s.Until("joinedView_obj/20002/Name_Text  \"Mira\"");
            Assert.Contains("joinedView_obj/persons_Text  \"Members 1\"", s.Screen);
            s.Tap("joinedView_obj/20002");
            s.Tap("option_Obj/add_btn");
            s.Until("joinedView_obj/persons_Text  \"Members 2\"");
            Assert.Equal(4, (int)Guild(s)["members"]["20002"]);
            Assert.Empty((JArray)Guild(s)["applications"]);
        }
    }

    [Fact]
    public void LeaderRejectsAnApplicant()
    {
        using (var s = new Session(account: "g5"))
        {
            LogIn(s);
            CreateGuild(s, "My Guild");
            s.Until("joinedView_obj/20002/Name_Text  \"Mira\"");
            s.Tap("joinedView_obj/20002");
            s.Tap("option_Obj/cancel_btn");
            Assert.True(Player.RunUntil(() => !s.Screen.Contains("\"Mira\""), 5), s.Screen);
            Assert.Contains("joinedView_obj/persons_Text  \"Members 1\"", s.Screen);
            Assert.Null(Guild(s)["members"]["20002"]);
            Assert.Empty((JArray)Guild(s)["applications"]);
        }
    }

    [Fact]
    public void MemberSendsAMessageAndTheLeaderChangesTheIcon()
    {
        using (var s = new Session(account: "g4"))
        {
            LogIn(s);
            CreateGuild(s, "Icons");
            Assert.Equal(900, DataManager.Instance.GetPlayerTotalQuartz());
            Assert.True(ScreenText.Type("joinedView_obj/message_Input", "Hello all"));
            s.Tap("joinedView_obj/send_btn");
            s.Until("\"Hero: Hello all\"");

            s.Tap("joinedView_obj/icon_btn");
            s.Until("Popup_SetGuildIcon/");
            Settle();
            s.Tap("Popup_SetGuildIcon/3");
            s.Tap("Popup_SetGuildIcon/change_btn");
            s.Until("Change Icon Success");
            Assert.Equal("3", (string)Guild(s)["image"]);
            Assert.Equal("3", PanelManagerGuild().guildIconID);
        }
    }

    static Guild_Main PanelManagerGuild()
    {
        return PanelManager.Instance.GetPanelScript<Guild_Main>(ENUM.GamePanelType.Guild, ENUM.PanelType.Main);
    }
}
