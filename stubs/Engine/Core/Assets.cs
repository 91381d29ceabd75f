// Stand-in for Unity's asset types and loaders (Unity engine): ScriptableObject, Texture/Texture2D, Sprite, SpriteAtlas,
// Material, Shader, AudioClip, VideoClip, Resources, AssetBundle. Nothing is on disk: loads give blank placeholders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using StandIn;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static ScriptableObject CreateInstance(Type type)
        {
            var so = (ScriptableObject)Activator.CreateInstance(type, true);
            so.name = "";
            foreach (string message in new[] { "Awake", "OnEnable" })
            {
                for (Type t = type; t != null && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    var m = t.GetMethod(message, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
                        | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                    if (m == null) continue;
                    Lifecycle.Call(m, so);
                    break;
                }
            }
            return so;
        }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public class Texture : Object
    {
        internal int m_Width = 2, m_Height = 2;
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) { m_Width = width; m_Height = height; }

        // Reads the size from a PNG or JPEG header; the pixels themselves are not kept.
        public bool LoadImage(byte[] data)
        {
            if (data == null || data.Length < 24) return false;
            if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                m_Width = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
                m_Height = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
                return true;
            }
            if (data[0] == 0xFF && data[1] == 0xD8)
            {
                for (int i = 2; i + 9 < data.Length;)
                {
                    if (data[i] != 0xFF) { i++; continue; }
                    byte marker = data[i + 1];
                    int len = (data[i + 2] << 8) | data[i + 3];
                    if (marker >= 0xC0 && marker <= 0xC3)
                    {
                        m_Height = (data[i + 5] << 8) | data[i + 6];
                        m_Width = (data[i + 7] << 8) | data[i + 8];
                        return true;
                    }
                    i += 2 + len;
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// Apply does nothing in this stub, since no pixels are kept; in Unity it uploads the
        /// texture's changed pixels to the GPU.
        /// </summary>
        public void Apply() { }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture != null ? texture.name : "" };
        }
    }

    public sealed class Shader : Object
    {
        static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
        /// <summary>
        /// Any non-null name gives a shader, made once and then reused for that name; Unity returns
        /// null when no shader of that name is found.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            Shader s;
            if (!s_Shaders.TryGetValue(name, out s)) s_Shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> m_TextureScales = new Dictionary<string, Vector2>();
        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; set; }
        public void SetTextureScale(string name, Vector2 value) { m_TextureScales[name] = value; }
    }

    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }

    public sealed class AudioClip : Object
    {
        internal float m_Length = 1f;
        public float length { get { return m_Length; } }
        public AudioDataLoadState loadState { get; private set; }
        /// <summary>
        /// Loading always succeeds at once here; in Unity the call can fail and leave the state as
        /// Failed.
        /// </summary>
        public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
    }

    public static class Resources
    {
        /// <summary>
        /// Every load returns a placeholder, so no path gives null here; Unity returns null when no
        /// asset exists at the path.
        /// </summary>
        public static Object Load(string path) { return Placeholders.ForPath(path, null); }
        public static Object Load(string path, Type systemTypeInstance) { return Placeholders.ForPath(path, systemTypeInstance); }
        public static T Load<T>(string path) where T : Object { return (T)Placeholders.ForPath(path, typeof(T)); }
        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }

    // A bundle holds no data: its assets are placeholders by path. mainAsset uses the bundle's own path, which is the
    // bundle content when that is a short text (the server stand-in serves the asset path as a blank bundle), else its file path.
    public class AssetBundle : Object
    {
        internal string m_AssetPath;

        internal static AssetBundle FromBytes(byte[] bytes, string fallbackPath)
        {
            string path = fallbackPath;
            if (bytes != null && bytes.Length > 0 && bytes.Length < 512)
            {
                string text = Encoding.UTF8.GetString(bytes).Trim();
                bool plain = text.Length > 0;
                foreach (char c in text) if (char.IsControl(c) || c == '\uFFFD') { plain = false; break; }
                if (plain) path = text;
            }
            return new AssetBundle { m_AssetPath = path, name = path != null ? Path.GetFileName(path) : "" };
        }

        public static AssetBundle LoadFromFile(string path)
        {
            if (!File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            return FromBytes(File.ReadAllBytes(path), path);
        }
        public static AssetBundle LoadFromMemory(byte[] binary) { return FromBytes(binary, null); }

        public Object mainAsset { get { return Placeholders.ForPath(m_AssetPath ?? name, null); } }
        /// <summary>
        /// Any name gives a placeholder, whereas Unity returns null for an asset that is not in the
        /// bundle.
        /// </summary>
        public Object LoadAsset(string name) { return Placeholders.ForPath(name, null); }
        public Object LoadAsset(string name, Type type) { return Placeholders.ForPath(name, type); }
        public T LoadAsset<T>(string name) where T : Object { return (T)Placeholders.ForPath(name, typeof(T)); }
        /// <summary>
        /// The flag is ignored here; in Unity, true also destroys the objects already loaded from
        /// the bundle.
        /// </summary>
        public void Unload(bool unloadAllLoadedObjects) { m_Destroyed = true; }
    }
}

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        readonly Dictionary<string, Sprite> m_Sprites = new Dictionary<string, Sprite>();

        // Every name gives a blank sprite (the same one each time).
        public Sprite GetSprite(string name)
        {
            Sprite s;
            if (!m_Sprites.TryGetValue(name, out s))
            {
                var tex = new Texture2D(2, 2) { name = name };
                m_Sprites[name] = s = Sprite.Create(tex, new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
                s.name = name;
            }
            return s;
        }
    }
}

namespace UnityEngine.Video
{
    public sealed class VideoClip : Object
    {
        internal double m_Length = 2.0;
        public double length { get { return m_Length; } }
    }
}
