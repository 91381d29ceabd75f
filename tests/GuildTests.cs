// Guild, guardian, field exploration and missions, tapped through from the start against the server stand-in.
using System.Linq;
using Newtonsoft.Json.Linq;
using StandIn;
using Xunit;

public class GuildTests
{
    /// <summary>
    /// Runs frames until GamePanelManager reports no transition, with a bound of 5. The result is
    /// not asserted, so a transition still running at the bound does not fail the test here; the
    /// next tap simply follows.
    /// </summary>
    static void Settle()
    {
        Player.RunUntil(() => !GamePanelManager.Instance.InTransition, 5);
    }

    /// <summary>
    /// Every test that starts with this helper lands in the lobby with any sign-in panel already
    /// left.
    /// </summary>
    static void LogIn(Session s)
    {
        s.LogIn();
        LeaveSignIn(s);
    }

    /// <summary>The lobby's first-visit chain opens the big banner (and stops there, so the next lobby visit goes on to
    /// the sign-in panel) or the day's sign-in panel, which the player leaves with Back.</summary>
    static void LeaveSignIn(Session s)
    {
        // Waits for either the sign-in panel or the big banner. The result is unchecked, so if
        // neither appears within the bound the helper goes on.
        Player.RunUntil(() => s.Screen.Contains("SignIn_Main/") || GamePanelManager.Instance.CurrentPopPanelType == ENUM.PopPanelType.BigBanner, 5);
        // Only the sign-in panel is left with Back. When the big banner is up, it stays, and only
        // Settle runs.
        if (s.Screen.Contains("SignIn_Main/"))
        {
            Settle();
            s.Tap("Member_Top/Back_Btn");
            // The lobby's guard_btn on screen marks the return from the sign-in panel.
            s.Until("GameLobby_Main/guard_btn");
        }
        Settle();
    }

    /// <summary>
    /// The server-side guild record, or null when the player belongs to no guild. The tests check
    /// for null after leaving and after a refused name.
    /// </summary>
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

    /// <summary>
    /// Expects the not-joined view, since OpenGuild and the name input live there. It returns once
    /// the joined view shows the new guild's name.
    /// </summary>
    static void CreateGuild(Session s, string name)
    {
        OpenGuild(s);
        // Type returns whether the text went into the input; a false result fails here rather than
        // at a later wait.
        Assert.True(ScreenText.Type("noJoinView_obj/name_Input", name));
        s.Tap("noJoinView_obj/create_btn");
        s.Until("joinedView_obj/name_Text  \"" + name + "\"");
        Settle();
    }

    [Fact]
    public void NewPlayerQuickJoinsAGuildSeesItsMembersAndLeavesIt()
    {
        // Each test in this class signs in with a different account name.
        using (var s = new Session(account: "g1"))
        {
            LogIn(s);
            OpenGuild(s);
            s.Until("noJoinView_obj/1/Name_Text  \"Stand-in Guild\"");
            s.Tap("noJoinView_obj/quickJoin_btn");
            s.Until("joinedView_obj/name_Text  \"Stand-in Guild\"");
            // After quick join, the member list holds the existing member 20001 and a row keyed by
            // the player's own uid, making two members.
            s.Until("joinedView_obj/20001/Name_Text  \"Kael\"");
            string me = s.Server.Dispatcher.Player.Uid;
            Assert.Contains("joinedView_obj/" + me + "/Name_Text  \"Hero\"", s.Screen);
            Assert.Contains("joinedView_obj/persons_Text  \"Members 2\"", s.Screen);
            Assert.DoesNotContain("noJoinView_obj/quickJoin_btn", s.Screen);
            Assert.NotNull(Guild(s));

            // Leaving sends the view back to the guild list, and the server drops the guild
            // record.
            s.Tap("joinedView_obj/exit_btn");
            s.Until("noJoinView_obj/1/Name_Text  \"Stand-in Guild\"");
            Assert.Contains("noJoinView_obj/quickJoin_btn", s.Screen);
            Assert.DoesNotContain("joinedView_obj/", s.Screen);
            Assert.Null(Guild(s));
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
            // Picks the expected message by character length. The first name has 29 characters,
            // over 24, so it gets "too long". The second has 14 and falls to the banned-word
            // message. For these ASCII names, characters and bytes count the same.
            s.Until(name.Length > 24 ? "The name is too long." : "That name cannot be used.");
            // Gives any request the tap sent time to land before the server side is checked.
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
            // A new guild already lists applicant 20002 in the joined view while the member count
            // is 1.
            s.Until("joinedView_obj/20002/Name_Text  \"Mira\"");
            Assert.Contains("joinedView_obj/persons_Text  \"Members 1\"", s.Screen);
            // Tapping the applicant's row brings up option_Obj, whose add button approves the
            // applicant.
            s.Tap("joinedView_obj/20002");
            s.Tap("option_Obj/add_btn");
            s.Until("joinedView_obj/persons_Text  \"Members 2\"");
            // The approved applicant becomes a member entry on the server, and the applications
            // list is emptied.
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
            // Cancel rejects the applicant: the row disappears, the count stays at 1, and no
            // member entry is made.
            s.Tap("option_Obj/cancel_btn");
            Assert.True(Player.RunUntil(() => !s.Screen.Contains("\"Mira\""), 5), s.Screen);
            Assert.Contains("joinedView_obj/persons_Text  \"Members 1\"", s.Screen);
            Assert.Null(Guild(s)["members"]["20002"]);
            Assert.Empty((JArray)Guild(s)["applications"]);
        }
    }

    [Fact]
    public void LeaderSendsAMessageAndChangesTheSettingAndTheIcon()
    {
        using (var s = new Session(account: "g4"))
        {
            LogIn(s);
            CreateGuild(s, "Icons");
            // The client's quartz total must read 900 once the guild exists.
            Assert.Equal(900, DataManager.Instance.GetPlayerTotalQuartz());
            Assert.True(ScreenText.Type("joinedView_obj/message_Input", "Hello all"));
            s.Tap("joinedView_obj/send_btn");
            // The chat line is shown with the player's name before the message.
            s.Until("\"Hero: Hello all\"");

            // The level typed here becomes the guild's level limit, shown as "Lv.10" and stored as
            // 10 on the server.
            Assert.True(ScreenText.Type("joinedView_obj/level_Input", "10"));
            s.Tap("joinedView_obj/setting_btn");
            s.Until("joinedView_obj/setting_Text  \"Lv.10\"");
            Assert.Equal(10, (int)Guild(s)["level_limit"]);

            s.Tap("joinedView_obj/icon_btn");
            s.Until("Popup_SetGuildIcon/");
            Settle();
            // Icon 3 is picked and applied. The server's image and the client panel's guildIconID
            // must both read "3".
            s.Tap("Popup_SetGuildIcon/3");
            s.Tap("Popup_SetGuildIcon/change_btn");
            s.Until("Change Icon Success");
            Assert.Equal("3", (string)Guild(s)["image"]);
            Assert.Equal("3", PanelManagerGuild().guildIconID);
        }
    }

    /// <summary>
    /// The server's exploration entry for one area key; the cast expects that entry to be an
    /// object.
    /// </summary>
    static JObject Area(Session s, string key) { return (JObject)s.Server.Dispatcher.Player.Data["explore"][key]; }

    /// <summary>
    /// Reads the client's total, so checks on it show whether responses reached the client.
    /// </summary>
    static int Quartz() { return DataManager.Instance.GetPlayerTotalQuartz(); }

    /// <summary>
    /// Reaches the field list through the lobby's improve menu; area 1's name on screen marks the
    /// list as built.
    /// </summary>
    static void OpenExploration(Session s)
    {
        s.Tap("GameLobby_Main/improve_btn");
        s.Until("ImproveMenu/");
        Settle();
        s.Tap("ImproveMenu/button4");
        s.Until("1/FieldArea/Name_Text  \"Old Mine\"");
        Settle();
    }

    [Fact]
    public void PlayerExploresAnAreaFinishesItWithQuartzAndReceivesTheReward()
    {
        using (var s = new Session(account: "e1"))
        {
            LogIn(s);
            OpenExploration(s);
            // Difficulty 2 of area 1 opens the time popup. Starting asks for confirmation, after
            // which the area shows its exploring state.
            s.Tap("1/FieldArea/Explore/Difficulty/2");
            s.Until("Popup_SelectExploreTime/");
            Settle();
            s.Tap("Popup_SelectExploreTime/startExploreBtnObj");
            s.Until("Popup_CommonMessage/left_Button");
            Player.Run(1);   // the message takes taps once it has opened
            s.Tap("Popup_CommonMessage/left_Button");
            s.Until("1/FieldArea/Exploring/Finish_Btn");
            Settle();
            Assert.Equal(2, (int)Area(s, "1")["difficulty_type"]);
            // The server records the chosen difficulty and these four unit ids as the exploring
            // party.
            Assert.Equal(new[] { "105", "107", "115", "117" }, ((JArray)Area(s, "1")["unit_id_list"]).Select(t => (string)t).ToArray());
            int quartz = Quartz();

            s.Tap("1/FieldArea/Exploring/Finish_Btn");
            s.Until("1/FieldArea/Receive_Btn");
            // Finishing early costs 20 quartz. The client total is polled because it changes only
            // once the response is applied.
            Assert.True(Player.RunUntil(() => Quartz() == quartz - 20, 5));

            int gold = (int)s.Server.Dispatcher.Player.User["gold"];
            s.Tap("1/FieldArea/Receive_Btn");
            s.Until("Popup_ReceiveExploreReward/");
            Settle();
            // The client's cached award response must list at least one reward, and the server's
            // gold must have risen.
            Assert.NotEmpty(GameAPI.Instance.GetExplore_Explore_Receive_Award().receive_list);
            Assert.True((int)s.Server.Dispatcher.Player.User["gold"] > gold);
            s.Tap("Popup_ReceiveExploreReward/confirmBtnObj");
            // After the reward is confirmed, the area offers difficulties again, and the server
            // clears end_at to 0.
            s.Until("1/FieldArea/Explore/Difficulty/1");
            Assert.DoesNotContain("1/FieldArea/Receive_Btn", s.Screen);
            Assert.Equal(0, (int)Area(s, "1")["end_at"]);
        }
    }

    [Fact]
    public void PlayerLevelsTheBlessingAndUnlocksAnArea()
    {
        using (var s = new Session(account: "e2"))
        {
            LogIn(s);
            OpenExploration(s);
            int quartz = Quartz();
            s.Tap("1/FieldArea/BlessingLv/Btn");
            // The confirm popup shows the level reached by paying, Lv.2 at first. After paying, it
            // moves on to Lv.3 while the area shows Lv.2 and the server stores map_lv 2.
            s.Until("Popup_ExploreBlessingLvUpConfirm/blessingLvText  \"Lv.2\"");
            Settle();
            s.Tap("Popup_ExploreBlessingLvUpConfirm/quartzCostConfrimBtnObj");
            s.Until("Popup_ExploreBlessingLvUpConfirm/blessingLvText  \"Lv.3\"");
            Assert.Contains("1/FieldArea/BlessingLv/Lv_Text  \"Lv.2\"", s.Screen);
            Assert.Equal(2, (int)Area(s, "1")["map_lv"]);
            s.Tap("Popup_ExploreBlessingLvUpConfirm/closeBtnObj");
            Settle();

            s.Tap("2/FieldArea/Lock/Unlock_Btn");
            s.Until("2/FieldArea/Explore/Difficulty/1");
            Assert.Equal(1, (int)Area(s, "2")["map_unlock"]);
            // The expected spending is the sum of two master-data entries for "2", from
            // explore_level_data and explore_data. The test takes these as the blessing level-up
            // and area unlock prices, so it follows whatever the tables hold.
            int spent = GameAPI.Instance.GetMaster_Data().explore_level_data.GetData("2").quartz_cost + GameAPI.Instance.GetMaster_Data().explore_data.GetData("2").act_quartz_cost;
            Assert.True(Player.RunUntil(() => Quartz() == quartz - spent, 5), Quartz().ToString());
        }
    }

    [Fact]
    public void AnAreaCannotBeUnlockedWithoutEnoughQuartz()
    {
        using (var s = new Session(account: "e3"))
        {
            // The quartz entry is set to 5 on the server before login, so the client starts with
            // that balance.
            s.Server.Dispatcher.Player.Data["quartz_data"]["o"] = 5;
            LogIn(s);
            OpenExploration(s);
            s.Tap("2/FieldArea/Lock/Unlock_Btn");
            s.Until("Popup_CommonMessage/");
            // Gives a refused unlock time to show. The server must keep map_unlock at 0, and the
            // unlock button must stay.
            Player.Run(0.5f);
            Assert.Equal(0, (int)Area(s, "2")["map_unlock"]);
            Assert.Contains("2/FieldArea/Lock/Unlock_Btn", s.Screen);
        }
    }

    [Fact]
    public void PlayerCompletesAMissionAndReceivesItsReward()
    {
        using (var s = new Session(account: "m1"))
        {
            LogIn(s);
            int quartz = Quartz();
            s.Tap("GameLobby_Top/mission_btn");
            s.Until("Mission_Main/m2/title_Text  \"Summon 1 times\"");
            Settle();
            // Mission m2 can be claimed, so its confirm button takes taps; m1 has no confirm
            // button yet.
            Assert.Contains("Mission_Main/m2/confirm_Btn  [tap]", s.Screen);
            Assert.DoesNotContain("Mission_Main/m1/confirm_Btn", s.Screen);   // still going
            s.Tap("Mission_Main/m2/confirm_Btn");
            // Claiming sets the server status to 3. The client then adds 20 quartz and records a
            // single obtained item of count 20.
            Assert.True(Player.RunUntil(() => (int)s.Server.Dispatcher.Player.Data["missions"]["m2"]["status"] == 3, 5));
            Assert.True(Player.RunUntil(() => Quartz() == quartz + 20, 5), Quartz().ToString());
            CLASS.ItemInfo reward = DataManager.Instance.commonObtainItemInfoArray.Single();
            Assert.Equal(20, reward.count);
            s.Until("Mission_Main/m2/confirm_Text  \"Confirm\"");
            Player.Run(0.5f);
            // Once the reward is received, the button reads "Confirm", and tapping it again must
            // not change the total.
            s.Tap("Mission_Main/m2/confirm_Btn");   // received: nothing more to claim
            Player.Run(0.5f);
            Assert.Equal(quartz + 20, Quartz());
        }
    }

    [Fact]
    public void MailOpensItsBlankPanelAndBackReturnsToTheLobby()
    {
        using (var s = new Session(account: "mail1"))
        {
            LogIn(s);
            s.Tap("GameLobby_Bottom/email_btn");
            // The panel type is polled rather than the screen text, since the mail panel is
            // checked by type here.
            Assert.True(Player.RunUntil(() => GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.Mail, 5));
            s.Until("Member_Top/Back_Btn");
            Settle();
            s.Tap("Member_Top/Back_Btn");
            Assert.True(Player.RunUntil(() => GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.GameLobby, 5));
            s.Until("GameLobby_Main/guard_btn");
        }
    }

    /// <summary>Touches the lobby guardian and waits for one of its lines.</summary>
    static void TouchGuardian(Session s, params string[] lines)
    {
        s.Tap("GameLobby_Main/guard_btn");
        // Passes when any one of the given lines shows in Talk_Text; a failure prints the screen.
        Assert.True(Player.RunUntil(() => lines.Any(l => s.Screen.Contains("Talk_Text  \"" + l + "\"")), 5), s.Screen);
    }

    /// <summary>From the lobby's Guardian button: the locked guardian is released through the confirm popup (cancel sends
    /// nothing), levelled up and put in use; the lobby then shows its lines and the next story fight carries it.</summary>
    [Fact]
    public void PlayerUnlocksLevelsAndUsesAGuardianThatTheLobbyAndTheFightShow()
    {
        using (var s = new Session(account: "gd1"))
        {
            // Uses the session's own ToLobby, not LogIn, so LeaveSignIn does not run first. The
            // first touch expects guardian 1's lines.
            s.ToLobby();
            TouchGuardian(s, "Hey!", "Careful.", "Let us go.");
            JObject player = s.Server.Dispatcher.Player.Data;
            s.Tap("GameLobby_Bottom/patronsaint_btn");
            s.Settled(ENUM.GamePanelType.Guardian);
            Assert.Contains("Guardian/1/Using_Text  \"In use\"", s.Screen);
            Assert.Contains("Guardian/2/Lv_Text  \"Locked\"", s.Screen);

            s.Tap("Guardian/2/Unlock_Btn");
            s.TapSettled("Popup_GuardianReleaseConfirm/cancel_Btn");
            // After cancel, the popup must close and the server must have no entry for guardian 2.
            Assert.True(Player.RunUntil(() => !s.Screen.Contains("Popup_GuardianReleaseConfirm/cancel_Btn"), 5), s.Screen);
            Assert.Null(player["guardian_data"]["2"]);

            // Unlocking guardian 2 uses one of item 1003, so the count is read before the confirm.
            int items = (int)player["item_data"]["1003"];
            s.Tap("Guardian/2/Unlock_Btn");
            s.TapSettled("Popup_GuardianReleaseConfirm/confirm_Btn");
            s.Until("Guardian/2/Lv_Text  \"Lv.1\"");
            Assert.Equal(items - 1, (int)player["item_data"]["1003"]);

            int gold = (int)s.Server.Dispatcher.Player.User["gold"];
            s.Tap("Guardian/2/LvUp_Btn");
            s.Until("Guardian/2/Lv_Text  \"Lv.2\"");
            // The gold drop must equal cost_gold of guardian_lv_data "2", and the top bar must
            // show the new total.
            Assert.Equal(gold - GameAPI.Instance.GetMaster_Data().guardian_lv_data.GetData("2").cost_gold, (int)s.Server.Dispatcher.Player.User["gold"]);
            s.Until("Member_Top/GoldAmount_Text  \"" + ((int)s.Server.Dispatcher.Player.User["gold"]).ToString("N0") + "\"");

            s.Tap("Guardian/2/Use_Btn");
            s.Until("Guardian/2/Using_Text  \"In use\"");
            // Putting guardian 2 in use takes guardian 1 out of use, so guardian 1's Use button
            // comes back.
            Assert.Contains("Guardian/1/Use_Btn", s.Screen);
            Assert.Equal(1, (int)player["guardian_data"]["2"]["guardian_using"]);

            s.Tap("Member_Top/Back_Btn");
            s.Settled(ENUM.GamePanelType.GameLobby);
            // Back in the lobby, the touch must now give guardian 2's lines.
            TouchGuardian(s, "The tide turns.", "Hold fast.", "Onward, by sea.");
            s.ToStageMap();
            s.Tap("Stage_Main/1002");
            s.Until("Popup_EnterStageConfirm/enterStageBtnObj");
            s.TapSettled("Popup_EnterStageConfirm/enterStageBtnObj");
            s.Until("Popup_SelectedFriendSupport/Friend_20001");
            s.TapSettled("Popup_SelectedFriendSupport/Friend_20001");
            // Entering stage 1002 with friend 20001's support, the wait allows up to 60 for the
            // first wave to show.
            s.Until("Gameplay_Main/wave_Text  \"Wave 1/", 60);
            // The fight's guardian AI must carry the level reached above, 2.
            Assert.Equal(2, AIManager.Instance.Guardian_AI.Level);
        }
    }

    static Guild_Main PanelManagerGuild()
    {
        // Fetches the guild main panel's script so the client's icon id can be read next to the
        // server's.
        return PanelManager.Instance.GetPanelScript<Guild_Main>(ENUM.GamePanelType.Guild, ENUM.PanelType.Main);
    }
}
