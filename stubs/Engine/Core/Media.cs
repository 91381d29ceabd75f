// Stand-in for Unity's media and scene components (Unity engine): AudioSource, VideoPlayer, ParticleSystem, Animation,
// Renderer, LineRenderer, Camera, Rigidbody2D, joints. Sound, video, particles and animations "play" for their length and end.
using System;
using UnityEngine.Video;

namespace UnityEngine
{
    public class AudioBehaviour : Behaviour { }

    public sealed class AudioSource : AudioBehaviour
    {
        float m_StartedAt = float.NegativeInfinity;
        float m_Length;
        bool m_Playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float time { get { return m_Playing ? Time.unscaledTime - m_StartedAt : 0f; } set { m_StartedAt = Time.unscaledTime - value; } }

        public bool isPlaying { get { return m_Playing && (loop || Time.unscaledTime - m_StartedAt < m_Length); } }

        public void Play()
        {
            if (clip == null) return;
            m_Playing = true;
            m_StartedAt = Time.unscaledTime;
            m_Length = clip.length;
        }
        public void Play(ulong delay) { Play(); }
        public void Stop() { m_Playing = false; }
        public void Pause() { m_Playing = false; }
        public void UnPause() { if (clip != null) m_Playing = true; }
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class Animation : Behaviour
    {
        const float PlayLength = 0.5f;
        float m_EndsAt = float.NegativeInfinity;
        string m_Playing;

        public bool playAutomatically { get; set; } = true;
        public bool isPlaying { get { return Time.time < m_EndsAt; } }
        public bool IsPlaying(string name) { return isPlaying && m_Playing == name; }

        public bool Play() { return Play("", PlayMode.StopSameLayer); }
        public bool Play(PlayMode mode) { return Play("", mode); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            m_Playing = animation;
            m_EndsAt = Time.time + PlayLength;
            return true;
        }
        public void Stop() { m_EndsAt = float.NegativeInfinity; }
        public void Stop(string name) { if (m_Playing == name) Stop(); }
    }

    public sealed class ParticleSystem : Component
    {
        const float AliveLength = 1f;
        float m_EndsAt = float.NegativeInfinity;
        bool m_Playing;
        internal int m_MaxParticles = 1000;

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public int maxParticles { get { return m_System.m_MaxParticles; } set { m_System.m_MaxParticles = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }
        public bool isPlaying { get { return m_Playing && Time.time < m_EndsAt; } }
        public bool isStopped { get { return !isPlaying; } }

        public void Play() { Play(true); }
        public void Play(bool withChildren)
        {
            m_Playing = true;
            m_EndsAt = Time.time + AliveLength;
            if (withChildren) foreach (ParticleSystem p in Children()) if (p != this) p.Play(false);
        }
        public void Stop() { Stop(true); }
        public void Stop(bool withChildren)
        {
            m_Playing = false;
            if (withChildren) foreach (ParticleSystem p in Children()) if (p != this) p.Stop(false);
        }
        public void Clear() { }
        public bool IsAlive() { return IsAlive(true); }
        public bool IsAlive(bool withChildren)
        {
            if (Time.time < m_EndsAt) return true;
            if (withChildren) foreach (ParticleSystem p in Children()) if (p != this && Time.time < p.m_EndsAt) return true;
            return false;
        }
        ParticleSystem[] Children() { return gameObject.GetComponentsInChildren<ParticleSystem>(true); }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material sharedMaterial
        {
            get { return m_Materials.Length > 0 ? m_Materials[0] : null; }
            set { m_Materials = new[] { value }; }
        }
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0 || m_Materials[0] == null) m_Materials = new[] { new Material((Shader)null) { name = name } };
                return m_Materials[0];
            }
            set { m_Materials = new[] { value }; }
        }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value ?? new Material[0]; } }
        public Material[] materials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value ?? new Material[0]; } }
    }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_Positions = new Vector3[2];
        public int positionCount
        {
            get { return m_Positions.Length; }
            set { Array.Resize(ref m_Positions, Math.Max(0, value)); }
        }
        public void SetPosition(int index, Vector3 position) { m_Positions[index] = position; }
        public Vector3 GetPosition(int index) { return m_Positions[index]; }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        public bool orthographic { get; set; } = true;

        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject root in StandIn.Player.Roots)
                    foreach (Camera c in root.GetComponentsInChildren<Camera>(false))
                        if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera")) return c;
                return null;
            }
        }

        // Screen pixels straight to world units (the screen is the world here).
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool IsSleeping { get; private set; }
        public void Sleep() { IsSleeping = true; velocity = Vector2.zero; angularVelocity = 0; }
        public void WakeUp() { IsSleeping = false; }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
    }

    public class AnchoredJoint2D : Joint2D
    {
        public Vector2 anchor { get; set; }
        public Vector2 connectedAnchor { get; set; }
    }

    public sealed class HingeJoint2D : AnchoredJoint2D { }
}

namespace UnityEngine.Video
{
    public sealed class VideoPlayer : Behaviour
    {
        const double MissingClipLength = 2.0;
        int m_PreparedFrame = -1;
        bool m_Playing;
        float m_StartedAt;

        public VideoClip clip { get; set; }
        public string url { get; set; }
        public bool isLooping { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public Texture texture { get; private set; }

        double Length { get { return clip != null ? clip.length : MissingClipLength; } }

        public bool isPrepared { get { return m_PreparedFrame >= 0 && Time.frameCount > m_PreparedFrame; } }
        public bool isPlaying { get { return m_Playing && (isLooping || Time.unscaledTime - m_StartedAt < Length); } }
        public double time { get { return m_Playing ? Time.unscaledTime - m_StartedAt : 0; } }

        public void Prepare()
        {
            if (m_PreparedFrame < 0) m_PreparedFrame = Time.frameCount;
            if (texture == null) texture = new Texture2D(2, 2) { name = clip != null ? clip.name : "video" };
        }
        public void Play()
        {
            Prepare();
            m_Playing = true;
            m_StartedAt = Time.unscaledTime;
        }
        public void Pause() { m_Playing = false; }
        public void Stop() { m_Playing = false; m_PreparedFrame = -1; }
    }
}
