// Party, unit details and relationship, forging: tapped through from the start against the server stand-in.
using System;
using System.Linq;
using ElneRo;
using StandIn;
using Xunit;

public class PartyTests
{

    // Signs in from the title (the character is created on the first start) and waits for the lobby.
    static void LogIn(Session s)
    {
        s.Until("Touch to start");
        s.Tap("touchButton_Obj");
        s.Until("GameLobby_Top/name_Text");
        Player.RunUntil(() => !GamePanelManager.Instance.InTransition, 5);
    }

    // Taps once the panels have finished moving in (a panel takes no taps while it moves).
    static void Tap(Session s, string path)
    {
        Player.RunUntil(() => !GamePanelManager.Instance.InTransition, 5);
        s.Tap(path);
    }

    // Back to the lobby; the lobby shows the day's sign-in screen the first time it comes back, and back again leaves it.
    static void BackToLobby(Session s)
    {
        Tap(s, "Member_Top/Back_Btn");
        Player.RunUntil(() => !GamePanelManager.Instance.InTransition && GamePanelManager.Instance.CurrentPanel.type != ENUM.GamePanelType.Party, 10);
        Player.Run(0.5f);
        if (GamePanelManager.Instance.CurrentPanel.type == ENUM.GamePanelType.SignIn) Tap(s, "Member_Top/Back_Btn");
        s.Until("GameLobby_Bottom/party_btn");
    }

    // A unit's power as the server keeps it; a party's power is the sum of its members'.
    static int Power(string unitId) { return (int)GameAPI.Instance.GetPlayer_Unit().unit_data.GetData(unitId).power; }

    [Fact]
    public void FormsAPartySavesItAndSeesItAgainAfterReopening()
    {
        using var s = new Session();
        LogIn(s);
        Tap(s, "GameLobby_Bottom/party_btn");
        s.Until("Party Number 1");
        Assert.Contains("Party_Bot/power_text  \"Power" + (Power("105") + Power("107") + Power("115") + Power("117")) + "\"", s.Screen);

        // A second party starts with the leader alone.
        Tap(s, "Party_Bot/ArrowR_Btn");
        s.Until("Party Number 2");
        Assert.Contains("Party_Bot/power_text  \"Power" + Power("105") + "\"", s.Screen);

        // An empty slot opens the unit list; the second card (Brann, 107) goes into the party.
        Tap(s, "Party_Bot/1");
        s.Until("PartyUnitSelect_Main/1/name_Text");
        Assert.Contains("PartyUnitSelect_Main/1/level_Text  \"Lv.4\"", s.Screen);
        Tap(s, "PartyUnitSelect_Main/1/use_Obj");
        s.Until("Party_Main/name_Text  \"Brann + 1\"");
        Assert.Contains("Party_Bot/power_text  \"Power" + (Power("105") + Power("107")) + "\"", s.Screen);

        // Leaving the party screen saves every party and the one in use.
        BackToLobby(s);
        var saved = s.Server.Dispatcher.Player.Data;
        Assert.Equal(2, (int)saved["use_party"]);
        Assert.Equal(new[] { 105, 0, 0, 0, 107 }, saved["party_data"]["2"].ToObject<int[]>());

        Tap(s, "GameLobby_Bottom/party_btn");
        s.Until("Party Number 2");
        Player.RunUntil(() => !GamePanelManager.Instance.InTransition, 5);
        Assert.Contains("Party_Bot/power_text  \"Power" + (Power("105") + Power("107")) + "\"", s.Screen);
        Assert.Contains("Party_Bot/4/level_Text  \"Lv.4\"", s.Screen);
        Assert.Empty(Player.Exceptions);
    }


    [Fact]
    public void PartyNumbersWrapFromOneToFiveAndANewPartyHoldsTheLeader()
    {
        using var s = new Session();
        LogIn(s);
        Tap(s, "GameLobby_Bottom/party_btn");
        s.Until("Party Number 1");
        Tap(s, "Party_Bot/ArrowL_Btn");
        s.Until("Party Number 5");
        int leader = GameAPI.Instance.GetPlayer_Me().user_data.leader_unit;
        Assert.Equal(new[] { leader, 0, 0, 0, 0 }, GameAPI.Instance.GetPlayer_Party().party_data["5"]);
        Assert.Contains("Party_Bot/power_text  \"Power" + Power(leader.ToString()) + "\"", s.Screen);
        Tap(s, "Party_Bot/ArrowR_Btn");
        s.Until("Party Number 1");
        Assert.Equal(1, GameAPI.Instance.GetPlayer_Party().use_party);
    }

    [Fact]
    public void OpensAUnitReadsItsStatsAndRaisesItsRelationshipWithAGift()
    {
        using var s = new Session();
        LogIn(s);
        Tap(s, "GameLobby_Bottom/party_btn");
        s.Until("Party Number 1");
        Tap(s, "Party_Main/charInfo_btn");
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
        Tap(s, "PartyUnitInfo_Main/tabs_obj1");
        s.Until("unitWiki/info_obj/Info_Text");
        Assert.Contains("Aria likes tea.", s.Screen);

        // The relationship popup: one gift box gives its exp, the server keeps it and the box is used up.
        Tap(s, "PartyUnitInfo_Main/intimate_btn");
        s.Until("Popup_Relationship/level_Obj/Exp_Text  \"0/400\"");
        Assert.Contains("Popup_Relationship/1003/countText  \"3\"", s.Screen);
        Tap(s, "Popup_Relationship/1003/Icon");
        s.Until("Popup_Relationship/level_Obj/Exp_Text  \"50/400\"");
        Assert.Contains("Popup_Relationship/1003/countText  \"2\"", s.Screen);
        var unit = s.Server.Dispatcher.Player.Units["105"];
        Assert.Equal(50, (int)unit["favorite_exp"]);
        Assert.Equal(2, (int)s.Server.Dispatcher.Player.Items["1003"]);
        Assert.Empty(Player.Exceptions);
    }
}
