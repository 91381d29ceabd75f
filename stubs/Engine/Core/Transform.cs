// Stand-in for UnityEngine.Transform and UnityEngine.RectTransform (Unity engine): hierarchy, paths, local/world TRS.
using System.Collections;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
            set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { m_LocalRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Internal here, though public in Unity, as are TransformPoint and InverseTransformPoint
        /// below.
        /// </summary>
        internal Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }

        internal Vector3 TransformPoint(Vector3 p) { return position + rotation * Vector3.Scale(lossyScale, p); }
        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 d = Quaternion.Inverse(rotation) * (p - position);
            Vector3 s = lossyScale;
            return new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) { m_LocalRotation = m_LocalRotation * Quaternion.Euler(xAngle, yAngle, zAngle); }
        public void Rotate(Vector3 axis, float angle) { m_LocalRotation = m_LocalRotation * Quaternion.AngleAxis(angle, axis); }

        // ---------- hierarchy ----------
        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Transform root
        {
            get
            {
                Transform t = this;
                while (t.m_Parent != null) t = t.m_Parent;
                return t;
            }
        }
        // A placeholder child that the code named by path (art the prefab holds, such as a row of flowers) gets blank
        // children the first time the code counts them, as many as a placeholder array gets.
        public int childCount
        {
            get
            {
                if (gameObject.m_Uncounted && m_Children.Count == 0) GetChild(Placeholders.ArrayEntries - 1);
                gameObject.m_Uncounted = false;
                return m_Children.Count;
            }
        }
        // On a placeholder, missing children up to index are made (as Find does), named <name>_<i>.
        public Transform GetChild(int index)
        {
            while (index >= m_Children.Count && gameObject.isPlaceholder) Placeholders.NewChild(this, name + "_" + m_Children.Count);
            // On an object that is not a placeholder, an index past the last child throws the
            // List's ArgumentOutOfRangeException, where Unity throws a UnityException for a child
            // out of bounds.
            return m_Children[index];
        }
        internal bool IsChildOf(Transform parent)
        {
            for (Transform t = this; t != null; t = t.m_Parent) if (t == parent) return true;
            return false;
        }

        public void SetParent(Transform p) { SetParent(p, true); }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if ((object)p == m_Parent) return;
            if (p != null && p.IsChildOf(this))
            {
                Debug.LogError("Cannot make a transform a child of itself or of its child.");
                return;
            }
            GameObject go = gameObject;
            bool was = go.activeInHierarchy;
            Vector3 wp = position, ws = lossyScale;
            Quaternion wr = rotation;
            Detach();
            Attach(p);
            if (worldPositionStays)
            {
                position = wp;
                rotation = wr;
                Vector3 ps = m_Parent == null ? Vector3.one : m_Parent.lossyScale;
                m_LocalScale = new Vector3(ps.x == 0 ? 0 : ws.x / ps.x, ps.y == 0 ? 0 : ws.y / ps.y, ps.z == 0 ? 0 : ws.z / ps.z);
            }
            bool now = go.activeInHierarchy;
            if (!was && now) Lifecycle.Activate(go);
            else if (was && !now) Lifecycle.Deactivate(go);
        }

        internal void Detach()
        {
            if (m_Parent != null)
            {
                int i = Player.IndexOf(m_Parent.m_Children, this);
                if (i >= 0) m_Parent.m_Children.RemoveAt(i);
            }
            else Player.RemoveRoot(gameObject);
            m_Parent = null;
        }

        // Puts an unattached transform under p (or among the scene roots), without messages.
        internal void Attach(Transform p)
        {
            m_Parent = p;
            if (p != null) p.m_Children.Add(this);
            else if (!gameObject.m_IsAsset) Player.AddRoot(gameObject);
        }

        public int GetSiblingIndex() { return m_Parent != null ? Player.IndexOf(m_Parent.m_Children, this) : Player.IndexOf(Player.s_Roots, gameObject); }
        public void SetSiblingIndex(int index)
        {
            // On a scene root this does nothing, and so do SetAsFirstSibling and SetAsLastSibling,
            // while Unity reorders a root among the scene's root objects.
            if (m_Parent == null) return;
            List<Transform> list = m_Parent.m_Children;
            list.RemoveAt(Player.IndexOf(list, this));
            if (index < 0) index = 0;
            if (index > list.Count) index = list.Count;
            list.Insert(index, this);
        }
        public void SetAsFirstSibling() { SetSiblingIndex(0); }
        public void SetAsLastSibling() { if (m_Parent != null) SetSiblingIndex(m_Parent.m_Children.Count); }

        // Finds a child by path ("A/B"). On a placeholder, missing children are made.
        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = cur.Child(part);
                if (next == null)
                {
                    if (!cur.gameObject.isPlaceholder) return null;
                    next = Placeholders.NewChild(cur, part).transform;
                    next.gameObject.m_Uncounted = true;
                }
                cur = next;
            }
            return cur;
        }

        internal Transform FindExisting(string n)
        {
            Transform cur = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                cur = cur.Child(part);
                if (cur == null) return null;
            }
            return cur;
        }

        // A child by name; a placeholder field's holder is looked through (the field's object counts as the child).
        Transform Child(string childName)
        {
            foreach (Transform c in m_Children)
                if (!c.m_Destroyed && c.name == childName) return c;
            foreach (Transform c in m_Children)
            {
                Transform held = !c.m_Destroyed && c.gameObject.m_IsHolder ? c.Child(childName) : null;
                if (held != null) return held;
            }
            return null;
        }

        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++) yield return m_Children[i];
        }

        internal virtual void CopyLocalTo(Transform dst)
        {
            dst.m_LocalPosition = m_LocalPosition;
            dst.m_LocalRotation = m_LocalRotation;
            dst.m_LocalScale = m_LocalScale;
            if (this is RectTransform s && dst is RectTransform d)
            {
                d.m_SizeDelta = s.m_SizeDelta;
                d.anchorMin = s.anchorMin;
                d.anchorMax = s.anchorMax;
                d.pivot = s.pivot;
            }
        }
    }

    public class RectTransform : Transform
    {
        internal Vector2 m_SizeDelta = new Vector2(100, 100);
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);

        public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
        /// <summary>
        /// Read and written here as localPosition's x and y, whereas in Unity anchoredPosition is
        /// measured from the anchor reference point, so the two differ when the anchors or the
        /// parent's pivot are off centre.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get { return new Vector2(m_LocalPosition.x, m_LocalPosition.y); }
            set { m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z); }
        }
        public Vector3 anchoredPosition3D { get { return m_LocalPosition; } set { m_LocalPosition = value; } }

        public Rect rect
        {
            get
            {
                Vector2 size = m_SizeDelta;
                if (m_Parent is RectTransform p)
                {
                    Vector2 ps = p.rect.size;
                    size += new Vector2(ps.x * (anchorMax.x - anchorMin.x), ps.y * (anchorMax.y - anchorMin.y));
                }
                return new Rect(-pivot.x * size.x, -pivot.y * size.y, size.x, size.y);
            }
        }
    }
}
