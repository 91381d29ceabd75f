// Party, unit details and relationship, forging: tapped through from the start against the server stand-in.
using System;
using System.Linq;
using ElneRo;
using StandIn;
using Xunit;

public class PartyTests
{
    // Back to the lobby; the lobby shows the day's sign-in screen the first time it comes back, and back again leaves it.
    static void BackToLobby(Session s)
    {
        s.TapWhenStill("Member_Top/Back_Btn");
        Player.RunUntil(() => !GamePanelManager.Instance.InTransition && GamePanelManager.Instance.CurrentPanel.type != ENUM.GamePanelType.Party, 10);
        Player.Run(0.5f);
        if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.SignIn) s.TapWhenStill("Member_Top/Back_Btn");
        s.Until("GameLobby_Bottom/party_btn");
    }

    // A unit's power as the server keeps it; a party's power is the sum of its members'.
    static int Power(string unitId) { return (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unitId).power; }

    [Fact]
    public void FormsAPartySavesItAndSeesItAgainAfterReopening()
    {
        using var s = new Session();
        s.LogIn();
        s.TapWhenStill("GameLobby_Bottom/party_btn");
        s.Until("Party Number 1");
        Assert.Contains("Party_Bot/power_text  \"Power" + (Power("105") + Power("107") + Power("115") + Power("117")) + "\"", s.Screen);

        // A second party starts with the leader alone.
        s.TapWhenStill("Party_Bot/ArrowR_Btn");
        s.Until("Party Number 2");
        Assert.Contains("Party_Bot/power_text  \"Power" + Power("105") + "\"", s.Screen);

        // An empty slot opens the unit list; the second card (Brann, 107) goes into the party.
        s.TapWhenStill("Party_Bot/1");
        s.Until("PartyUnitSelect_Main/1/name_Text");
        // Every star shown, the first one spawned too, carries the star sprite.
        var stars = UnityEngine.GameObject.Find("PanelManager/UIRoot").GetComponentsInChildren<StarControl>().SelectMany(c =>
            c.original_Obj.transform.parent.Cast<UnityEngine.Transform>().Where(t => t.gameObject != c.original_Obj && t.gameObject.activeSelf)).ToList();
        Assert.NotEmpty(stars);
        Assert.All(stars, t => Assert.Equal(CONST.CHARACTER_STAR_SPRITE_NAME, t.GetComponent<UnityEngine.UI.Image>().sprite?.name));
        Assert.Contains("PartyUnitSelect_Main/1/level_Text  \"Lv.4\"", s.Screen);
        // The master data's "null" quality tag (quality 1) is no tag.
        Assert.Contains("PartyUnitSelect_Main/0/name_Text  \"Aria\"", s.Screen);
        Assert.DoesNotContain("null\"", s.Screen);
        s.TapWhenStill("PartyUnitSelect_Main/1/use_Obj");
        s.Until("Party_Main/name_Text  \"Brann + 1\"");
        Assert.Contains("Party_Bot/power_text  \"Power" + (Power("105") + Power("107")) + "\"", s.Screen);

        // Leaving the party screen saves every party and the one in use.
        BackToLobby(s);
        var saved = s.Server.Dispatcher.Player.Data;
        Assert.Equal(2, (int)saved["use_party"]);
        Assert.Equal(new[] { 105, 107, 0, 0, 0 }, saved["party_data"]["2"].ToObject<int[]>());

        s.TapWhenStill("GameLobby_Bottom/party_btn");
        s.Until("Party Number 2");
        Player.RunUntil(() => !GamePanelManager.Instance.InTransition, 5);
        Assert.Contains("Party_Bot/power_text  \"Power" + (Power("105") + Power("107")) + "\"", s.Screen);
        Assert.Contains("Party_Bot/1/level_Text  \"Lv.4\"", s.Screen);
        Assert.Empty(Player.Exceptions);
    }


    [Fact]
    public void PartyNumbersWrapFromOneToFiveAndANewPartyHoldsTheLeader()
    {
        using var s = new Session();
        s.LogIn();
        s.TapWhenStill("GameLobby_Bottom/party_btn");
        s.Until("Party Number 1");
        s.TapWhenStill("Party_Bot/ArrowL_Btn");
        s.Until("Party Number 5");
        int leader = GameAPI.Instance.GetPlayer_Me().user_data.leader_unit;
        Assert.Equal(new[] { leader, 0, 0, 0, 0 }, GameAPI.Instance.GetPlayer_Party().party_data["5"]);
        Assert.Contains("Party_Bot/power_text  \"Power" + Power(leader.ToString()) + "\"", s.Screen);
        s.TapWhenStill("Party_Bot/ArrowR_Btn");
        s.Until("Party Number 1");
        Assert.Equal(1, GameAPI.Instance.GetPlayer_Party().use_party);
    }

    [Fact]
    public void PicksTheLeaderInTheUnitSelectPopup()
    {
        using var s = new Session();
        s.LogIn();
        s.TapWhenStill("GameLobby_Top/playerInfo_btn");
        s.Until("Popup_PlayerInfo/changeLeader_btn");
        s.TapWhenStill("Popup_PlayerInfo/changeLeader_btn");
        s.Until("Popup_SelectUnit/107/name_text  \"Brann\"");
        s.TapWhenStill("Popup_SelectUnit/107/select_btn");
        Assert.True(Player.RunUntil(() => (int)s.Server.Dispatcher.Player.User["leader_unit"] == 107, 5));
        s.Until("Popup_SelectUnit/107/select_btn/Btn_Text  \"" + Localization.GetString("026000051") + "\"");
        Assert.Equal(107, GameAPI.Instance.GetPlayer_Me().user_data.leader_unit);
    }

    [Fact]
    public void OpensAUnitReadsItsStatsAndRaisesItsRelationshipWithAGift()
    {
        using var s = new Session();
        s.LogIn();
        s.TapWhenStill("GameLobby_Bottom/party_btn");
        s.Until("Party_Main/charInfo_btn");
        s.TapWhenStill("Party_Main/charInfo_btn");
        s.Until("PartyUnitInfo_Main/unitInfo/name_text  \"Aria\"");
        Player.RunUntil(() => !GamePanelManager.Instance.InTransition, 5);

        // Stats from CharacterStatManager for the unit as the server keeps it; skills and fates by name.
        var stats = CharacterStatManager.Instance.ConvertToData("105", DataManager.Instance.GetUnitData("105"));
        string screen = s.Screen;
        Assert.Contains("unitInfo/lv_text  \"Lv5\"", screen);
        Assert.Contains("unitInfo/states_text0  \"Hp" + (int)CharacterStatManager.Instance.StatValue(stats, ENUM.StatType.hp) + "\"", screen);
        Assert.Contains("unitInfo/states_text4  \"P Def" + (int)CharacterStatManager.Instance.PhysicalDef(stats) + "\"", screen);
        Assert.Contains("unitInfo/states_text6  \"M Def" + (int)CharacterStatManager.Instance.MagicalDef(stats) + "\"", screen);
        Assert.Contains("skillOneSlot_obj/name_text  \"Strike\"", screen);
        Assert.Contains("unitInfo/fates_obj0/name_text  \"Old Friends\"", screen);

        // The story tab: the unit's profile from its info data.
        s.TapWhenStill("PartyUnitInfo_Main/tabs_obj1");
        s.Until("unitWiki/info_obj/Info_Text");
        Assert.Contains("Aria likes tea.", s.Screen);

        // The relationship popup: one gift box gives its exp, the server keeps it and the box is used up.
        s.TapWhenStill("PartyUnitInfo_Main/intimate_btn");
        s.Until("Popup_Relationship/level_Obj/Exp_Text  \"0/400\"");
        Assert.Contains("Popup_Relationship/1003/countText  \"3\"", s.Screen);
        s.TapWhenStill("Popup_Relationship/1003/Icon");
        s.Until("Popup_Relationship/level_Obj/Exp_Text  \"50/400\"");
        Assert.Contains("Popup_Relationship/1003/countText  \"2\"", s.Screen);
        var unit = s.Server.Dispatcher.Player.Units["105"];
        Assert.Equal(50, (int)unit["favorite_exp"]);
        Assert.Equal(2, (int)s.Server.Dispatcher.Player.Items["1003"]);
        Assert.Empty(Player.Exceptions);
    }

    // From the lobby's party screen to the forging screen of the unit in party slot <slot>.
    static void OpenForging(Session s, int slot, string name)
    {
        s.TapWhenStill("GameLobby_Bottom/party_btn");
        s.Until("Party Number 1");
        s.TapWhenStill("Party_Bot/" + slot);
        s.Until("Party_Main/name_Text  \"" + name);
        s.TapWhenStill("Party_Main/charForging_btn");
        s.Until("charUpGrade/exp_water_01/countText");
        Player.RunUntil(() => !GamePanelManager.Instance.InTransition, 5);
    }

    static string Stat(Session s, string obj)
    {
        string line = s.Screen.Split('\n').First(l => l.Contains("Forging_Main/charInfo/" + obj + "/Value_Text"));
        return line.Substring(line.IndexOf('"'));
    }

    [Fact]
    public void LevelsAUnitUpWithMaterialsAndSeesItsLevelAndStatsChange()
    {
        using var s = new Session();
        s.LogIn();
        OpenForging(s, 2, "Dorn");
        Assert.Contains("charInfo/lv_obj/Value_Text  \"3\"", s.Screen);
        Assert.Contains("charInfo/exp_text  \"0/520\"", s.Screen);
        Assert.Contains("charUpGrade/exp_water_02/countText  \"<color=white>5</color>\"", s.Screen);
        string hp = Stat(s, "hp_obj");

        // Three exp waters of 200: 600 exp, 520 of it for level 4, 80 toward the next 650. The last
        // two are used in one frame, so the second is sent before the server answers the first.
        s.TapWhenStill("charUpGrade/exp_water_02"); Player.Run(0.7f);
        ScreenText.Tap("charUpGrade/exp_water_02");
        s.Tap("charUpGrade/exp_water_02");
        s.Until("charInfo/exp_text  \"80/650\"");
        Assert.Contains("charInfo/lv_obj/Value_Text  \"4\"", s.Screen);
        Assert.Contains("charUpGrade/exp_water_02/countText  \"<color=white>2</color>\"", s.Screen);
        Assert.NotEqual(hp, Stat(s, "hp_obj"));
        var stats = CharacterStatManager.Instance.ConvertToData("115", DataManager.Instance.GetUnitData("115"));
        Assert.Equal("\"" + Math.Round(CharacterStatManager.Instance.StatValue(stats, ENUM.StatType.hp), 2) + "\"", Stat(s, "hp_obj"));

        // The server took the three waters and keeps the new level.
        Assert.True(Player.RunUntil(() => (int)s.Server.Dispatcher.Player.Items["exp_water_02"] == 2, 5));
        var unit = s.Server.Dispatcher.Player.Units["115"];
        Assert.Equal(4, (int)unit["lv"]);
        Assert.Equal(80, (int)unit["exp"]);
    }

    [Fact]
    public void RaisesASkillBreaksTheLimitAndAwakensWithTheirCostsTaken()
    {
        using var s = new Session();
        s.LogIn();
        OpenForging(s, 2, "Dorn");
        var server = s.Server.Dispatcher.Player;
        int gold = (int)server.User["gold"];

        // Skill up: 200 gold and a skill point for level 2 of the first skill.
        s.TapWhenStill("charSkillUp/skills_btn0/up_btn");
        s.Until("skills_btn0/skillLevel_Obj/SkillLevel_Text  \"2\"");
        Assert.Contains("charSkillUp/skill_obj/Value_Text  \"9/10\"", s.Screen);
        Assert.Equal(gold - 200, (int)server.User["gold"]);
        Assert.Equal(2, (int)server.Units["115"]["skill_info"][0]);
        // Its info: the rows carry their own titles, and the description its value at this level.
        s.TapWhenStill("charSkillUp/skills_btn0/skill_info");
        s.Until("Popup_SkillInfo/description_text  \"Deals 1 damage.\\n\"");
        Assert.Contains("Popup_SkillInfo/type_obj/Title_Text  \"Skill Type\"", s.Screen);
        Assert.Contains("Popup_SkillInfo/target_obj/Title_Text  \"Target\"", s.Screen);
        Assert.Contains("Popup_SkillInfo/range_obj/Title_Text  \"Range\"", s.Screen);
        s.TapWhenStill("Popup_SkillInfo/close_btn");

        // Limit break to quality 2: 2000 gold, two of each material and ten breath.
        s.TapWhenStill("charLimitBreak/limitBreak_btn");
        s.Until("Popup_LimitBreakSuccess/newQuality_text  \"Dorn + 2\"");
        Assert.Equal(2, (int)server.Units["115"]["quality_lv"]);
        Assert.Equal(gold - 2200, (int)server.User["gold"]);
        Assert.Equal(18, (int)server.Items["3001"]);
        Assert.Equal(10, (int)server.Items["breath"]);
        Player.Run(1);
        s.TapWhenStill("Popup_LimitBreakSuccess/tab_btn");
        Player.Run(1);
        if (GamePanelManager.Instance.CurrentPopPanelType == ENUM.PopPanelType.LimitBreakSuccess) s.TapWhenStill("Popup_LimitBreakSuccess/tab_btn");

        // Awake (one star more): 4000 gold and twenty of its fragments.
        s.TapWhenStill("charStarUp/charFragment_btn");
        s.Until("Popup_StarUp/name_text");
        Assert.Equal(2, (int)server.Units["115"]["star_lv"]);
        Assert.Equal(gold - 6200, (int)server.User["gold"]);
        Assert.Equal(5, (int)server.Items["frag_115"]);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void ForgingStepsWithoutEnoughMaterialOrGoldAreRefused()
    {
        using var s = new Session();
        s.Server.Dispatcher.Player.User["gold"] = 100;
        s.LogIn();
        OpenForging(s, 2, "Dorn");
        var server = s.Server.Dispatcher.Player;

        // No exp water of this kind: the code shows where to get it and sends nothing.
        s.TapWhenStill("charUpGrade/exp_water_03");
        Player.Run(0.5f);
        Assert.Equal(ENUM.PopPanelType.ItemGetWay, GamePanelManager.Instance.CurrentPopPanelType);
        PanelManager.Instance.ClosePopPanel(ENUM.PopPanelType.ItemGetWay);

        // A skill level costs 200 gold; with 100 the code refuses before any request.
        s.TapWhenStill("charSkillUp/skills_btn0/up_btn");
        s.Until(ElneRo.Localization.GetString("1009"));
        Assert.Equal(1, (int)server.Units["115"]["skill_info"][0]);
        Assert.Equal(100, (int)server.User["gold"]);

        // Awake (star up) needs quality 2 first: refused, the fragments stay.
        s.TapWhenStill("charStarUp/charFragment_btn");
        Player.Run(0.5f);
        Assert.Equal(1, (int)server.Units["115"]["star_lv"]);
        Assert.Equal(25, (int)server.Items["frag_115"]);

        // Limit break needs level 20 first.
        s.TapWhenStill("charLimitBreak/limitBreak_btn");
        Player.Run(0.5f);
        Assert.Equal(1, (int)server.Units["115"]["quality_lv"]);
        Assert.Equal(20, (int)server.Items["3001"]);
    }

    [Fact]
    public void AUnitAtThePlayersLevelTakesNoExpPastItsBar()
    {
        using var s = new Session();
        s.Server.Dispatcher.Player.Units["105"]["exp"] = 600;
        s.LogIn();
        OpenForging(s, 0, "Aria");
        // Aria is level 5 like the player; 600 + 100 passes the 660 of her bar, so the water is refused.
        s.TapWhenStill("charUpGrade/exp_water_01");
        s.Until("A unit cannot pass the player's level.");
        Assert.Contains("charUpGrade/exp_water_01/countText  \"<color=white>10</color>\"", s.Screen);
        Assert.Equal(10, (int)s.Server.Dispatcher.Player.Items["exp_water_01"]);
        Assert.Equal(600, (int)s.Server.Dispatcher.Player.Units["105"]["exp"]);
    }

}
