// Stand-in for the game's missing art (Unity engine's scenes, prefabs and bundles): blank placeholders by path, and the
// placeholder rules (Find makes children, GetComponent adds, null serialized object fields get blank children, each
// field's in a holder of its own or where the prefabs' view puts it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.Video;

namespace StandIn
{
    internal static class Placeholders
    {
        static readonly Dictionary<string, UnityEngine.Object> s_Cache = new Dictionary<string, UnityEngine.Object>();
        static readonly Dictionary<string, Type> s_GameTypes = new Dictionary<string, Type>();
        static int s_AssemblyCount;
        static readonly Dictionary<string, string[]> s_View = new Dictionary<string, string[]>();
        static readonly HashSet<Assembly> s_ViewRead = new HashSet<Assembly>();
        internal const int ArrayEntries = 12;
        const int MaxDepth = 8;
        const int BlankBudget = 4000;      // blank objects one placeholder may get in all (guards against wide nesting)
        static int s_FillNesting, s_Budget;

        internal static void Reset() { s_Cache.Clear(); }

        static Type EngineType(string fullName) { return typeof(Placeholders).Assembly.GetType(fullName); }

        // The type a path stands for, as the contract says.
        static Type TypeOfPath(string path)
        {
            string p = path.Replace('\\', '/');
            string lower = p.ToLowerInvariant();
            if (lower.EndsWith("_skeletondata.asset")) return EngineType("Spine.Unity.SkeletonDataAsset") ?? typeof(ScriptableObject);
            string ext = Path.GetExtension(lower);
            switch (ext)
            {
                case ".png": case ".jpg": return typeof(Texture2D);
                case ".mp3": case ".wav": case ".ogg": return typeof(AudioClip);
                case ".mp4": return typeof(VideoClip);
                case ".spriteatlas": return typeof(SpriteAtlas);
                case ".mat": return typeof(Material);
                case ".prefab": return typeof(GameObject);
                case "": break;
                default: return typeof(GameObject);
            }
            string first = p.TrimStart('/').Split('/')[0];
            if (first == "Materials") return typeof(Material);
            if (first == "Character" || first == "Texture" || first == "Background") return typeof(Texture2D);
            return typeof(GameObject);
        }

        internal static UnityEngine.Object ForPath(string path, Type type)
        {
            if (path == null) return null;
            if (type == null || type == typeof(UnityEngine.Object)) type = TypeOfPath(path);
            string key = type.FullName + "|" + path;
            UnityEngine.Object o;
            if (s_Cache.TryGetValue(key, out o) && o) return o;
            o = Make(Path.GetFileNameWithoutExtension(path.Replace('\\', '/')), type);
            if (o != null) s_Cache[key] = o;
            return o;
        }

        static UnityEngine.Object Make(string name, Type type)
        {
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject g = new GameObject(name, true, false) { m_IsAsset = true, isPlaceholder = true };
                Type game = FindGameType(name);
                if (game != null) g.AddComponent(game);
                if (type == typeof(GameObject)) return g;
                return g.GetComponent(type);
            }
            if (type.IsAbstract) return null;
            if (type == typeof(Sprite))
                return Sprite.Create(new Texture2D(2, 2) { name = name }, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
            UnityEngine.Object o;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
            else
            {
                try { o = (UnityEngine.Object)Activator.CreateInstance(type, true); }
                catch (MissingMethodException) { return null; }
            }
            o.name = name;
            return o;
        }

        // The game's MonoBehaviour of that name, in any loaded assembly that builds on the engine (the game's first).
        internal static Type FindGameType(string name)
        {
            Assembly[] all = AppDomain.CurrentDomain.GetAssemblies();
            if (all.Length != s_AssemblyCount)
            {
                s_AssemblyCount = all.Length;
                s_GameTypes.Clear();
                string engine = typeof(MonoBehaviour).Assembly.GetName().Name;
                foreach (Assembly a in all)
                {
                    if (a.IsDynamic || a == typeof(MonoBehaviour).Assembly) continue;
                    bool usesEngine = false;
                    foreach (AssemblyName r in a.GetReferencedAssemblies()) if (r.Name == engine) { usesEngine = true; break; }
                    if (!usesEngine) continue;
                    Type[] types;
                    try { types = a.GetTypes(); }
                    catch (ReflectionTypeLoadException e) { types = e.Types; }
                    bool game = a.GetName().Name == "Game";
                    foreach (Type t in types)
                    {
                        if (t == null || t.IsAbstract || t.ContainsGenericParameters || !typeof(MonoBehaviour).IsAssignableFrom(t)) continue;
                        if (game || !s_GameTypes.ContainsKey(t.Name)) s_GameTypes[t.Name] = t;
                    }
                }
            }
            Type found;
            s_GameTypes.TryGetValue(name, out found);
            return found;
        }

        // A blank child of a placeholder (itself a placeholder).
        internal static GameObject NewChild(Transform parent, string name)
        {
            GameObject g = new GameObject(name, true, false) { isPlaceholder = true, m_FillDepth = parent.gameObject.m_FillDepth + 1 };
            g.transform.Attach(parent);
            return g;
        }

        // Unity's rule: public or [SerializeField], not [NonSerialized], of a type Unity serializes.
        internal static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false)) return false;
            return (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && SerializableType(f.FieldType, 0);
        }

        static bool SerializableType(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(UnityEngine.Object).IsAssignableFrom(t) || typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(t)) return true;
            if (depth > 0) { if (t.IsArray || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return false; }
            if (t.IsArray) return t.GetArrayRank() == 1 && SerializableType(t.GetElementType(), depth + 1);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return SerializableType(t.GetGenericArguments()[0], depth + 1);
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
            if (t.IsValueType && t.Namespace == "UnityEngine") return true;
#pragma warning disable SYSLIB0050
            return !t.IsGenericType && (t.Attributes & TypeAttributes.Serializable) != 0;
#pragma warning restore SYSLIB0050
        }

        static bool Fillable(Type t)
        {
            if (t == typeof(GameObject)) return true;
            if (!typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.ContainsGenericParameters) return false;
            if (t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)) return false;
            // Singletons are found through their Instance, never wired as a blank child.
            for (Type b = t.BaseType; b != null; b = b.BaseType)
                if (b.IsGenericType && b.Name.StartsWith("MonoBehaviour") && b.Name.Contains("Singleton")) return false;
            return true;
        }

        // Fills the null serialized object fields of a placeholder's component with blank children.
        internal static void Fill(Component c)
        {
            GameObject owner = c.gameObject;
            if (owner.m_FillDepth >= MaxDepth) return;
            if (s_FillNesting++ == 0) s_Budget = BlankBudget;
            try { FillFields(c, owner); }
            finally { s_FillNesting--; }
        }

        // Fields that the prefab's view places go last: their paths pass through the other fields' objects.
        static void FillFields(Component c, GameObject owner)
        {
            for (int pass = 0; pass < 2; pass++)
                for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (!IsSerialized(f) || f.IsDefined(typeof(HideInInspector), false)) continue;
                        string[] placed = Placed(t, f.Name);
                        if ((placed != null) == (pass == 1)) FillField(c, owner, f, placed);
                    }
        }

        static void FillField(Component c, GameObject owner, FieldInfo f, string[] placed)
        {
            Type ft = f.FieldType;
            object value = f.GetValue(c);
            Transform holder = null;
            if (ft.IsArray && Fillable(Concrete(ft.GetElementType())))
            {
                Type et = Concrete(ft.GetElementType());
                Array arr = value as Array;
                if (arr == null || arr.Length == 0) arr = Array.CreateInstance(ft.GetElementType(), placed != null ? placed.Length : ArrayEntries);
                for (int i = 0; i < arr.Length; i++)
                {
                    if (arr.GetValue(i) is UnityEngine.Object e && e) continue;
                    if (Cycles(owner, et)) break;
                    arr.SetValue(Blank(owner, f.Name, i.ToString(), placed != null && i < placed.Length ? placed[i] : null, et, ref holder), i);
                }
                f.SetValue(c, arr);
            }
            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
            {
                // A list of a component type gets blank entries like an array; a GameObject list stays as the
                // code made it (the game's pools fill those).
                IList list = (IList)value ?? (IList)Activator.CreateInstance(ft);
                Type et = Concrete(ft.GetGenericArguments()[0]);
                if (list.Count == 0 && et != typeof(GameObject) && Fillable(et))
                    for (int i = 0; i < ArrayEntries && !Cycles(owner, et); i++) list.Add(Blank(owner, f.Name, i.ToString(), null, et, ref holder));
                f.SetValue(c, list);
            }
            else if (Fillable(Concrete(ft)))
            {
                if (value is UnityEngine.Object o && o) return;
                // A field of a game component type that the object or a parent holds points at that one
                // (a part wired to the panel it sits under), as the prefab would.
                if (Cycles(owner, ft)) { f.SetValue(c, Held(owner, ft)); return; }
                f.SetValue(c, Blank(owner, f.Name, "", placed != null ? placed[0] : null, Concrete(ft), ref holder));
            }
            else if (value == null) f.SetValue(c, Default(ft, 0));
        }

        // An abstract engine component type (a LayoutGroup field) gets the first concrete stand-in type that derives
        // from it, as the prefab holds some concrete one.
        static Type Concrete(Type t)
        {
            if (!t.IsAbstract || t.Assembly != typeof(Placeholders).Assembly || !typeof(Component).IsAssignableFrom(t)) return t;
            foreach (Type s in t.Assembly.GetTypes())
                if (!s.IsAbstract && !s.ContainsGenericParameters && t.IsAssignableFrom(s)) return s;
            return t;
        }

        // The prefabs' plainest view, for what only a prefab can tell (Prefabs.txt, shipped in the script's assembly):
        // "<script> <field> <path>..." gives the path of the field's object from the script's object, one per array
        // entry; an object placed so carries the game's script of its name.
        static string[] Placed(Type script, string field)
        {
            if (s_ViewRead.Add(script.Assembly))
                using (Stream st = script.Assembly.GetManifestResourceStream("Prefabs.txt"))
                    if (st != null)
                        foreach (string line in new StreamReader(st).ReadToEnd().Split('\n'))
                        {
                            string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
                            if (w.Length > 2 && !w[0].StartsWith("#")) s_View[w[0] + " " + w[1]] = w[2..];
                        }
            string[] paths;
            s_View.TryGetValue(script.Name + " " + field, out paths);
            return paths;
        }

        // What Unity's serializer leaves in a serialized field of a loaded prefab: "" for strings, empty arrays and
        // lists, new instances of [Serializable] classes (their own fields likewise). Object references stay null.
        static object Default(Type ft, int depth)
        {
            if (ft == typeof(string)) return "";
            if (ft.IsArray) return Array.CreateInstance(ft.GetElementType(), 0);
            if (ft.IsValueType || typeof(UnityEngine.Object).IsAssignableFrom(ft) || depth > 3) return null;
            object o;
            try { o = Activator.CreateInstance(ft, true); }
            catch (Exception) { return null; }
            for (Type t = ft; t != null && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f) && f.GetValue(o) == null) f.SetValue(o, Default(f.FieldType, depth + 1));
            return o;
        }

        // A game component type already held by the object or one of its parents would fill forever.
        static bool Cycles(GameObject owner, Type t)
        {
            if (t == typeof(GameObject) || t.Assembly == typeof(Placeholders).Assembly) return false;
            for (Transform p = owner.transform; p != null; p = p.m_Parent)
                if (p.gameObject.Find(t) != null) return true;
            return false;
        }

        static Component Held(GameObject owner, Type t)
        {
            for (Transform p = owner.transform; p != null; p = p.m_Parent)
                if (p.gameObject.Find(t) != null) return p.gameObject.Find(t);
            return null;
        }

        // A field's blank sits in a holder of its own (an array's entries in one), so code that hides or reads a
        // field's parent reaches that holder only. The holder is named after the field's first word, as a prefab groups
        // a row of tabs under "Tabs", and is left out of paths. The view places a blank at its path instead.
        static object Blank(GameObject owner, string field, string index, string path, Type t, ref Transform holder)
        {
            if (--s_Budget < 0) return null;
            string name = field + index;
            Transform parent = holder;
            if (path != null)
            {
                int slash = path.LastIndexOf('/');
                parent = slash < 0 ? owner.transform : owner.transform.Find(path.Substring(0, slash));
                name = path.Substring(slash + 1);
            }
            else if (holder == null)
            {
                int end = 1;
                while (end < field.Length && char.IsLower(field[end])) end++;
                parent = holder = NewChild(owner.transform, char.ToUpperInvariant(field[0]) + field.Substring(1, end - 1)).transform;
                holder.gameObject.m_IsHolder = true;
            }
            GameObject child = new GameObject(name, true, false) { isPlaceholder = true, m_FillDepth = owner.m_FillDepth + 1 };
            child.m_ActiveSelf = false;
            child.transform.Attach(parent);
            Type game = path != null ? FindGameType(name) : null;
            if (game != null) child.AddComponent(game);
            object result = child;
            if (t != typeof(GameObject)) result = child.GetComponent(t);
            child.SetActive(true);
            return result;
        }
    }
}
