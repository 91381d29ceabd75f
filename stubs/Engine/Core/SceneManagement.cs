// Stand-in for UnityEngine.SceneManagement (Unity engine): scenes by name, no scene files; a load ends the objects not kept
// with DontDestroyOnLoad and creates the start objects registered for that scene name.
using System;
using System.Collections.Generic;
using StandIn;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string m_Name;
        internal Scene(string name) { m_Name = name; }
        public string name { get { return m_Name; } }
    }

    public static class SceneManager
    {
        internal static Scene s_Active = new Scene("");
        static readonly List<Pending> s_Pending = new List<Pending>();

        sealed class Pending
        {
            public string name;
            public AsyncOperation op;
            public int frame;
        }

        public static event UnityAction<Scene, Scene> activeSceneChanged;

        public static Scene GetActiveScene() { return s_Active; }

        // Both complete on a later frame, as in Unity.
        public static void LoadScene(string sceneName) { Queue(sceneName, null, 0); }
        public static AsyncOperation LoadSceneAsync(string sceneName)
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
                    // Progress jumps to 0.9 on the first poll, whereas in Unity progress climbs
                    // toward 0.9 while loading goes on.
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
            s_Active = new Scene(name);
            Action start;
            // A name with nothing registered still loads here, as an empty scene, whereas Unity
            // logs an error and loads nothing for a scene that is not in the build.
            if (Player.s_Scenes.TryGetValue(name, out start) && start != null)
            {
                try { start(); }
                catch (Exception e) { Player.Report(e); }
            }
            try { activeSceneChanged?.Invoke(old, s_Active); }
            catch (Exception e) { Player.Report(e); }
        }

        internal static void Reset()
        {
            s_Active = new Scene("");
            s_Pending.Clear();
            activeSceneChanged = null;
        }
    }
}
