// Stand-in for the device screen and touch (Unity player): prints the UI as text and taps or types into it.
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace StandIn
{
    public static class ScreenText
    {
        struct Node
        {
            public GameObject go;
            public string path;
        }

        // Every active object under the roots, depth first in hierarchy order, with its path from its root.
        static List<Node> ActiveObjects()
        {
            var list = new List<Node>();
            foreach (var root in Player.Roots)
            {
                if (root == null || !root.activeInHierarchy) continue;
                Walk(root.transform, root.name, list);
            }
            return list;
        }

        // A placeholder field's holder is left out of paths (as the field's object is reached through it).
        static void Walk(Transform t, string path, List<Node> list)
        {
            if (!t.gameObject.m_IsHolder) list.Add(new Node { go = t.gameObject, path = path });
            foreach (Transform c in t.m_Children.ToArray())
            {
                if (c == null || !c.gameObject.activeSelf) continue;
                Walk(c, c.gameObject.m_IsHolder ? path : path + "/" + c.gameObject.name, list);
            }
        }

        // The components of an object, read without GetComponent<T> (which makes missing ones on placeholders).
        static List<Component> Components(GameObject go)
        {
            var list = new List<Component>();
            foreach (var c in go.GetComponents<Component>())
                if (c != null) list.Add(c);
            return list;
        }

        static bool IsOn(Component c)
        {
            var b = c as Behaviour;
            return b == null || b.enabled;
        }

        static bool IsHandler(Component c)
        {
            return c is IPointerClickHandler || c is IPointerDownHandler || c is IPointerUpHandler;
        }

        static bool Tappable(GameObject go)
        {
            foreach (var c in Components(go))
            {
                if (!IsOn(c)) continue;
                if (IsHandler(c) || c is InputField || c is Dropdown) return true;
            }
            return false;
        }

        // The text an object shows, or null: an InputField's text, a Dropdown's chosen option, else an enabled non-empty Text.
        static string Shown(GameObject go)
        {
            string text = null;
            foreach (var c in Components(go))
            {
                if (!IsOn(c)) continue;
                if (c is InputField) return ((InputField)c).text;
                if (c is Dropdown)
                {
                    var d = (Dropdown)c;
                    return d.value < d.options.Count && d.options[d.value] != null ? d.options[d.value].text ?? "" : "";
                }
                if (text == null && c is Text && !string.IsNullOrEmpty(((Text)c).text)) text = ((Text)c).text;
            }
            return text;
        }

        static string Escape(string s)
        {
            return s.Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
        }

        public static string Print()
        {
            var sb = new StringBuilder();
            foreach (var n in ActiveObjects())
            {
                string shown = Shown(n.go);
                bool tap = Tappable(n.go);
                if (shown == null && !tap) continue;
                sb.Append(n.path);
                if (shown != null) sb.Append("  \"").Append(Escape(shown)).Append('"');
                if (tap) sb.Append("  [tap]");
                sb.Append('\n');
            }
            return sb.ToString();
        }

        // By exact path, else by path ending in "/"+arg, else by the text shown; among several, a tappable one first,
        // then hierarchy order.
        static GameObject Find(string arg, System.Func<GameObject, bool> wanted)
        {
            if (string.IsNullOrEmpty(arg)) return null;
            var all = ActiveObjects();
            GameObject hit = Pick(all, n => n.path == arg, wanted);
            if (hit != null) return hit;
            hit = Pick(all, n => n.path.EndsWith("/" + arg, System.StringComparison.Ordinal), wanted);
            if (hit != null) return hit;
            return Pick(all, n =>
            {
                string s = Shown(n.go);
                return s != null && (s == arg || Escape(s) == arg);
            }, wanted);
        }

        static GameObject Pick(List<Node> all, System.Func<Node, bool> match, System.Func<GameObject, bool> wanted)
        {
            GameObject first = null;
            foreach (var n in all)
            {
                if (!match(n)) continue;
                if (wanted(n.go)) return n.go;
                if (first == null) first = n.go;
            }
            return first;
        }

        public static bool Tap(string pathOrText)
        {
            GameObject hit = Find(pathOrText, go => Tappable(go) || TappableAncestor(go) != null);
            if (hit == null) return false;
            // As a raycast hit does, the tap goes to the nearest object (itself or a parent) that takes it.
            GameObject target = Tappable(hit) ? hit : (TappableAncestor(hit) ?? hit);

            Input.PressMouse();
            Vector2 pos = Input.mousePosition;
            var data = new PointerEventData(EventSystem.current)
            {
                position = pos,
                pressPosition = pos,
                button = PointerEventData.InputButton.Left,
                clickCount = 1,
                eligibleForClick = true,
                pointerEnter = target,
                rawPointerPress = target,
            };
            data.pointerPress = target;

            foreach (var c in Handlers(target)) if (c is IPointerDownHandler) Send(() => ((IPointerDownHandler)c).OnPointerDown(data));
            foreach (var c in Handlers(target)) if (c is IPointerUpHandler) Send(() => ((IPointerUpHandler)c).OnPointerUp(data));
            foreach (var c in Handlers(target)) if (c is IPointerClickHandler) Send(() => ((IPointerClickHandler)c).OnPointerClick(data));
            return true;
        }

        /// <summary>Presses a key of the device: it is down during the next frame (GetKeyDown, GetKey, GetKeyUp).</summary>
        public static void Key(KeyCode key)
        {
            Input.PressKey(key);
        }

        // As Unity's event dispatch: a handler that throws is logged and the others still run.
        static void Send(System.Action call)
        {
            try { call(); }
            catch (System.Exception e) { Player.Report(e); }
        }

        static GameObject TappableAncestor(GameObject go)
        {
            for (Transform t = go.transform.parent; t != null; t = t.parent)
                if (Tappable(t.gameObject)) return t.gameObject;
            return null;
        }

        // The enabled handler components of a still active object, gathered afresh for each event as Unity does.
        static List<Component> Handlers(GameObject go)
        {
            var list = new List<Component>();
            if (go == null || !go.activeInHierarchy) return list;
            foreach (var c in Components(go))
                if (IsOn(c) && IsHandler(c)) list.Add(c);
            return list;
        }

        // Types into an input field, or picks the option of a dropdown that shows that text (the list's tap).
        public static bool Type(string path, string text)
        {
            GameObject hit = Find(path, go => FieldOf(go) != null || DropdownOf(go) != null);
            Dropdown dropdown = hit == null ? null : DropdownOf(hit);
            if (dropdown != null)
            {
                int index = dropdown.options.FindIndex(o => o.text == text);
                if (index < 0 || !dropdown.interactable) return false;
                dropdown.value = index;
                return true;
            }
            InputField field = hit == null ? null : FieldOf(hit);
            if (field == null || field.readOnly || !field.interactable) return false;
            field.text = text;
            field.onEndEdit.Invoke(field.text);
            return true;
        }

        static Dropdown DropdownOf(GameObject go)
        {
            foreach (var c in Components(go))
                if (c is Dropdown && IsOn(c)) return (Dropdown)c;
            return null;
        }

        static InputField FieldOf(GameObject go)
        {
            foreach (var c in Components(go))
                if (c is InputField && IsOn(c)) return (InputField)c;
            return null;
        }
    }
}
