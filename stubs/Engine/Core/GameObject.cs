// Stand-in for UnityEngine.GameObject (Unity engine): active state, layer, tag, components, placeholder rules.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal bool m_IsAsset;          // a loaded prefab/asset: outside every scene, never gets messages
        internal bool m_DontDestroy;
        internal bool isPlaceholder;
        internal int m_FillDepth;
        internal bool m_IsHolder;         // a placeholder's holder of a field's blank: left out of paths
        internal bool m_Uncounted;        // a placeholder child made by Find whose children the code has not counted

        public int layer;
        /// <summary>
        /// Both are plain fields, so any tag string or layer number is kept; Unity throws for a tag
        /// that is not defined and rejects a layer outside 0 to 31.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, true) { }
        public GameObject(string name, params Type[] components) : this(name, false, true)
        {
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool rect, bool sceneRoot)
        {
            this.name = name;
            Transform t = rect ? new RectTransform() : new Transform();
            t.m_GameObject = this;
            m_Components.Add(t);
            if (sceneRoot) Player.AddRoot(this);
        }

        public Transform transform { get { return (Transform)m_Components[0]; } }
        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (!m_ActiveSelf || m_IsAsset) return false;
                Transform p = transform.m_Parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value || m_Destroyed) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (!was && now) Lifecycle.Activate(this);
            else if (was && !now) Lifecycle.Deactivate(this);
        }

        // ---------- components ----------
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return transform;
            if (typeof(RectTransform).IsAssignableFrom(componentType))
            {
                MakeRectTransform();
                return transform;
            }
            foreach (RequireComponent rc in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && Find(req) == null) AddComponent(req);
            Component c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            if (isPlaceholder) Placeholders.Fill(c);
            if (c is MonoBehaviour mb && activeInHierarchy) Lifecycle.Activate(mb);
            return c;
        }

        internal void MakeRectTransform()
        {
            Transform old = transform;
            if (old is RectTransform) return;
            RectTransform rt = new RectTransform();
            rt.m_GameObject = this;
            old.CopyLocalTo(rt);
            rt.m_Parent = old.m_Parent;
            rt.m_Children.AddRange(old.m_Children);
            foreach (Transform c in rt.m_Children) c.m_Parent = rt;
            if (old.m_Parent != null) old.m_Parent.m_Children[Player.IndexOf(old.m_Parent.m_Children, old)] = rt;
            m_Components[0] = rt;
            old.m_Destroyed = true;
        }

        internal Component Find(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        static bool CanAdd(Type type)
        {
            return typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && !type.ContainsGenericParameters
                && type != typeof(Component) && type != typeof(Behaviour) && type != typeof(MonoBehaviour);
        }

        // Unity rule: null when missing. On a placeholder the missing component is added.
        internal Component FindOrAdd(Type type)
        {
            Component c = Find(type);
            if (c == null && isPlaceholder && CanAdd(type)) c = AddComponent(type);
            return c;
        }

        public T GetComponent<T>() { return (T)(object)FindOrAdd(typeof(T)); }
        public Component GetComponent(Type type) { return FindOrAdd(type); }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && c is T t) list.Add(t);
            return list.ToArray();
        }

        internal Component FindInChildren(Type type, bool includeInactive)
        {
            // Only this object's own active flag is tested, so a search that starts under an
            // inactive parent still finds components; Unity returns a component only from a
            // GameObject that is active in the hierarchy.
            if (!includeInactive && !m_ActiveSelf) return null;
            Component c = Find(type);
            if (c != null) return c;
            foreach (Transform child in transform.m_Children)
            {
                if (child.m_Destroyed) continue;
                if (!includeInactive && !child.gameObject.m_ActiveSelf) continue;
                c = child.gameObject.FindInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return (T)(object)GetComponentInChildren(typeof(T), includeInactive); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component c = FindInChildren(type, includeInactive);
            if (c == null && isPlaceholder && CanAdd(type)) c = FindInChildren(type, true) ?? AddComponent(type);
            return c;
        }

        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            foreach (Component c in GetComponentsInChildren(typeof(T), includeInactive)) list.Add((T)(object)c);
            return list.ToArray();
        }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            var list = new List<Component>();
            Collect(type, includeInactive, list);
            return list.ToArray();
        }
        void Collect(Type type, bool includeInactive, List<Component> list)
        {
            // As in FindInChildren, only the starting object's own flag is tested here, not its
            // parents'.
            if (!includeInactive && !m_ActiveSelf) return;
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) list.Add(c);
            foreach (Transform child in transform.m_Children)
                if (!child.m_Destroyed) child.gameObject.Collect(type, includeInactive, list);
        }

        public T GetComponentInParent<T>() { return (T)(object)GetComponentInParent(typeof(T)); }
        /// <summary>
        /// Inactive objects are searched too; Unity's GetComponentInParent without includeInactive
        /// skips components on inactive GameObjects.
        /// </summary>
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.m_Parent)
            {
                Component c = t.gameObject.Find(type);
                if (c != null) return c;
            }
            return null;
        }

        // ---------- find ----------
        public static GameObject Find(string name)
        {
            foreach (GameObject root in Player.Roots)
            {
                if (!root.activeInHierarchy) continue;
                GameObject g = name.IndexOf('/') >= 0 ? FindPath(root, name) : FindByName(root, name);
                if (g != null) return g;
            }
            return null;
        }
        static GameObject FindByName(GameObject g, string name)
        {
            if (!g.m_ActiveSelf) return null;
            if (g.name == name) return g;
            foreach (Transform c in g.transform.m_Children)
            {
                if (c.m_Destroyed) continue;
                GameObject r = FindByName(c.gameObject, name);
                if (r != null) return r;
            }
            return null;
        }
        static GameObject FindPath(GameObject root, string path)
        {
            path = path.TrimStart('/');
            int slash = path.IndexOf('/');
            if (slash < 0) return root.name == path ? root : null;
            if (root.name != path.Substring(0, slash)) return null;
            Transform t = root.transform.FindExisting(path.Substring(slash + 1));
            return t != null && t.gameObject.activeInHierarchy ? t.gameObject : null;
        }
    }
}
