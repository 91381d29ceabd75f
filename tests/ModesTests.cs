using System;
using System.Linq;
using ElneRo;
using StandIn;
using Xunit;
using Xunit.Abstractions;

public class ModesTests
{
    readonly ITestOutputHelper output;
    public ModesTests(ITestOutputHelper output) { this.output = output; }

    // From the start as a new player: touch to start, the lobby with its first-entry banner and the sign-in panel closed.
    static void ToLobby(Session s)
    {
        Session.ObtainArt();
        s.ToLobby();
    }

    static string Text(string key) { return Localization.GetString(key); }

    [Fact]
    public void DailyDungeonFoughtToItsResult()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            s.Tap("GameLobby_Main/improve_btn");
            s.Settled(ENUM.GamePanelType.Improve);
            s.Tap("ImproveMenu/button1");
            s.Settled(ENUM.GamePanelType.SPStage);
            s.Until("stageOneSlot_obj/stageName_text  \"Gold Vault 1\"");
            Assert.Contains("SPStage_Main/limit_obj/Value_Text  \"3 / 5\"", s.Screen);
            s.Tap("SPStage_Main/stageOneSlot_obj/start_btn");
            s.Until("Gameplay_Main/wave_Text", 60);
            s.Until("Popup_SPStageFinish/", 120);
            // Dungeon_Fight_Victory's bonus loot is what the result shows.
            s.Until("Popup_SPStageFinish/gold_text  \"+200\"");
            Assert.Contains("Popup_SPStageFinish/3001/nameText  \"Forge Stone\"", s.Screen);
            Assert.Equal(2, (int)s.Server.Dispatcher.Player.Data["dungeon"]["1"]["count"]);
            Assert.Equal(Newtonsoft.Json.Linq.JTokenType.Null, s.Server.Dispatcher.Player.Data["current_dungeon"].Type);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void ArenaOpensAndACaveFloorIsFoughtToItsEnd()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            s.Tap("GameLobby_Main/improve_btn");
            s.Settled(ENUM.GamePanelType.Improve);
            s.Tap("ImproveMenu/button5");
            s.Settled(ENUM.GamePanelType.Arena);
            // Player_Ranking_Realtime: the opponents and the challenges left.
            s.Until("Arena_Main/20001/PlayerName_Text  \"Kael\"");
            Assert.Contains("Arena_Main/challengeTimesObj/Value_Text  \"<color=white>5 / 5</color>\"", s.Screen);
            s.Tap("Member_Top/Back_Btn");
            s.Settled(ENUM.GamePanelType.Improve);
            s.Tap("ImproveMenu/button6");
            s.Settled(ENUM.GamePanelType.Cave);
            Player.Run(2);
            // Cave_Current: the floor and the fights left today.
            Assert.Contains("Cave_Main/nowStage_Text  \"Now Stage 1\"", s.Screen);
            Assert.Contains("Cave_Main/partyPowerValue_Text  \"930\"", s.Screen);
            s.Tap("Cave_Main/start_Btn");
            s.Until("Gameplay_Main/wave_Text", 60);
            s.Until("Popup_BattleWin/", 120);
            // Cave_Fight_End took the win: the next floor is today's.
            Assert.True(Player.RunUntil(() => (int)s.Server.Dispatcher.Player.Data["cave"]["today_floor"] == 2, 10));
        }
    }

    [Fact]
    public void PracticeOpensFromTheLobby()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            s.Tap("GameLobby_Bottom/practice_btn");
            s.Settled(ENUM.GamePanelType.PracticeMenu);
            s.Tap("PracticeMenu_Main/button1");
            s.Settled(ENUM.GamePanelType.Practice);
            // Player_Practice_Query: the first unit's level in the first stat and its cost.
            s.Until("Practice_Main/practiceLvText  \"Practice Lv 0 / 10\"");
            Assert.Contains("Practice_Main/soulMineCostText  \" / 10\"", s.Screen);
            Assert.Empty(Player.Exceptions);
        }
    }
}
