// Stand-in for the game server and its CDN: answers the game's actions from the data files beside it.
using System;
using System.Threading;

internal static class Program
{
    // Port from the first argument, else GAME_SERVER_PORT, else 5080. Runs until killed.
    public static int Main(string[] args)
    {
        int port = 5080;
        string arg = args.Length > 0 ? args[0] : Environment.GetEnvironmentVariable("GAME_SERVER_PORT");
        if (!string.IsNullOrEmpty(arg)) port = int.Parse(arg);
        GameServer.Server.Verbose = true;
        using (GameServer.Server server = GameServerHost.Start(port))
        {
            Console.WriteLine("Game server stand-in on http://127.0.0.1:" + server.Port + "/");
            Thread.Sleep(Timeout.Infinite);
        }
        return 0;
    }
}

/// <summary>Start API for the host and the tests: <c>using var s = GameServerHost.Start(0);</c> then <c>s.Port</c>.</summary>
public static class GameServerHost
{
    /// <summary>Starts the stand-in on 127.0.0.1:port (0 = a free port). dataDir defaults to the Data folder beside the assembly.</summary>
    public static GameServer.Server Start(int port, string dataDir = null)
    {
        return GameServer.Server.Start(port, dataDir);
    }
}
