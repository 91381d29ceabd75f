// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes by name, no scene files; a load ends the objects not kept
// with DontDestroyOnLoad and creates the start objects registered for that scene name.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string m_Name;
        readonly int m_BuildIndex;
        internal Scene(string name, int buildIndex) { m_Name = name; m_BuildIndex = buildIndex; }
        public string name { get { return m_Name; } }
        public int buildIndex { get { return m_BuildIndex; } }
        public bool isLoaded { get { return m_Name != null; } }
        public bool IsValid() { return m_Name != null; }
    }

    public static class SceneManager
    {
        internal static Scene s_Active = new Scene("", 0);
        static readonly List<Pending> s_Pending = new List<Pending>();
        static int s_NextIndex = 1;
        static readonly Dictionary<string, int> s_Indexes = new Dictionary<string, int>();

        sealed class Pending
        {
            public string name;
            public AsyncOperation op;
            public int frame;
        }

        public static event UnityAction<Scene, Scene> activeSceneChanged;
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return s_Active; }
        public static int sceneCount { get { return 1; } }

        // Both complete on a later frame, as in Unity.
        public static void LoadScene(string sceneName) { Queue(sceneName, null, 0); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, null, 0); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Queue(sceneName, op, 1);
            return op;
        }

        static void Queue(string name, AsyncOperation op, int delay)
        {
            s_Pending.Add(new Pending { name = name, op = op, frame = Time.frameCount + delay });
        }

        internal static void Poll()
        {
            foreach (Pending p in s_Pending.ToArray())
            {
                if (p.op != null)
                {
                    if (p.op.m_Progress < 0.9f) p.op.m_Progress = 0.9f;
                    if (!p.op.allowSceneActivation) continue;
                }
                if (Time.frameCount <= p.frame) continue;
                s_Pending.Remove(p);
                Switch(p.name);
                if (p.op != null) p.op.Complete();
            }
        }

        static void Switch(string name)
        {
            foreach (GameObject g in Player.s_Roots.ToArray())
                if (!g.m_DontDestroy) Lifecycle.DestroyNow(g);
            Scene old = s_Active;
            int index;
            if (!s_Indexes.TryGetValue(name, out index)) s_Indexes[name] = index = s_NextIndex++;
            s_Active = new Scene(name, index);
            Action start;
            if (Player.s_Scenes.TryGetValue(name, out start) && start != null)
            {
                try { start(); }
                catch (Exception e) { Player.Report(e); }
            }
            try
            {
                sceneLoaded?.Invoke(s_Active, LoadSceneMode.Single);
                activeSceneChanged?.Invoke(old, s_Active);
            }
            catch (Exception e) { Player.Report(e); }
        }

        internal static void Reset()
        {
            s_Active = new Scene("", 0);
            s_Pending.Clear();
            activeSceneChanged = null;
            sceneLoaded = null;
        }
    }
}
