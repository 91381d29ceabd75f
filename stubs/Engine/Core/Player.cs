// Stand-in for the Unity player loop (Unity engine): scenes' start objects, the frame step, reset for tests.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace StandIn
{
    public static class Player
    {
        internal static readonly List<GameObject> s_Roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<PendingInvoke> s_Invokes = new List<PendingInvoke>();
        internal static readonly List<UnityEngine.Object> s_DestroyQueue = new List<UnityEngine.Object>();
        internal static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static double s_LastStep = -1;

        internal sealed class PendingInvoke
        {
            public MonoBehaviour owner;
            public string method;
            public float time, rate;
            public bool cancelled;
        }

        /// <summary>Exceptions thrown by messages, coroutines and frame callbacks (caught, logged, the frame went on).</summary>
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static event Action OnFrame;
        public static event Action OnReset;

        public static IEnumerable<GameObject> Roots
        {
            get
            {
                var list = new List<GameObject>();
                foreach (GameObject g in s_Roots) if (!g.m_Destroyed) list.Add(g);
                return list;
            }
        }

        internal static void AddRoot(GameObject g) { if (IndexOf(s_Roots, g) < 0) s_Roots.Add(g); }
        internal static void RemoveRoot(GameObject g) { int i = IndexOf(s_Roots, g); if (i >= 0) s_Roots.RemoveAt(i); }

        // By reference: Unity's Equals makes every destroyed object equal to null and to each other.
        internal static int IndexOf<T>(List<T> list, T item) where T : class
        {
            for (int i = 0; i < list.Count; i++) if (ReferenceEquals(list[i], item)) return i;
            return -1;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            UnityEngine.Debug.LogException(e);
        }

        public static void RegisterScene(string sceneName, Action createStartObjects) { s_Scenes[sceneName] = createStartObjects; }

        public static void LoadFirstScene(Action createStartObjects)
        {
            // The first scene's name is empty here, whereas in Unity GetActiveScene().name gives
            // the name of the scene loaded at startup.
            SceneManager.s_Active = new Scene("");
            if (createStartObjects != null)
            {
                try { createStartObjects(); }
                catch (Exception e) { Report(e); }
            }
        }

        public static void Step()
        {
            AdvanceTime();
            UnityEngine.Input.NextFrame();
            UnityEngine.Networking.UnityWebRequest.Poll();
            SceneManager.Poll();

            // Start, before each component's first Update.
            for (int pass = 0; pass < 8; pass++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || mb.m_Destroyed || !mb.m_OnEnabled) continue;
                    mb.m_Started = true;
                    any = true;
                    var routine = Lifecycle.Call(Lifecycle.Of(mb).Start, mb) as System.Collections.IEnumerator;
                    if (routine != null && !mb.m_Destroyed && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
                }
                if (!any) break;
            }
            // FixedUpdate runs once per step however much time has passed, while Unity runs it
            // zero or more times per frame to keep pace with Time.fixedDeltaTime.
            Each(m => m.FixedUpdate);
            Each(m => m.Update);
            RunInvokes();
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (c.Ready) c.Advance();
            try { OnFrame?.Invoke(); }
            catch (Exception e) { Report(e); }
            Each(m => m.LateUpdate);
            foreach (Coroutine c in s_Coroutines.ToArray())
                if (!c.m_Done && c.WaitsForEndOfFrame) c.Advance();
            EndOfFrameDestroy();
            s_Coroutines.RemoveAll(c => c.m_Done);
            s_Behaviours.RemoveAll(m => m.m_Destroyed);
        }

        static void Each(Func<Lifecycle.Messages, System.Reflection.MethodInfo> pick)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started || mb.m_Destroyed || !mb.m_OnEnabled) continue;
                System.Reflection.MethodInfo m = pick(Lifecycle.Of(mb));
                if (m != null) Lifecycle.Call(m, mb);
            }
        }

        static void RunInvokes()
        {
            foreach (PendingInvoke i in s_Invokes.ToArray())
            {
                if (i.cancelled || i.owner.m_Destroyed) { i.cancelled = true; continue; }
                if (Time.time < i.time) continue;
                if (i.rate > 0) i.time += i.rate; else i.cancelled = true;
                System.Reflection.MethodInfo m = Lifecycle.FindMethod(i.owner.GetType(), i.method);
                if (m == null) UnityEngine.Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
                else Lifecycle.Call(m, i.owner);
            }
            s_Invokes.RemoveAll(i => i.cancelled);
        }

        static void EndOfFrameDestroy()
        {
            UnityEngine.Object[] due = s_DestroyQueue.ToArray();
            s_DestroyQueue.Clear();
            foreach (UnityEngine.Object o in due) Lifecycle.DestroyNow(o);
        }

        static void AdvanceTime()
        {
            // With no target frame rate set, each step is paced to 30 frames a second and sleeps
            // out the rest of the frame, whereas desktop Unity with a targetFrameRate of -1 does
            // not throttle its frames.
            int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 30;
            double frame = 1.0 / fps;
            double now = Time.Real;
            if (s_LastStep >= 0)
            {
                double wait = s_LastStep + frame - now;
                if (wait > 0) Thread.Sleep(TimeSpan.FromSeconds(wait));
                now = Time.Real;
            }
            double dt = s_LastStep < 0 ? frame : now - s_LastStep;
            // deltaTime is capped at 0.1 s here, below Unity's default Time.maximumDeltaTime of
            // about a third of a second: a step after a 0.25 s stall advances time by 0.1 s, where
            // Unity would advance it by 0.25 s.
            if (dt > 0.1) dt = 0.1;
            s_LastStep = now;
            Time.Advance((float)dt);
        }

        public static void Run(float seconds)
        {
            float end = Time.unscaledTime + seconds;
            while (Time.unscaledTime < end) Step();
        }

        public static bool RunUntil(Func<bool> done, float timeoutSeconds)
        {
            float end = Time.unscaledTime + timeoutSeconds;
            while (true)
            {
                if (done()) return true;
                if (Time.unscaledTime >= end) return false;
                Step();
            }
        }

        public static void ResetAll()
        {
            // OnDestroy handlers may make new objects (a singleton's Instance): a few passes.
            for (int pass = 0; pass < 4 && s_Roots.Count > 0; pass++)
                foreach (GameObject g in s_Roots.ToArray()) Lifecycle.DestroyNow(g);
            s_Roots.Clear();
            foreach (MonoBehaviour mb in s_Behaviours) mb.m_Destroyed = true;
            s_Behaviours.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_DestroyQueue.Clear();
            s_Scenes.Clear();
            s_LastStep = -1;
            SceneManager.Reset();
            Placeholders.Reset();
            Time.Reset();
            UnityEngine.Input.Reset();
            UnityEngine.Random.Reset();
            Application.Reset();
            UnityEngine.Debug.Reset();
            PlayerPrefs.Reset();
            UnityEngine.Networking.UnityWebRequest.Reset();
            Exceptions.Clear();
            try { OnReset?.Invoke(); }
            catch (Exception e) { Report(e); }
        }
    }
}
