// Stand-in for UnityEngine.Application, Time, Screen, Input, KeyCode, Debug and the logger (Unity engine).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using StandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16,
    }

    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;

        public static int targetFrameRate { get; set; } = -1;
        // The game's target platform.
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isPlaying { get { return true; } }

        // GAME_DATA_PATH, read each time (default: <temp>/game-data); the folder is made when missing.
        public static string persistentDataPath
        {
            get
            {
                string p = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Path.GetTempPath(), "game-data");
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static string dataPath { get { return Path.Combine(AppContext.BaseDirectory, "Data"); } }
        public static string streamingAssetsPath { get { return Path.Combine(dataPath, "StreamingAssets"); } }

        internal static bool s_QuitRequested;
        /// <summary>
        /// Unlike Unity, whose player also shuts down, this stub only calls OnApplicationQuit once
        /// on the behaviours not yet destroyed.
        /// </summary>
        public static void Quit()
        {
            if (s_QuitRequested) return;
            s_QuitRequested = true;
            foreach (MonoBehaviour mb in Player.s_Behaviours.ToArray())
                if (!mb.m_Destroyed) Lifecycle.Call(Lifecycle.Of(mb).OnApplicationQuit, mb);
        }

        /// <summary>
        /// This stub only logs the URL; Unity opens it.
        /// </summary>
        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }

        internal static void Log(string condition, string stackTrace, LogType type)
        {
            LogCallback cb = logMessageReceived;
            if (cb == null) return;
            try { cb(condition, stackTrace, type); }
            catch (Exception e) { Console.Error.WriteLine("logMessageReceived handler threw: " + e); }
        }

        internal static void Reset()
        {
            targetFrameRate = -1;
            s_QuitRequested = false;
            logMessageReceived = null;
        }
    }

    public static class Time
    {
        static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        internal static double Real { get { return s_Clock.Elapsed.TotalSeconds; } }

        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)Real; } }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            deltaTime = dt * timeScale;
            unscaledTime += dt;
            time += deltaTime;
        }

        internal static void Reset()
        {
            s_Clock.Restart();
            deltaTime = unscaledDeltaTime = time = unscaledTime = 0f;
            timeScale = 1f;
            frameCount = 0;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed at 1280 × 720 here, while Unity reports the real screen or window size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> s_PendingKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> s_FrameKeys = new HashSet<KeyCode>();
        static bool s_PendingMouse, s_FrameMouse;

        public static Vector3 mousePosition { get; internal set; }

        /// <summary>The left mouse button goes down during the next frame.</summary>
        internal static void PressMouse() { s_PendingMouse = true; }
        /// <summary>The key goes down and up during the next frame.</summary>
        internal static void PressKey(KeyCode key) { s_PendingKeys.Add(key); }

        internal static void NextFrame()
        {
            s_FrameMouse = s_PendingMouse;
            s_PendingMouse = false;
            s_FrameKeys.Clear();
            s_FrameKeys.UnionWith(s_PendingKeys);
            s_PendingKeys.Clear();
        }

        internal static void Reset()
        {
            s_PendingMouse = s_FrameMouse = false;
            s_PendingKeys.Clear();
            s_FrameKeys.Clear();
            mousePosition = Vector3.zero;
        }

        /// <summary>
        /// Only button 0 is ever reported here; Unity also reports the other buttons.
        /// </summary>
        public static bool GetMouseButtonDown(int button) { return button == 0 && s_FrameMouse; }
        public static bool GetKeyDown(KeyCode key) { return s_FrameKeys.Contains(key); }
        /// <summary>
        /// Unlike Unity, where GetKey holds while the key is down and GetKeyUp fires on release,
        /// all three return true only in the frame after PressKey.
        /// </summary>
        public static bool GetKey(KeyCode key) { return s_FrameKeys.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return s_FrameKeys.Contains(key); }
    }

    public interface ILogger
    {
        bool logEnabled { get; set; }
    }

    public sealed class Logger : ILogger
    {
        public bool logEnabled { get; set; } = true;
    }

    public static class Debug
    {
        static readonly Logger s_Logger = new Logger();
        public static ILogger unityLogger { get { return s_Logger; } }

        internal static void Reset() { s_Logger.logEnabled = true; }

        static void Write(LogType type, object message)
        {
            if (!s_Logger.logEnabled) return;
            string text = message == null ? "Null" : message.ToString();
            if (Environment.GetEnvironmentVariable("GAME_LOG") != null)
                Console.Error.WriteLine((type == LogType.Log ? "" : type + ": ") + text);
            Application.Log(text, "", type);
        }

        public static void Log(object message) { Write(LogType.Log, message); }
        /// <summary>
        /// The context object is ignored in this stub; Unity uses it to link the message to that
        /// object in the editor.
        /// </summary>
        public static void Log(object message, Object context) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogWarning(object message, Object context) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }
        public static void LogError(object message, Object context) { Write(LogType.Error, message); }
        public static void LogException(Exception exception) { LogException(exception, null); }
        public static void LogException(Exception exception, Object context)
        {
            if (!s_Logger.logEnabled) return;
            string text = exception.GetType().Name + ": " + exception.Message;
            if (Environment.GetEnvironmentVariable("GAME_LOG") != null)
                Console.Error.WriteLine("Exception: " + exception);
            Application.Log(text, exception.StackTrace ?? "", LogType.Exception);
        }
        public static void LogAssertion(object message) { Write(LogType.Assert, message); }
    }
}
