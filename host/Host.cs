// The host does the Unity player's part and no more: it registers, per scene name, the start objects that scene
// holds, loads the first scene, runs frames, reads the player's commands from standard input and prints the screen.
// Scene objects are created by their component's type name, as a scene file names them.
using System;
using System.Collections.Concurrent;
using System.Threading;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

public static class Host
{
    /// <summary>Registers every scene's start objects. <paramref name="start"/> picks the first scene:
    /// "Opening" (the game), "Gameplay_Test" (the battle-only test start) or "GameplayTest" (the editor-test scene).</summary>
    public static void Boot(string start)
    {
        Player.RegisterScene("Title", () => { Camera(); Create("StartUp"); });
        Player.RegisterScene("Menu", Camera);
        Player.RegisterScene("Gameplay", Camera);
        Player.RegisterScene("GameplayTest", () => { Camera(); EditorTest(); });
        switch (start)
        {
            case "Gameplay_Test":
                Player.LoadFirstScene(() => { Camera(); Create("Gameplay_Test"); });
                break;
            case "GameplayTest":
                // Opened in the editor, the first scene is the "GameplayTest" scene itself (its name is what a launched battle reads).
                Player.LoadFirstScene(() => UnityEngine.SceneManagement.SceneManager.LoadScene("GameplayTest"));
                break;
            default:
                Player.LoadFirstScene(() =>
                {
                    Camera();
                    GameObject opening = new GameObject("Opening");
                    opening.AddComponent<RawImage>();
                    opening.AddComponent<VideoPlayer>().clip = Resources.Load<VideoClip>("Video/opening");
                    opening.AddComponent(FindType("Opening"));
                });
                break;
        }
    }

    public static int Main(string[] args)
    {
        Boot(args.Length > 0 ? args[0] : "Opening");
        var commands = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        }) { IsBackground = true }.Start();

        while (true)
        {
            Player.Step();
            if (!commands.TryTake(out string command)) continue;
            string[] parts = command.Trim().Split(' ', 2);
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts[0])
            {
                case "screen": Console.WriteLine(ScreenText.Print()); break;
                case "tap": Console.WriteLine(ScreenText.Tap(rest) ? "tapped " + rest : "nothing to tap: " + rest); break;
                case "type":
                    string[] pt = rest.Split(' ', 2);
                    Console.WriteLine(ScreenText.Type(pt[0], pt.Length > 1 ? pt[1] : "") ? "typed" : "no input field: " + pt[0]);
                    break;
                case "key":
                    bool known = Enum.TryParse(rest, out KeyCode key);
                    if (known) ScreenText.Key(key);
                    Console.WriteLine(known ? "pressed " + key : "no key: " + rest);
                    break;
                case "wait": Player.Run(float.TryParse(rest, out float s) ? s : 1f); Console.WriteLine("waited " + rest); break;
                case "quit": return 0;
                case "": break;
                default: Console.WriteLine("commands: screen, tap <path or text>, type <path> <text>, key <KeyCode>, wait <seconds>, quit"); break;
            }
        }
    }

    static void Camera()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
    }

    // The editor-test scene holds the test popup as the pop panel its callers reach through PanelManager;
    // a reload from the test popup (Loading_Main) opens it again with restart = true.
    static void EditorTest()
    {
        if (PanelManager.Instance.CurrentPopPanelType == ENUM.PopPanelType.EditorTest) return;
        PanelManager.Instance.SetPopPanelInfo(ENUM.PopPanelType.EditorTest, false);
        PanelManager.Instance.ShowPopPanel(ENUM.PopPanelType.EditorTest);
    }

    static void Create(string typeName)
    {
        new GameObject(typeName).AddComponent(FindType(typeName));
    }

    static Type FindType(string name)
    {
        return Type.GetType(name + ", Game") ?? throw new InvalidOperationException("no start component " + name);
    }
}
