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
        s.ToLobby();
    }

    static string Text(string key) { return Localization.GetString(key); }

    /// <summary>Lobby -> improve menu -> the mode's button, its panel settled.</summary>
    static void ToMode(Session s, string button, ENUM.GamePanelType panel)
    {
        s.Tap("GameLobby_Main/improve_btn");
        s.Settled(ENUM.GamePanelType.Improve);
        s.Tap("ImproveMenu/" + button);
        s.Settled(panel);
    }

    static Newtonsoft.Json.Linq.JToken Arena(Session s) { return s.Server.Dispatcher.Player.Data["arena"]; }
    static Newtonsoft.Json.Linq.JToken Cave(Session s) { return s.Server.Dispatcher.Player.Data["cave"]; }

    [Fact]
    public void DailyDungeonFoughtToItsResult()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            ToMode(s, "button1", ENUM.GamePanelType.SPStage);
            s.Until("stageOneSlot_obj/stageName_text  \"Gold Vault 1\"");
            Assert.Contains("SPStage_Main/limit_obj/Value_Text  \"3 / 5\"", s.Screen);
            Assert.Empty(s.Errors); // each difficulty's boss image is on the CDN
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
    public void ArenaChallengeFoughtToItsResult()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            ToMode(s, "button5", ENUM.GamePanelType.Arena);
            // Player_Ranking_Realtime: the opponents and the challenges left.
            s.Until("Arena_Main/20001/PlayerName_Text  \"Kael\"");
            Assert.Contains("Arena_Main/challengeTimesObj/Value_Text  \"<color=white>5 / 5</color>\"", s.Screen);
            Assert.Contains("Arena_Main/titleRankObj/Value_Text  \"50\"", s.Screen);
            // Challengetarget and Teaminfo, then the fight against Kael's team.
            s.Tap("Arena_Main/20001");
            s.Until("Gameplay_Main/time_Text", 60);
            s.Until("Popup_ArenaBattleResult/selfRankText", 120);
            // Challengeresult(true): the new rank and the rewards the server returned.
            Assert.Contains("Popup_ArenaBattleResult/selfRankText  \"" + string.Format(Text("033000023"), 45) + "\"", s.Screen);
            Assert.Contains("Popup_ArenaBattleResult/enemyPlayerNameText  \"Kael\"", s.Screen);
            Assert.Contains("Popup_ArenaBattleResult/rewardObj/Text  \"20\"", s.Screen);
            Assert.Equal(45, (int)Arena(s)["arena_rank"]);
            s.TapSettled("Popup_ArenaBattleResult");
            s.Settled(ENUM.GamePanelType.Arena);
            s.Until("Arena_Main/titleRankObj/Value_Text  \"45\"");
            Assert.Contains("Arena_Main/challengeTimesObj/Value_Text  \"<color=white>4 / 5</color>\"", s.Screen);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void ArenaMissionRewardClaimedReportsShownAndOpponentsChanged()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            s.Server.Dispatcher.Player.Data["missions"]["a1"]["status"] = 1;
            ToMode(s, "button5", ENUM.GamePanelType.Arena);
            s.Until("Arena_Main/20001/PlayerName_Text  \"Kael\"");
            // Player_Arena_Mission_List: the daily arena mission, done, with its reward.
            s.TapSettled("Arena_Main/rewarBtnObj");
            s.Until("Popup_ArenaChallengeReward/a1/confirmBtn");
            Assert.Contains("Popup_ArenaChallengeReward/a1/1/countText  \"500\"", s.Screen);
            Assert.Contains("Popup_ArenaChallengeReward/keepRankRewardObj/MissionTitle/Text  \"" + string.Format(Text("025000015"), "11~1000") + "\"", s.Screen);
            int gold = s.Server.Dispatcher.Player.Get("gold");
            // Mission_Complete: the reward obtained, the row claimed.
            s.TapSettled("Popup_ArenaChallengeReward/a1/confirmBtn");
            s.Until("Popup_CommonObtain/");
            Assert.DoesNotContain("Popup_ArenaChallengeReward/a1/confirmBtn", s.Screen);
            Assert.Equal(gold + 500, s.Server.Dispatcher.Player.Get("gold"));
            Assert.Equal(3, (int)s.Server.Dispatcher.Player.Data["missions"]["a1"]["status"]);
            s.Until("Popup_CommonObtain/confirm_Obj  [tap]");
            s.Tap("Popup_CommonObtain/confirm_Obj");
            s.TapSettled("Popup_ArenaChallengeReward/highestRewardTabObj");
            Assert.DoesNotContain("Popup_ArenaChallengeReward/a1/", s.Screen);
            s.TapSettled("Popup_ArenaChallengeReward/closeBtnObj");
            // Player_Ranking_Realtime_Dojo: the fights against the player.
            s.TapSettled("Arena_Main/arenaReportObj");
            s.Until("Popup_ArenaReport/20002/PlayerName/Text  \"Mira\"");
            Assert.Contains("Popup_ArenaReport/20002/Power/Value_Text  \"470\"", s.Screen);
            // The change-batch button: Player_Ranking_Realtime_List, then the refreshed list shows the next opponents.
            s.TapSettled("Popup_ArenaReport/closeBtnObj");
            Assert.DoesNotContain("Arena_Main/20003/", s.Screen);
            s.TapSettled("Arena_Main/changeBatchBtnObj");
            s.Until("Arena_Main/20003/PlayerName_Text  \"Toma\"");
            Assert.DoesNotContain("Arena_Main/20001/", s.Screen);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void ArenaWithNoChallengesLeftOffersToBuyOneUntilTheVipAllowanceIsUsed()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            Arena(s)["arena_remaining_count"] = 0;
            Arena(s)["buy_arena_count"] = 3;
            ToMode(s, "button5", ENUM.GamePanelType.Arena);
            s.Until("Arena_Main/20001/PlayerName_Text  \"Kael\"");
            // Every purchase the VIP level allows is used: the VIP tips instead of a fight.
            s.Tap("Arena_Main/20001");
            s.Until("Popup_VIPTips/UpText");
            Assert.Null(GameAPI.Instance.GetPlayer_User_Teaminfo());
            s.TapSettled("Popup_VIPTips/closeBtn");
            Arena(s)["buy_arena_count"] = 0;
            s.Tap("Member_Top/Back_Btn");
            s.Settled(ENUM.GamePanelType.Improve);
            s.Tap("ImproveMenu/button5");
            s.Settled(ENUM.GamePanelType.Arena);
            s.Until("Arena_Main/challengeTimesObj/Value_Text  \"<color=#FF3000FF>0 / 5</color>\"");
            // None left but purchases open: the price (15 quartz for the first) and Challengebuy on confirm.
            s.Tap("Arena_Main/20001");
            s.Until("Popup_CommonMessage/message_Text  \"" + string.Format(Text("025000041"), 15, 3) + "\"");
            int quartz = s.Server.Dispatcher.Player.TotalQuartz;
            s.TapSettled("Popup_CommonMessage/left_Button");
            s.Until("Arena_Main/challengeTimesObj/Value_Text  \"<color=white>1 / 5</color>\"");
            Assert.Equal(quartz - 15, s.Server.Dispatcher.Player.TotalQuartz);
            Assert.Equal(1, (int)Arena(s)["buy_arena_count"]);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void CaveFloorFoughtToItsResultGivesItsLootAndBuff()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            ToMode(s, "button6", ENUM.GamePanelType.Cave);
            // Cave_Current: the floor and the party.
            s.Until("Cave_Main/nowStage_Text  \"Now Stage 1\"");
            Assert.Contains("Cave_Main/partyPowerValue_Text  \"930\"", s.Screen);
            s.Tap("Cave_Main/start_Btn");
            s.Until("Gameplay_Main/wave_Text", 60);
            s.Until("Popup_BattleWin/", 120);
            // Cave_Fight_End(1) took the win: the next floor is today's.
            Assert.Equal(2, (int)Cave(s)["today_floor"]);
            s.Until("Popup_BattleWin/continueObj", 30);
            s.TapSettled("Popup_BattleWin/continueObj");
            // The cave result: the floor's loot Cave_Fight_Start returned.
            s.Until("CaveFinish/1/countText  \"300\"");
            Assert.Contains("CaveFinish/1001/nameText  \"Exp Potion\"", s.Screen);
            s.TapSettled("CaveFinish/continue_Btn");
            s.Settled(ENUM.GamePanelType.Cave);
            s.Until("Cave_Main/nowStage_Text  \"Now Stage 2\"");
            // The buff the floor gave (get_buff_list), taken on confirm; the buff list then holds it.
            s.Until("CaveBuffSelect/1/Name_Text  \"Vigor\"");
            s.TapSettled("CaveBuffSelect/confirm_Btn");
            s.TapSettled("Cave_Main/buff_Btn");
            s.Until("CaveBuffList/1/Count_Text  \"x1\"");
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void CaveStrongEnemyFoughtFromItsPopupAfterTheDropAndRewardLists()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            // A strong enemy out for 2 h 30 min, one fight.
            Cave(s)["enemy_list"] = new Newtonsoft.Json.Linq.JObject { ["1001"] = new Newtonsoft.Json.Linq.JObject { ["last_fight_count"] = 1, ["expired_at"] = Utility.GetUtcTimestamp() + 9000 } };
            ToMode(s, "button6", ENUM.GamePanelType.Cave);
            s.Until("Cave_Main/nowStage_Text  \"Now Stage 1\"");
            // The drop list: today's floor's reward; the reward list: every floor's.
            s.TapSettled("Cave_Main/drop_Btn");
            s.Until("CaveDrop/1/countText  \"300\"");
            Assert.Contains("CaveDrop/1001/nameText  \"Exp Potion\"", s.Screen);
            s.TapSettled("CaveDrop/close_Btn");
            s.TapSettled("Cave_Main/reward_Btn");
            s.Until("CaveRewardList/Floor_10/Floor_Text  \"Now Stage 10\"");
            Assert.Contains("CaveRewardList/1/countText  \"300\"", s.Screen);
            s.TapSettled("CaveRewardList/close_Btn");
            // The strong enemy with its power and the time left on its timer.
            s.TapSettled("Cave_Main/enemy_Btn");
            s.Until("CaveStrongEnemy/1001/Power_Text");
            Assert.Contains("CaveStrongEnemy/1001/Time_Text  \"" + GameManager.Instance.CheckTimeLeft(9000 - 30).displayString + "\"", s.Screen);
            int gold = s.Server.Dispatcher.Player.Get("gold");
            s.Tap("CaveStrongEnemy/1001/Fight_Btn");
            s.Until("Gameplay_Main/wave_Text", 60);
            s.Until("Popup_BattleWin/continueObj", 120);
            // Cave_Fight_End(1) ended the strong enemy's fight: its loot taken, the enemy gone, the floor kept.
            Assert.Equal(gold + 500, s.Server.Dispatcher.Player.Get("gold"));
            Assert.Null(Cave(s)["enemy_list"]["1001"]);
            Assert.Equal(1, (int)Cave(s)["today_floor"]);
            s.TapSettled("Popup_BattleWin/continueObj");
            s.Until("CaveFinish/1/countText  \"500\"");
            s.TapSettled("CaveFinish/continue_Btn");
            s.Settled(ENUM.GamePanelType.Cave);
            s.Until("Cave_Main/nowStage_Text  \"Now Stage 1\"");
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void CaveRefusesAnIllegalPartySweepsResetsAndBuysAReset()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            // Floor 10 asks for a party power the new player does not have; sweeping needs max floor 10.
            Cave(s)["today_floor"] = 10;
            ToMode(s, "button6", ENUM.GamePanelType.Cave);
            s.Until("Cave_Main/nowStage_Text  \"Now Stage 10\"");
            s.Tap("Cave_Main/start_Btn");
            s.Until(Text("031000042"));
            Assert.Equal(3, (int)Cave(s)["today_last_fight_count"]);
            s.TapSettled("Cave_Main/sweep_Btn");
            s.Until(Text("015000012"));
            // Reset: the free one (confirm, Cave_Reset, floor 1), then a bought one (20 quartz, Cave_Buy_Reset_Count).
            s.TapSettled("Cave_Main/restart_Btn");
            s.Until("Popup_CommonMessage/message_Text  \"" + Text("015000014") + "\"");
            s.TapSettled("Popup_CommonMessage/left_Button");
            s.Until("Cave_Main/nowStage_Text  \"Now Stage 1\"");
            Assert.Equal(0, (int)Cave(s)["today_last_reset_count"]);
            s.TapSettled("Cave_Main/restart_Btn");
            s.Until("Popup_CommonMessage/message_Text  \"" + Localization.GetString("031000035", 20) + "\"");
            int quartz = s.Server.Dispatcher.Player.TotalQuartz;
            s.TapSettled("Popup_CommonMessage/left_Button");
            s.Until("Cave_Main/resetTime_Text  \"" + Localization.GetString("031000009", 1) + "\"");
            Assert.Equal(quartz - 20, s.Server.Dispatcher.Player.TotalQuartz);
            // With floor 10 reached, Cave_Sweep clears floors 1 to 5 and shows what they gave.
            Cave(s)["max_floor"] = 10;
            s.Tap("Member_Top/Back_Btn");
            s.Settled(ENUM.GamePanelType.Improve);
            s.Tap("ImproveMenu/button6");
            s.Settled(ENUM.GamePanelType.Cave);
            s.TapSettled("Cave_Main/sweep_Btn");
            s.Until("CaveSweepResult/Floor_5/Floor_Text");
            Assert.Contains("CaveSweepResult/1/countText  \"300\"", s.Screen);
            Assert.Equal(6, (int)Cave(s)["today_floor"]);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void DailyDungeonRefusesWithNoFightsLeftAndSweepsAThreeStarDifficulty()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            var dungeon = new Newtonsoft.Json.Linq.JObject { ["count"] = 0, ["stars"] = new Newtonsoft.Json.Linq.JObject() };
            s.Server.Dispatcher.Player.Data["dungeon"] = new Newtonsoft.Json.Linq.JObject { ["1"] = dungeon };
            ToMode(s, "button1", ENUM.GamePanelType.SPStage);
            s.Until("SPStage_Main/limit_obj/Value_Text  \"0 / 5\"");
            // No fights left: the start button only plays its sound; no Dungeon_Fight_Start.
            s.TapSettled("SPStage_Main/stageOneSlot_obj/start_btn");
            Player.Run(1);
            Assert.Equal(ENUM.GamePanelType.SPStage, GamePanelManager.Instance.CurrentPanel.type);
            Assert.Null(s.Server.Dispatcher.Player.Data["current_dungeon"]);
            // Three stars won on the first difficulty: its button sweeps (Dungeon_Sweep) and the result shows the loot.
            dungeon["count"] = 1;
            dungeon["stars"]["1"] = 3;
            s.Tap("Member_Top/Back_Btn");
            s.Settled(ENUM.GamePanelType.Improve);
            s.Tap("ImproveMenu/button1");
            s.Settled(ENUM.GamePanelType.SPStage);
            s.Until("SPStage_Main/limit_obj/Value_Text  \"1 / 5\"");
            int gold = s.Server.Dispatcher.Player.Get("gold");
            s.TapSettled("SPStage_Main/stageOneSlot_obj/start_btn");
            s.Until("Popup_SPStageSweepResult/rewardOneSlot_obj/gold_text  \"+ 200\"");
            // Then the bonus row, shown once the run's items are.
            s.Until("Popup_SPStageSweepResult/rewardOneSlot_obj/1003/nameText  \"Gift Box\"");
            // Its slider and its scroll view follow each other (the slider's 0 is the top).
            var sweep = PanelManager.Instance.GetPopPanelScript<Popup_SPStageSweepResult>(ENUM.PopPanelType.SPStageSweepResult);
            sweep.bar.value = 0.25f;
            Assert.Equal(0.75f, sweep.scrolRect.verticalNormalizedPosition);
            Player.Step();
            sweep.scrolRect.verticalNormalizedPosition = 1f;
            Player.Step();
            Assert.Equal(0f, sweep.bar.value);
            Assert.Equal(0, (int)dungeon["count"]);
            Assert.Equal(gold + 200, s.Server.Dispatcher.Player.Get("gold"));
            Assert.Contains("SPStage_Main/limit_obj/Value_Text  \"0 / 5\"", s.Screen);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void LostCaveAndArenaFightsAreReported()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            // The first cave floor's enemy is far too strong.
            GameAPI.Instance.GetMaster_Data().enemy_group_data.GetData("g1").enemy_list[0].lv = 400;
            ToMode(s, "button6", ENUM.GamePanelType.Cave);
            s.Until("Cave_Main/nowStage_Text  \"Now Stage 1\"");
            s.Tap("Cave_Main/start_Btn");
            s.Until("Popup_CommonMessage/message_Text  \"" + Text("battle_defeat") + "\"", 120);
            // Cave_Fight_End(0): the floor stays, its pending loot is dropped; the message goes back to the cave.
            Assert.True(Player.RunUntil(() => s.Server.Dispatcher.Player.Data["cave_loot"].Type == Newtonsoft.Json.Linq.JTokenType.Null, 5));
            Assert.Equal(1, (int)Cave(s)["today_floor"]);
            Assert.Equal(2, (int)Cave(s)["today_last_fight_count"]);
            s.TapSettled("Popup_CommonMessage/middle_Button");
            s.Settled(ENUM.GamePanelType.Cave);
            s.Until("Cave_Main/nowStage_Text  \"Now Stage 1\"");
            // An arena fight lost to an opponent team far too strong: Challengeresult(false), the rank kept.
            s.Tap("Member_Top/Back_Btn");
            s.Settled(ENUM.GamePanelType.GameLobby);
            ToMode(s, "button5", ENUM.GamePanelType.Arena);
            // The menu load after the cave fight drew the next opponents.
            s.Until("Arena_Main/20002/PlayerName_Text  \"Mira\"");
            s.Tap("Arena_Main/20002");
            Assert.True(Player.RunUntil(() => GameAPI.Instance.GetPlayer_User_Teaminfo() != null, 10));
            GameAPI.Instance.GetPlayer_User_Teaminfo().teaminfo_data[0].lv = 400;
            s.Until("Popup_ArenaBattleResult/selfRankText", 120);
            Assert.Contains("Popup_ArenaBattleResult/selfRankText  \"" + string.Format(Text("033000023"), 50) + "\"", s.Screen);
            Assert.Contains("Popup_ArenaBattleResult/rewardObj/Text  \"5\"", s.Screen);
            Assert.Equal(50, (int)Arena(s)["arena_rank"]);
            Assert.Equal(Newtonsoft.Json.Linq.JTokenType.Null, s.Server.Dispatcher.Player.Data["arena_target"].Type);
            Assert.Empty(Player.Exceptions);
        }
    }

    [Fact]
    public void PracticeLevelRaisedFromTheLobby()
    {
        using (var s = new Session())
        {
            ToLobby(s);
            // Soul mine by play: stage 1001 drops 10.
            s.SweepStage("1001");
            Assert.Equal(10, s.Server.Dispatcher.Player.ItemCount("practice_item_1"));
            s.TapSettled("Member_Top/Back_Btn");
            s.Settled(ENUM.GamePanelType.GameLobby);
            s.Tap("GameLobby_Bottom/practice_btn");
            s.Settled(ENUM.GamePanelType.PracticeMenu);
            s.Tap("PracticeMenu_Main/button1");
            s.Settled(ENUM.GamePanelType.Practice);
            // Player_Practice_Query: every unit, each at level 0 in its first stat, with its cost in soul mine.
            foreach (string unit in new[] { "115", "117", "105", "107" })
            {
                s.Tap("Member_Bot/" + unit);
                s.Until("Practice_Main/characterFrameScript/level_Text  \"Lv." + s.Server.Dispatcher.Player.Units[unit]["lv"] + "\"");
                Assert.Contains("Practice_Main/practiceLvText  \"Practice Lv 0 / 10\"", s.Screen);
            }
            Assert.Contains("Practice_Main/soulMineHaveText  \"10\"", s.Screen);
            // The stat buttons switch the stat; the first is raised.
            s.Tap("Practice_Main/2");
            s.Until("Practice_Main/stateTitleText  \"Magic Attack\"");
            s.Tap("Practice_Main/1");
            s.Until("Practice_Main/stateTitleText  \"Physical Attack\"");
            // Player_Practice_Lv_Up: one level of unit 107 for 10 soul mine.
            s.TapSettled("Practice_Main/practiceBtnObj");
            s.Until("Practice_Main/practiceLvText  \"Practice Lv 1 / 10\"");
            Assert.Contains("Practice_Main/soulMineHaveText  \"0\"", s.Screen);
            Assert.Equal(1, (int)s.Server.Dispatcher.Player.Data["practice_data"]["107"]["1"]);
            Assert.Equal(0, s.Server.Dispatcher.Player.ItemCount("practice_item_1"));
            // Too little soul mine for the next: where to get it.
            s.TapSettled("Practice_Main/practiceBtnObj");
            s.Until("ItemGetWay/1001/Way_Text  \"" + DataManager.Instance.GetStageName("1001") + "\"");
            Assert.Empty(Player.Exceptions);
        }
    }
}
