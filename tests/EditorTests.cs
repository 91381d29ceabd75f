// The editor test tools from the "GameplayTest" start: a test login by typed id, a test party edited and saved,
// a stage id launching the battle with that party; an unknown stage id refused; a story played by type and id; the
// party read back after a restart.
using ElneRo;
using StandIn;
using UnityEngine;
using Xunit;

public class EditorTests
{
    const string Popup = "Popup_EditorTest/";

    static Popup_EditorTest Editor =>
        MonoBehaviourSingleton<PanelManager>.Instance.GetPopPanelScript<Popup_EditorTest>(ENUM.PopPanelType.EditorTest);

    // A new tester types an id, logs in (a new id is created: 601 then Player_Create), then updates the master data:
    // the test party shows.
    static void LogIn(Session s)
    {
        Player.Step();
        Assert.True(Editor.login_Obj.activeSelf, s.Screen);
        ScreenText.Type(Popup + "id_Field", "tester1");
        s.Tap(Popup + "login_Button");
        Assert.True(Player.RunUntil(() => Editor.mainUpdate_Obj.activeSelf, 20), string.Join("\n", Player.Exceptions));
        s.Tap(Popup + "update_Obj");
        Assert.True(Player.RunUntil(() => Editor.player_Obj.activeSelf, 20), string.Join("\n", Player.Exceptions));
    }

    [Fact]
    public void TestPartyIsEditedSavedAndLaunchesTheStage()
    {
        using var s = new Session("GameplayTest");
        LogIn(s);
        Assert.Equal("tester1", PlayerPrefs.GetString("TESTID"));
        s.Tap(Popup + "character_Frames0");
        Assert.True(ScreenText.Type(Popup + "infoTest/characterTest/id_Field", "107"));
        Assert.True(ScreenText.Type(Popup + "infoTest/characterTest/level_Field", "30"));
        s.Tap(Popup + "infoTest/characterTest/load_Obj");
        var saved = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData("0");
        Assert.Equal("107", (string)saved.id);
        Assert.Equal(30, (int)saved.level);
        Assert.Contains("107", PlayerPrefs.GetString("party"));

        // The stage is fought by the test party as edited (the new tester's server party is not fetched).
        Assert.True(ScreenText.Type(Popup + "mapID_Field", "1001"));
        s.Tap(Popup + "start_Obj");
        s.Until("Battlefield/107/HPBar/HP_Text");
        Assert.Equal("Gameplay", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("1001", MonoBehaviourSingleton<DataManager>.Instance.CurrentStageID);
        var unit = Assert.Single(MonoBehaviourSingleton<AIManager>.Instance.PlayerAI_List);
        Assert.Equal(("107", 30), (unit.ID, unit.Level));

        // The fight ends by itself; the editor popup comes back with the test party, no login asked.
        Assert.True(Player.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameplayTest", 60), s.Screen);
        s.Until(Popup + "character_Frames0/level_Text  \"Lv.30\"");
        Assert.True(Editor.player_Obj.activeSelf, s.Screen);
        Assert.Empty(Player.Exceptions);
    }

    [Fact]
    public void UnknownStageIdIsRefused()
    {
        using var s = new Session("GameplayTest");
        LogIn(s);
        Assert.True(ScreenText.Type(Popup + "mapID_Field", "9999"));
        Assert.Contains("mapID_Field  \"關卡ID輸入錯誤\"", s.Screen);
        s.Tap(Popup + "start_Obj");
        Player.Run(0.5f);
        Assert.NotEqual("Gameplay", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal("1001", PlayerPrefs.GetString("StageID", "1001"));
    }

    // The story panel plays a story by type (dropdown) and id; an unknown id is refused. A replay marks nothing seen.
    [Fact]
    public void StoryPanelPlaysAStoryByTypeAndIdAndRefusesAnUnknownId()
    {
        using var s = new Session("GameplayTest");
        LogIn(s);
        s.Tap(Popup + "story_Obj");
        Assert.True(ScreenText.Type(Popup + "storyTest/dropDown", "3 : Area"));
        Assert.True(ScreenText.Type(Popup + "storyTest/storyField", "9"));
        Assert.Contains("storyField  \"劇情ID輸入錯誤\"", s.Screen);
        s.Tap(Popup + "storyTest/play_Obj");
        Player.Run(0.5f);
        Assert.False(MonoBehaviourSingleton<EventManager>.Instance.IsPlaying);

        Assert.True(ScreenText.Type(Popup + "storyTest/storyField", "3"));
        s.Tap(Popup + "storyTest/play_Obj");
        s.Until("EventManager/Story_Main/message_Text  \"These are the Green Plains, where our journey begins.\"");
        s.Tap("EventManager/Story_Main");
        s.Until("EventManager/Story_Main/speaker_Text  \"Brann\"");
        s.Tap("EventManager/Story_Main");
        s.Until("EventManager/Story_Main/message_Text  \"Pick a stage on the map when you are ready.\"");
        s.Tap("EventManager/Story_Main");
        Assert.True(Player.RunUntil(() => !MonoBehaviourSingleton<EventManager>.Instance.IsPlaying, 5));
        Assert.DoesNotContain("EventManager/Story_Main", s.Screen);
        Assert.Empty(s.Server.Dispatcher.Player.Data["stories"]);
    }

    [Fact]
    public void PartyIsReadBackAfterARestart()
    {
        string dataPath;
        GameServer.Server server;
        using (var first = new Session("GameplayTest"))
        {
            LogIn(first);
            first.Tap(Popup + "character_Frames2");
            Assert.True(ScreenText.Type(Popup + "infoTest/characterTest/id_Field", "107"));
            Assert.True(ScreenText.Type(Popup + "infoTest/characterTest/level_Field", "42"));
            first.Tap(Popup + "infoTest/characterTest/load_Obj");
            dataPath = first.DataPath;
            server = GameServerHost.Start(0);
        }
        using var again = new Session("GameplayTest", dataPath: dataPath, server: server);
        try
        {
            Player.Step();
            Assert.Contains("id_Field  \"tester1\"", again.Screen);
            LogIn(again);
            Assert.Contains("character_Frames2/level_Text  \"Lv.42\"", again.Screen + string.Join("\n", Player.Exceptions));
            Assert.Equal("107", (string)MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData("2").id);
        }
        finally { server.Dispose(); }
    }

    [Fact]
    public void F1HidesAndShowsThePopup()
    {
        using var s = new Session("GameplayTest");
        LogIn(s);
        var press = typeof(Input).GetMethod("PressKey", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        press.Invoke(null, new object[] { KeyCode.F1 });
        Player.Run(0.1f);
        Assert.True(Editor.IsHide);
        press.Invoke(null, new object[] { KeyCode.F1 });
        Player.Run(0.1f);
        Assert.False(Editor.IsHide);
    }
}
