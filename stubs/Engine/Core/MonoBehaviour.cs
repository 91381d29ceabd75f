// Stand-in for UnityEngine.MonoBehaviour (Unity engine): messages by reflection, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool m_Awoken, m_Started, m_OnEnabled;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (m_Destroyed || !gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(this, routine);
            Player.s_Coroutines.Add(c);
            c.Advance();
            return c;
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Coroutine c in Player.s_Coroutines)
                if (c.m_Owner == this && c.m_Routine == routine) c.m_Done = true;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null && routine.m_Owner == this) routine.m_Done = true; }
        public void StopAllCoroutines() { Lifecycle.StopCoroutines(this); }

        public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, -1f); }
        /// <summary>
        /// Any repeatRate is accepted here, while Unity rejects a repeat rate that isn't above
        /// zero.
        /// </summary>
        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Player.s_Invokes.Add(new Player.PendingInvoke { owner = this, method = methodName, time = Time.time + time, rate = repeatRate });
        }
        public void CancelInvoke()
        {
            foreach (var i in Player.s_Invokes) if (i.owner == this) i.cancelled = true;
        }
        public void CancelInvoke(string methodName)
        {
            foreach (var i in Player.s_Invokes) if (i.owner == this && i.method == methodName) i.cancelled = true;
        }
    }

    // The Unity message pump: finds the message methods by name (any visibility, never Reset) and calls them,
    // catching what they throw.
    internal static class Lifecycle
    {
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit;
        }
        static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();

        internal static MethodInfo FindMethod(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        internal static Messages Of(MonoBehaviour mb)
        {
            Type t = mb.GetType();
            Messages m;
            if (!s_Cache.TryGetValue(t, out m))
            {
                m = new Messages
                {
                    Awake = FindMethod(t, "Awake"), OnEnable = FindMethod(t, "OnEnable"), Start = FindMethod(t, "Start"),
                    Update = FindMethod(t, "Update"), LateUpdate = FindMethod(t, "LateUpdate"), FixedUpdate = FindMethod(t, "FixedUpdate"),
                    OnDisable = FindMethod(t, "OnDisable"), OnDestroy = FindMethod(t, "OnDestroy"), OnApplicationQuit = FindMethod(t, "OnApplicationQuit"),
                };
                s_Cache[t] = m;
            }
            return m;
        }

        internal static object Call(MethodInfo m, object target)
        {
            if (m == null) return null;
            try { return m.Invoke(target, null); }
            catch (TargetInvocationException e) { Player.Report(e.InnerException ?? e); }
            catch (Exception e) { Player.Report(e); }
            return null;
        }

        // Awake (once) then OnEnable (when enabled) for one component whose object is active in the hierarchy.
        internal static void Activate(MonoBehaviour mb)
        {
            if (mb.m_Destroyed) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Player.s_Behaviours.Add(mb);
                Call(Of(mb).Awake, mb);
            }
            if (mb.m_Enabled && !mb.m_OnEnabled && !mb.m_Destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.m_OnEnabled = true;
                Call(Of(mb).OnEnable, mb);
            }
        }

        // The object became active in the hierarchy: its components and its active children's.
        internal static void Activate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (c is MonoBehaviour mb) Activate(mb);
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (!go.activeInHierarchy) return;
                if (!child.m_Destroyed && child.gameObject.m_ActiveSelf) Activate(child.gameObject);
            }
        }

        // The object stopped being active in the hierarchy: OnDisable, and its coroutines stop.
        internal static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (!(c is MonoBehaviour mb)) continue;
                StopCoroutines(mb);
                if (mb.m_OnEnabled)
                {
                    mb.m_OnEnabled = false;
                    Call(Of(mb).OnDisable, mb);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
                if (!child.m_Destroyed && child.gameObject.m_ActiveSelf) Deactivate(child.gameObject);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || !mb.gameObject.activeInHierarchy) return;
            if (mb.m_Enabled) Activate(mb);
            else if (mb.m_OnEnabled)
            {
                mb.m_OnEnabled = false;
                Call(Of(mb).OnDisable, mb);
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine c in Player.s_Coroutines)
                if (c.m_Owner == mb) c.m_Done = true;
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not allowed.");
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb) DestroyBehaviour(mb, c.gameObject.activeInHierarchy);
                c.gameObject.m_Components.RemoveAll(x => ReferenceEquals(x, c));
                c.m_Destroyed = true;
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyBehaviour(MonoBehaviour mb, bool active)
        {
            StopCoroutines(mb);
            if (mb.m_OnEnabled && active)
            {
                mb.m_OnEnabled = false;
                Call(Of(mb).OnDisable, mb);
            }
            if (mb.m_Awoken && !mb.m_Destroyed) Call(Of(mb).OnDestroy, mb);
            mb.m_Destroyed = true;
        }

        static void DestroyGameObject(GameObject go)
        {
            if (go.activeInHierarchy) Deactivate(go);
            if (go.m_Destroyed) return;   // an OnDisable destroyed it already
            Transform t = go.transform;
            if (t.m_Parent != null)
            {
                int i = Player.IndexOf(t.m_Parent.m_Children, t);
                if (i >= 0) t.m_Parent.m_Children.RemoveAt(i);
            }
            else Player.RemoveRoot(go);
            MarkDestroyed(go);
        }

        static void MarkDestroyed(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                if (c is MonoBehaviour mb) DestroyBehaviour(mb, false);
                c.m_Destroyed = true;
            }
            foreach (Transform child in go.transform.m_Children.ToArray()) MarkDestroyed(child.gameObject);
            go.m_Destroyed = true;
        }
    }
}
