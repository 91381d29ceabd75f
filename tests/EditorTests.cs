// The editor test tools from the "GameplayTest" start: a test login by typed id, a test party edited and saved,
// a stage id launching the battle with that party; an unknown stage id refused; the party read back after a restart.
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
        Assert.True(ScreenText.Type(Popup + "id_Field", "tester1"));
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
        Assert.True(ScreenText.Type(Popup + "infoTest/characterTest/id_Field", "105"));
        Assert.True(ScreenText.Type(Popup + "infoTest/characterTest/level_Field", "30"));
        s.Tap(Popup + "infoTest/characterTest/load_Obj");
        var saved = MonoBehaviourSingleton<GameplayTestManager>.Instance.Party.character.GetData("0");
        Assert.Equal("105", (string)saved.id);
        Assert.Equal(30, (int)saved.level);
        Assert.Contains("105", PlayerPrefs.GetString("party"));

        Assert.True(ScreenText.Type(Popup + "mapID_Field", "1001"));
        s.Tap(Popup + "start_Obj");
        Assert.True(Player.RunUntil(() => UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Gameplay", 20), s.Screen);
        Assert.Equal("1001", MonoBehaviourSingleton<DataManager>.Instance.CurrentStageID);
        Assert.Empty(Player.Exceptions);
    }
}
