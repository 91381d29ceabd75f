// Test helper: starts the server stand-in on a free loopback port and the game from its start object through the
// engine stand-in, exactly as host/ does, and reads and taps the screen as a player would.
using System;
using System.IO;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Session : IDisposable
{
    public readonly GameServer.Server Server;
    public readonly string DataPath;
    readonly bool ownServer;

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

    public void Dispose()
    {
        Player.ResetAll();
        if (ownServer) Server.Dispose();
    }
}
