// Stand-in for UnityEngine.Object (Unity engine): identity, fake-null, Instantiate (deep clone), Destroy, DontDestroyOnLoad.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using StandIn;

namespace UnityEngine
{
    public class Object
    {
        static int s_NextId;
        internal int m_InstanceID = ++s_NextId;
        internal bool m_Destroyed;
        string m_Name = "";

        public virtual string name { get { return m_Name; } set { m_Name = value; } }

        public int GetInstanceID() { return m_InstanceID; }
        public override int GetHashCode() { return m_InstanceID; }
        public override bool Equals(object other)
        {
            Object o = other as Object;
            if (other != null && (object)o == null) return false;
            return this == o;
        }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        static bool IsNull(Object o) { return (object)o == null || o.m_Destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }
        public static bool operator !=(Object x, Object y) { return !(x == y); }
        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        // ---------- Instantiate ----------
        public static Object Instantiate(Object original) { return Clone(original, null); }
        public static Object Instantiate(Object original, Transform parent) { return Clone(original, parent); }
        /// <summary>
        /// The bool is ignored here, as is worldPositionStays in the generic overload below, while
        /// Unity keeps the clone's world position when it is true.
        /// </summary>
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return Clone(original, parent); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Clone(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Clone(original, parent); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)Clone(original, parent); }

        static Transform TransformOf(Object o)
        {
            if (o is GameObject g) return g.transform;
            if (o is Component c) return c.transform;
            return null;
        }

        static Object Clone(Object original, Transform parent)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject;
            Component srcComp = original as Component;
            if (srcGo == null && srcComp == null)
            {
                // This is only a shallow field copy, so reference fields such as arrays stay
                // shared with the original, while Unity's Instantiate gives the copy its own
                // serialized data.
                Object copy = (Object)original.MemberwiseClone();
                copy.m_InstanceID = ++s_NextId;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            if (srcGo == null) srcGo = srcComp.gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CopyTree(srcGo, map, pairs, true);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            root.transform.Attach(parent);
            if (root.activeInHierarchy) Lifecycle.Activate(root);
            return srcComp != null ? (Object)map[srcComp] : root;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs, bool isRoot)
        {
            GameObject g = new GameObject(isRoot ? src.name + "(Clone)" : src.name, src.transform is RectTransform, false);
            g.m_ActiveSelf = src.m_ActiveSelf;
            g.layer = src.layer;
            g.tag = src.tag;
            g.isPlaceholder = src.isPlaceholder;
            g.m_FillDepth = src.m_FillDepth;
            g.m_IsHolder = src.m_IsHolder;
            g.m_Uncounted = src.m_Uncounted;
            map[src] = g;
            Transform st = src.transform, dt = g.transform;
            map[st] = dt;
            st.CopyLocalTo(dt);
            for (int i = 1; i < src.m_Components.Count; i++)
            {
                Component sc = src.m_Components[i];
                if (sc.m_Destroyed) continue;
                Component dc = (Component)Activator.CreateInstance(sc.GetType(), true);
                dc.m_GameObject = g;
                g.m_Components.Add(dc);
                map[sc] = dc;
                pairs.Add(new KeyValuePair<Component, Component>(sc, dc));
            }
            foreach (Transform child in st.m_Children.ToArray())
            {
                if (child.m_Destroyed) continue;
                GameObject cg = CopyTree(child.gameObject, map, pairs, false);
                cg.transform.m_Parent = dt;
                dt.m_Children.Add(cg.transform);
            }
            return g;
        }

        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            // Unity copies the serialized fields; UnityEvents come fresh (runtime listeners are not copied).
            for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Placeholders.IsSerialized(f) || typeof(Events.UnityEventBase).IsAssignableFrom(f.FieldType)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (v is Object)
            {
                object m;
                return map.TryGetValue(v, out m) ? m : v;
            }
            if (v is Array arr)
            {
                Array copy = (Array)arr.Clone();
                if (!arr.GetType().GetElementType().IsValueType)
                    for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(arr.GetValue(i), map), i);
                return copy;
            }
            Type vt = v.GetType();
            if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(vt);
                foreach (object item in (IList)v) list.Add(Remap(item, map));
                return list;
            }
            // An instance of a [Serializable] class is shared by the original and the clone in
            // this stub, while Unity's Instantiate gives the clone its own copy.
            return v;
        }

        // ---------- Destroy ----------
        public static void Destroy(Object obj)
        {
            if (!IsNull(obj)) Player.s_DestroyQueue.Add(obj);
        }
        public static void DestroyImmediate(Object obj) { Lifecycle.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            Transform t = TransformOf(target);
            if (t == null) return;
            t.root.gameObject.m_DontDestroy = true;
        }
    }
}
