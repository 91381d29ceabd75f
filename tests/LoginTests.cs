// From the Title panel a player signs in, picks a server, logs in (the character is created on 601) and reaches
// the lobby; and the start's checks (Opening to the Title panel, unknown panels reported).
using System;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using ENUM;
using Newtonsoft.Json.Linq;
using StandIn;
using UnityEngine;
using Xunit;

public class LoginTests
{
    const string LocalRead = "讀取本地資源中...";   // Title_Main's text while master data is read from the saved prefs

    static bool Created() { return ElneRo.API.EventLogs.Any(e => e.Key == "ROLE_CREATE"); }

    static string Status(Session s, string action, string request)
    {
        return (string)JObject.Parse(s.Server.Dispatcher.Answer(action, request))["status"];
    }

    /// <summary>Waits for the Title panel's server info, then taps to log in and waits for the lobby's top bar.</summary>
    /// <summary>Taps a message button once the message has opened (its buttons take taps after its enter tween).</summary>
    static void Confirm(Session s, string button)
    {
        s.Until(button);
        Player.Run(0.5f);
        s.Tap(button);
    }

    [Fact]
    public void NewPlayerPicksServerLogsInAndSeesTheLobby()
    {
        using (var s = new Session(account: "newcomer"))
        {
            ElneRo.API.EventLogs.Clear();
            s.Until("Touch to start");
            Assert.Contains("Title_Main/touchButton_Obj  [tap]", s.Screen);
            Assert.Contains("\"S1 Stand-in One\"", s.Screen);
            Assert.Equal("601", Status(s, "login", "{\"platform_id\":\"newcomer\",\"server_number\":\"S2\"}"));

            s.Tap("serverButton_Obj");
            s.Until("Popup_ChoiceServer/S2/serverNameText");
            s.Tap("Popup_ChoiceServer/S2");
            s.Until("Server_Text  \"S2 Stand-in Two\"");

            s.Tap("touchButton_Obj");
            s.Until("GameLobby_Top/name_Text");
            Player.RunUntil(() => !GamePanelManager.Instance.InTransition, 5);

            JObject user = s.Server.Dispatcher.Player.User;
            string screen = s.Screen;
            Assert.Contains("name_Text  \"" + (string)user["nickname"]["str"] + "\"", screen);
            Assert.Contains("lv_Text  \"" + (int)user["level"] + "\"", screen);
            Assert.Contains("gold_Text  \"" + (int)user["gold"] + "\"", screen);
            int quartz = ((JObject)s.Server.Dispatcher.Player.Data["quartz_data"]).Properties().Sum(p => (int)p.Value);
            Assert.Contains("diamond_Text  \"" + quartz + "\"", screen);
            Assert.Contains("stamina_Text  \"<color=#FFFFFFFF>" + (int)user["ap"] + "</color> / " + (int)user["ap_max"] + "\"", screen);
            Assert.True(Created(), "no character was created");
            Assert.Empty(Player.Exceptions);
            Assert.Equal("S2", DataManager.Instance.NowLoginServerId);
            Assert.Equal("200", Status(s, "login", "{\"platform_id\":\"newcomer\",\"server_number\":\"S2\"}"));

            // The first entry of the day shows the big banner, then the sign-in panel.
            s.Tap("Popup_BigBanner/close_btn");
            Assert.True(Player.RunUntil(() => GamePanelManager.Instance.CurrentPanel.type == GamePanelType.SignIn, 5));
            // Left, the popups run to their end, where the VIP dialog, on a day key of its own, is offered once today.
            s.TapWhenStill("Member_Top/Back_Btn");
            Assert.True(Player.RunUntil(() => ObscuredPrefs.GetInt(CONST.Player_Perfs_Key_Auto_Show_VIP + CONST.Player_Uid) == DateTime.Now.Day, 10));
        }
    }

    [Fact]
    public void SecondStartLogsInWithoutCreatingAndReadsSavedMasterData()
    {
        using (var first = new Session())
        {
            ElneRo.API.EventLogs.Clear();
            first.LogIn();
            Assert.True(Created());
            ElneRo.API.EventLogs.Clear();
            using (var second = new Session(dataPath: first.DataPath, server: first.Server))
            {
                second.Until(LocalRead);
                second.LogIn();
                Assert.False(Created(), "the second start created a character again");
                Assert.NotNull(GameAPI.Instance.GetMaster_Data().character_data);
            }
        }
    }

    [Fact]
    public void ChangedMasterVersionIsDownloadedAgain()
    {
        using (var first = new Session())
        {
            first.Until("Touch to start");
            string version = ObscuredPrefs.GetString("Master_Version");
            ObscuredPrefs.SetString("Master_Version", "stale");
            using (var second = new Session(dataPath: first.DataPath, server: first.Server))
            {
                bool localRead = false;
                Assert.True(Player.RunUntil(() => { localRead |= second.Screen.Contains(LocalRead); return second.Screen.Contains("Touch to start"); }, 30));
                Assert.False(localRead, "a changed master version was read from the saved prefs");
                Assert.Equal(version, ObscuredPrefs.GetString("Master_Version"));
            }
        }
    }

    [Fact]
    public void RenameWithAnEmptyNameIsRefused()
    {
        using (var s = new Session())
        {
            s.LogIn();
            Player.RunUntil(() => !GamePanelManager.Instance.InTransition, 5);
            Player.Run(1);
            s.Tap("playerInfo_btn");
            s.Until("Popup_PlayerInfo/changeName_btn");
            // The signature typed is saved at the end of editing, and shown again on the next opening.
            Assert.True(ScreenText.Type("Popup_PlayerInfo/signature_text", "Sea and sword"));
            Assert.True(Player.RunUntil(() => (string)s.Server.Dispatcher.Player.Data["signature"] == "Sea and sword", 5));
            s.TapSettled("Popup_PlayerInfo/back_btn");
            Assert.True(Player.RunUntil(() => !s.Screen.Contains("Popup_PlayerInfo/"), 5), s.Screen);
            s.TapSettled("playerInfo_btn");
            s.Until("Popup_PlayerInfo/signature_text  \"Sea and sword\"");
            s.TapSettled("changeName_btn");
            s.Until("Popup_ChangeName/ok_btn");

            // A name over the byte budget is refused as it is typed.
            Assert.True(ScreenText.Type("Popup_ChangeName/name_text", "ThisNameIsFarTooLongToKeep"));
            s.Until("message_Text  \"The name is too long.\"");
            Confirm(s, "Popup_CommonMessage/middle_Button");

            Assert.True(ScreenText.Type("Popup_ChangeName/name_text", ""));
            s.Tap("Popup_ChangeName/ok_btn");
            Confirm(s, "Popup_CommonMessage/left_Button");
            s.Until("message_Text  \"Request not accepted.\"");   // the server's 1002, shown by its trans key
            Assert.Equal("Hero", (string)s.Server.Dispatcher.Player.User["nickname"]["str"]);
            Assert.Contains("GameLobby_Top/name_Text  \"Hero\"", s.Screen);

            Confirm(s, "Popup_CommonMessage/middle_Button");
            Assert.True(ScreenText.Type("Popup_ChangeName/name_text", "Aki"));
            s.Tap("Popup_ChangeName/ok_btn");
            Confirm(s, "Popup_CommonMessage/left_Button");
            s.Until("GameLobby_Top/name_Text  \"Aki\"");
            Assert.Equal("Aki", (string)s.Server.Dispatcher.Player.User["nickname"]["str"]);
        }
    }

    [Fact]
    public void NoConnectionAtStartShowsTheRestartMessage()
    {
        using (var s = new Session())
        {
            // The server cannot be reached from the first frame on: Opening's ab_version fails.
            Environment.SetEnvironmentVariable("GAME_HOSTS", "login.example=127.0.0.1:1,cdn.example=127.0.0.1:1");
            s.Until("連線異常！");
            Assert.DoesNotContain("Title_Main", s.Screen);
        }
    }

    [Fact]
    public void UnknownPanelsAreReported()
    {
        using (var s = new Session())
        {
            s.Until("Touch to start");
            var errors = new List<string>();
            Application.LogCallback log = (condition, stack, type) => { if (type == LogType.Error) errors.Add(condition); };
            Application.logMessageReceived += log;
            try
            {
                PanelManager.Instance.ShowPopPanel((PopPanelType)9999);
                PanelManager.Instance.ShowPanel((GamePanelType)9999);
            }
            finally { Application.logMessageReceived -= log; }
            Assert.Contains(errors, e => e.Contains("PopPanelType.9999"));
            Assert.Contains(errors, e => e.Contains("GamePanelType.9999"));
            Assert.Contains("Title_Main/touchButton_Obj", s.Screen);
        }
    }
}
