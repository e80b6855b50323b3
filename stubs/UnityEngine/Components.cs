// Stand-in for Unity's assets and built-in components: TextAsset, AudioClip, Resources (files under Resources/),
// Camera (an orthographic view of the screen), ParticleSystem, AudioSource, AnimationCurve and the colliders.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        internal byte[] m_bytes;
        internal string m_text;

        public string text => m_text;
        public byte[] bytes => m_bytes;
    }

    public class AudioClip : Object
    {
        /// <summary>Seconds the clip lasts; the blank placeholders last none.</summary>
        internal float m_length;
    }

    public sealed class Resources
    {
        public static Object Load(string path) => Assets.Load(path);

        /// <summary>
        /// Unloads nothing and leaves the Assets cache intact; Unity frees the assets that are no
        /// longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public struct LayerMask
    {
        internal int m_mask;

        public static implicit operator LayerMask(int intVal) => new LayerMask { m_mask = intVal };
    }

    /// <summary>An orthographic camera: one world unit a screen pixel, the screen centred on the camera's transform.</summary>
    public sealed class Camera : Behaviour
    {
        [SerializeField]
        float m_depth;
        [SerializeField]
        int m_cullingMask = -1;

        /// <summary>
        /// Picks the camera with the lowest depth and ignores tags, where Unity returns the first
        /// enabled camera tagged MainCamera.
        /// </summary>
        public static Camera main
        {
            get
            {
                Camera best = null;
                foreach (var cam in Host.Cameras())
                {
                    if (best == null || cam.m_depth < best.m_depth)
                    {
                        best = cam;
                    }
                }
                return best;
            }
        }

        public static Camera[] allCameras => Host.Cameras().ToArray();

        public float depth
        {
            get { return m_depth; }
            set { m_depth = value; }
        }

        public int cullingMask
        {
            get { return m_cullingMask; }
            set { m_cullingMask = value; }
        }

        /// <summary>
        /// Ignores projection and orthographic size, unlike Unity: on an 800×600 screen, point
        /// (400, 300) maps to the camera's own position.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return transform.TransformPoint(new Vector3(position.x - Screen.width * 0.5f, position.y - Screen.height * 0.5f, position.z));
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
        }

        internal Vector3 WorldToScreenPoint(Vector3 i_position)
        {
            Vector3 local = transform.InverseTransformPoint(i_position);
            return new Vector3(local.x + Screen.width * 0.5f, local.y + Screen.height * 0.5f, local.z);
        }
    }

    /// <summary>Plays for its duration; nothing is drawn.</summary>
    public sealed class ParticleSystem : Component
    {
        [SerializeField]
        float m_duration = 1f;
        [SerializeField]
        bool m_playOnAwake = true;
        bool m_playing;
        float m_time;

        public bool isPlaying => m_playing;

        public float time
        {
            get { return m_time; }
            set { m_time = value; }
        }

        public void Play()
        {
            m_playing = true;
            if (!Host.s_particles.Contains(this))
            {
                Host.s_particles.Add(this);
            }
        }

        /// <summary>
        /// Does nothing here; Unity removes all live particles.
        /// </summary>
        public void Clear() { }

        /// <summary>Its object became active in the scene: it starts if it plays on awake, as Unity's do by default.</summary>
        internal void OnActivated()
        {
            if (m_playOnAwake)
            {
                m_time = 0f;
                Play();
            }
        }

        public bool IsAlive() => m_playing;

        /// <summary>
        /// Stops once the time reaches the duration and never loops, though Unity's particle
        /// systems loop by default.
        /// </summary>
        internal void Tick(float i_delta)
        {
            m_time += i_delta;
            if (m_time >= m_duration)
            {
                m_playing = false;
            }
        }
    }

    /// <summary>Plays clips in game time and prints what it starts; nothing is heard.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField]
        AudioClip m_clip;
        [SerializeField]
        float m_volume = 1f;
        [SerializeField]
        float m_pitch = 1f;
        [SerializeField]
        bool m_loop;
        [SerializeField]
        bool m_mute;
        double m_endTime = -1;
        // what was played loops: the flag set since does not change it
        bool m_playedLoop;

        public AudioClip clip
        {
            get { return m_clip; }
            set { m_clip = value; }
        }

        public float volume
        {
            get { return m_volume; }
            set { m_volume = Mathf.Clamp01(value); }
        }

        public float pitch
        {
            get { return m_pitch; }
            set { m_pitch = value; }
        }

        public bool loop
        {
            get { return m_loop; }
            set { m_loop = value; }
        }

        public bool mute
        {
            get { return m_mute; }
            set { m_mute = value; }
        }

        public bool isPlaying => m_endTime >= 0 && (m_playedLoop || Host.s_time < m_endTime);

        public void Play()
        {
            if (m_clip == null)
            {
                return;
            }
            m_endTime = Host.s_time + m_clip.m_length / Math.Max(0.01f, Math.Abs(m_pitch));
            m_playedLoop = m_loop;
            if (!m_mute && m_volume > 0f)
            {
                Host.Print("Sound: " + (m_loop ? "loop " : "play ") + m_clip.name);
            }
        }

        public void Stop()
        {
            m_endTime = -1;
        }
    }

    public struct Keyframe
    {
        internal float m_time, m_value, m_inTangent, m_outTangent;

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_time = time; m_value = value; m_inTangent = inTangent; m_outTangent = outTangent;
        }
    }

    public class AnimationCurve
    {
        internal Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            m_keys = keys ?? new Keyframe[0];
        }

        /// <summary>Hermite interpolation between the keys, as Unity evaluates a curve.</summary>
        internal float Evaluate(float i_time)
        {
            if (m_keys.Length == 0)
            {
                return i_time;
            }
            if (i_time <= m_keys[0].m_time)
            {
                return m_keys[0].m_value;
            }
            for (int i = 0; i + 1 < m_keys.Length; ++i)
            {
                Keyframe a = m_keys[i], b = m_keys[i + 1];
                if (i_time <= b.m_time)
                {
                    float dt = b.m_time - a.m_time;
                    if (dt <= 0f)
                    {
                        return b.m_value;
                    }
                    float t = (i_time - a.m_time) / dt;
                    float t2 = t * t, t3 = t2 * t;
                    return (2 * t3 - 3 * t2 + 1) * a.m_value + (t3 - 2 * t2 + t) * a.m_outTangent * dt
                         + (-2 * t3 + 3 * t2) * b.m_value + (t3 - t2) * b.m_inTangent * dt;
                }
            }
            return m_keys[m_keys.Length - 1].m_value;
        }
    }

    public class Collider : Component
    {
        [SerializeField]
        bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField]
        Vector3 m_Center;
        [SerializeField]
        Vector3 m_Size;

        public Vector3 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        public Vector3 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }
    }

    public class Collider2D : Behaviour
    {
        [SerializeField]
        bool m_IsTrigger;

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Bounds bounds => new Bounds { m_center = WorldCenter, size = WorldSize };

        internal virtual Vector3 WorldCenter => transform.position;
        internal virtual Vector3 WorldSize => Vector3.zero;
    }

    public sealed class BoxCollider2D : Collider2D
    {
        [SerializeField]
        Vector2 m_Size = new Vector2(1, 1);
        [SerializeField]
        Vector2 m_Center;

        public Vector2 size
        {
            get { return m_Size; }
            set { m_Size = value; }
        }

        public Vector2 center
        {
            get { return m_Center; }
            set { m_Center = value; }
        }

        internal override Vector3 WorldCenter => transform.TransformPoint(m_Center);

        internal override Vector3 WorldSize
        {
            get
            {
                Vector3 s = transform.LossyScale;
                return new Vector3(Math.Abs(m_Size.x * s.x), Math.Abs(m_Size.y * s.y), 0);
            }
        }
    }

    public sealed class CircleCollider2D : Collider2D
    {
        [SerializeField]
        float m_Radius = 0.5f;

        public float radius
        {
            get { return m_Radius; }
            set { m_Radius = value; }
        }

        internal override Vector3 WorldSize
        {
            get
            {
                Vector3 s = transform.LossyScale;
                float d = 2f * m_Radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y));
                return new Vector3(d, d, 0);
            }
        }
    }

    /// <summary>
    /// Only holds its settings; nothing falls or moves, unlike Unity's simulated body.
    /// </summary>
    public sealed class Rigidbody2D : Component
    {
        public float gravityScale { get; set; } = 1f;
        public bool isKinematic { get; set; }
        public bool fixedAngle { get; set; }
    }

    public class Collision2D
    {
        internal GameObject m_gameObject;

        public GameObject gameObject => m_gameObject;
    }
}

namespace UnityEngine.UI
{
    // `using UnityEngine.UI;` appears once (SpaceEnemy.cs) and uses nothing from it.
    internal sealed class __NamespacePlaceholder { }
}
