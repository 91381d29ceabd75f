// Stand-in for Unity's media and scene components (Unity engine): AudioSource, VideoPlayer, ParticleSystem, Animation,
// Renderer, LineRenderer, Camera, Rigidbody2D, joints. Sound, video, particles and animations "play" for their length and end.
using System;
using UnityEngine.Video;

namespace UnityEngine
{
    public class AudioBehaviour : Behaviour { }

    public sealed class AudioSource : AudioBehaviour
    {
        float m_StartedAt;
        float m_Length;
        bool m_Playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }

        public bool isPlaying { get { return m_Playing && (loop || Time.unscaledTime - m_StartedAt < m_Length); } }

        public void Play()
        {
            if (clip == null) return;
            m_Playing = true;
            m_StartedAt = Time.unscaledTime;
            m_Length = clip.length;
        }
        public void Stop() { m_Playing = false; }
    }

    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public sealed class Animation : Behaviour
    {
        const float PlayLength = 0.5f;
        float m_EndsAt = float.NegativeInfinity;

        public bool isPlaying { get { return Time.time < m_EndsAt; } }

        public bool Play() { return Play("", PlayMode.StopSameLayer); }
        public bool Play(string animation) { return Play(animation, PlayMode.StopSameLayer); }
        public bool Play(string animation, PlayMode mode)
        {
            // The animation name and mode are ignored and true is always returned, with a fixed
            // half-second run; Unity returns false when no clip of that name exists.
            m_EndsAt = Time.time + PlayLength;
            return true;
        }
        public void Stop() { m_EndsAt = float.NegativeInfinity; }
    }

    public sealed class ParticleSystem : Component
    {
        const float AliveLength = 1f;
        float m_EndsAt = float.NegativeInfinity;
        internal int m_MaxParticles = 1000;

        public struct MainModule
        {
            readonly ParticleSystem m_System;
            internal MainModule(ParticleSystem system) { m_System = system; }
            public int maxParticles { get { return m_System.m_MaxParticles; } set { m_System.m_MaxParticles = value; } }
        }

        public MainModule main { get { return new MainModule(this); } }

        // With the child systems, as Unity's defaults.
        public void Play() { foreach (ParticleSystem p in Systems()) p.m_EndsAt = Time.time + AliveLength; }
        public void Stop() { foreach (ParticleSystem p in Systems()) p.m_EndsAt = float.NegativeInfinity; }
        public bool IsAlive()
        {
            foreach (ParticleSystem p in Systems()) if (Time.time < p.m_EndsAt) return true;
            return false;
        }
        ParticleSystem[] Systems() { return gameObject.GetComponentsInChildren<ParticleSystem>(true); }
    }

    public class Renderer : Component
    {
        Material[] m_Materials = new Material[0];
        public Material material
        {
            get
            {
                // Unity's getter hands back a per-renderer copy of the first shared material; this
                // stub returns the stored material itself and makes a new shaderless one only when
                // none is set.
                if (m_Materials.Length == 0 || m_Materials[0] == null) m_Materials = new[] { new Material((Shader)null) { name = name } };
                return m_Materials[0];
            }
            set { m_Materials = new[] { value }; }
        }
        public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = value ?? new Material[0]; } }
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
    }

    public sealed class Camera : Behaviour
    {
        // The first enabled camera on an active object tagged "MainCamera".
        public static Camera main
        {
            get
            {
                foreach (GameObject root in StandIn.Player.Roots)
                    foreach (Camera c in root.GetComponentsInChildren<Camera>(false))
                        if (c.enabled && c.gameObject.activeInHierarchy && c.tag == "MainCamera") return c;
                return null;
            }
        }

        // Screen pixels straight to world units (the screen is the world here).
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
    }

    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity { get; set; }
        public void Sleep() { velocity = Vector2.zero; }
    }

    public class Joint2D : Behaviour
    {
        public Rigidbody2D connectedBody { get; set; }
    }

    public class AnchoredJoint2D : Joint2D { }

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
        public Texture texture { get; private set; }

        double Length { get { return clip != null ? clip.length : MissingClipLength; } }

        public bool isPrepared { get { return m_PreparedFrame >= 0 && Time.frameCount > m_PreparedFrame; } }
        public bool isPlaying { get { return m_Playing && Time.unscaledTime - m_StartedAt < Length; } }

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
        public void Stop() { m_Playing = false; m_PreparedFrame = -1; }
    }
}
