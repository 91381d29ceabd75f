// Test helper: starts the server stand-in on a free loopback port and the game from its start object through the
// engine stand-in, exactly as host/ does, and reads and taps the screen as a player would.
using System;
using System.Collections.Generic;
using System.IO;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Session : IDisposable
{
    public readonly GameServer.Server Server;
    public readonly string DataPath;
    readonly bool ownServer;
    /// <summary>The errors the game logged: art the CDN lacks ("is not exist"), a failed download.</summary>
    public readonly List<string> Errors = new List<string>();

    /// <summary>Starts a server and the game at <paramref name="start"/>. A <paramref name="dataPath"/> of an earlier
    /// session (and its server) continues that player's saved prefs; else both are new.</summary>
    public Session(string start = "Opening", string account = "player1", string dataPath = null, GameServer.Server server = null)
    {
        ownServer = server == null;
        Server = server ?? GameServerHost.Start(0);
        DataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_HOSTS", "login.example=127.0.0.1:" + Server.Port + ",cdn.example=127.0.0.1:" + Server.Port);
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", DataPath);
        Environment.SetEnvironmentVariable("GAME_ACCOUNT", account);
        Player.ResetAll();
        Player.Exceptions.Clear();
        UnityEngine.Application.logMessageReceived += (text, stack, type) => { if (type == UnityEngine.LogType.Error) Errors.Add(text); };
        Host.Boot(start);
    }

    public string Screen => ScreenText.Print();

    /// <summary>Runs frames until the screen shows <paramref name="text"/>; fails with the screen otherwise.</summary>
    public void Until(string text, float timeoutSeconds = 30)
    {
        bool shown = Player.RunUntil(() => Screen.Contains(text), timeoutSeconds);
        Assert.True(shown, "never shown: " + text + "\n" + Screen + "\n" + string.Join("\n", Player.Exceptions));
    }

    public void Tap(string pathOrText)
    {
        Assert.True(ScreenText.Tap(pathOrText), "nothing to tap: " + pathOrText + "\n" + Screen);
        Player.Step();
    }

    /// <summary>Touches to start and waits for the lobby's top bar, its panel settled.</summary>
    public void LogIn()
    {
        Until("Touch to start");
        Tap("touchButton_Obj");
        Until("GameLobby_Top/name_Text");
        Player.RunUntil(() => !GamePanelManager.Instance.InTransition, 5);
    }

    /// <summary>Logs a new player in and closes the first visit's banner and sign-in panel, back at the settled lobby.</summary>
    public void ToLobby(bool stayInSignIn = false)
    {
        LogIn();
        Until("Popup_BigBanner/close_btn");
        TapSettled("Popup_BigBanner/close_btn");
        Settled(ENUM.GamePanelType.SignIn);
        if (stayInSignIn) return;
        Until("SignIn_Main/confirmBtnObj");
        TapSettled("Member_Top/Back_Btn");
        Settled(ENUM.GamePanelType.GameLobby);
    }

    /// <summary>Runs frames until <paramref name="type"/> is the current panel and no transition runs.</summary>
    public void Settled(ENUM.GamePanelType type)
    {
        Assert.True(Player.RunUntil(() => GamePanelManager.Instance.CurrentPanel.type == type && !GamePanelManager.Instance.InTransition, 20), Screen + "\n" + string.Join("\n", Player.Exceptions));
        Player.Run(0.5f);
    }

    /// <summary>Taps once the panels have finished moving in (a panel takes no taps while it moves).</summary>
    public void TapWhenStill(string path)
    {
        Player.RunUntil(() => !GamePanelManager.Instance.InTransition, 5);
        Tap(path);
    }

    /// <summary>Lets a second of tweens finish, then taps.</summary>
    public void TapSettled(string path)
    {
        Player.Run(1);
        Tap(path);
    }

    /// <summary>Lobby -> story map, on the first visit: the first area's story plays, tapped through line by line.</summary>
    public void ToStageMap()
    {
        Tap("GameLobby_Main/story_btn");
        Settled(ENUM.GamePanelType.Stage);
        foreach (string line in new[] { "These are", "Monsters", "Pick a stage" })
        {
            Until("EventManager/Story_Main/message_Text  \"" + line);
            Tap("EventManager/Story_Main");
        }
        Assert.True(Player.RunUntil(() => !ElneRo.MonoBehaviourSingleton<EventManager>.Instance.IsPlaying, 5));
    }

    /// <summary>Lobby -> story map (the first visit) -> a cleared stage's enter popup: one sweep, its result closed; back at
    /// the story map.</summary>
    public void SweepStage(string stageId)
    {
        ToStageMap();
        Tap("Stage_Main/" + stageId);
        Until("Popup_EnterStageConfirm/sweepOnceBtnObj");
        TapSettled("Popup_EnterStageConfirm/sweepOnceBtnObj");
        Until("Popup_StageSweepResult/close_Obj");
        TapSettled("Popup_StageSweepResult/close_Obj");
        TapSettled("Popup_EnterStageConfirm/closeBtnObj");
    }

    public void Dispose()
    {
        Player.ResetAll();
        if (ownServer) Server.Dispose();
    }
}
