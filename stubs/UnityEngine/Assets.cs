// Stand-in for the Unity engine: cameras, audio, particles, animators, renderers, lights, terrain, textures,
// text assets, curves and GUI. Plain state holders: nothing is drawn or played.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Most types here only store what is set on them. Camera maps between world and screen points
    /// with a perspective projection built from its transform and the Screen size. Animator
    /// triggers reach behaviours only through Invoke.
    /// </summary>
    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public int cullingMask { get; set; } = -1;
        public float aspect => Screen.height == 0 ? 1f : (float)Screen.width / Screen.height;

        // Half the view height at depth z of the perspective projection.
        float Half(float z) => z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2);

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = Half(v.z);
            if (h == 0) h = 1e-6f;
            return new Vector3((v.x / (h * aspect) + 1) / 2 * Screen.width, (v.y / h + 1) / 2 * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = Half(position.z);
            var v = new Vector3((position.x / Screen.width * 2 - 1) * h * aspect, (position.y / Screen.height * 2 - 1) * h, position.z);
            return transform.position + transform.rotation * v;
        }
    }

    public class AudioClip : Object
    {
        public float length { get; set; } = 1f;
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        bool playing;
        float endAt;
        // Plays for the clip's length in real time (audio ignores timeScale), or forever when looping.
        public bool isPlaying => playing && (loop || Time.realtimeSinceStartup < endAt);
        public bool loop { get; set; }
        public float pitch { get; set; } = 1f;
        public bool playOnAwake { get; set; } = true;
        public float volume { get; set; } = 1f;
        public void Play() { playing = clip != null; endAt = Time.realtimeSinceStartup + (clip?.length ?? 0) / Math.Max(Math.Abs(pitch), 0.01f); }
        public void Stop() => playing = false;
    }

    public class AudioListener : Behaviour
    {
        static float level = 1f;
        /// <summary>
        /// Setting the volume also writes a log line, which Unity does not do.
        /// </summary>
        public static float volume { get => level; set { level = value; Debug.Log("AudioListener: volume " + value); } }
    }

    public class ParticleSystem : Component
    {
        internal float rate = 10f;
        internal Color color = Color.white;
        public bool isPlaying { get; private set; } = true;
        public EmissionModule emission => new EmissionModule { ps = this };
        public MainModule main => new MainModule { ps = this };
        public Color startColor { get => color; set => color = value; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        public struct EmissionModule
        {
            internal ParticleSystem ps;
            /// <summary>
            /// enabled lives only in this returned copy, so setting it changes nothing on the
            /// system; in Unity, module setters act on the particle system itself.
            /// </summary>
            public bool enabled { get; set; }
            public MinMaxCurve rateOverTime { get => new MinMaxCurve(ps.rate); set => ps.rate = value.constant; }
            public MinMaxCurve rate { get => rateOverTime; set => rateOverTime = value; }
        }

        public struct MainModule
        {
            internal ParticleSystem ps;
            public MinMaxGradient startColor { get => new MinMaxGradient { color = ps.color }; set => ps.color = value.color; }
        }

        public struct MinMaxCurve
        {
            public float constant { get; set; }
            public MinMaxCurve(float constant) { this.constant = constant; }
            public static implicit operator MinMaxCurve(float constant) => new MinMaxCurve(constant);
        }

        public struct MinMaxGradient
        {
            public Color color { get; set; }
            public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient { color = color };
        }
    }

    public class Animator : Behaviour
    {
        public readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        // Events of the clip a trigger starts (seconds, method), as the scene's controller holds them.
        public readonly List<KeyValuePair<float, string>> events = new List<KeyValuePair<float, string>>();
        public void SetFloat(string name, float value) => parameters[name] = value;
        /// <summary>
        /// Every trigger, whatever its name, schedules all listed events through Invoke, timed from
        /// now, on each behaviour of the object that has the method; Unity fires animation events
        /// as the clip plays.
        /// </summary>
        public void SetTrigger(string name)
        {
            parameters[name] = true;
            foreach (var e in events)
                foreach (var b in GetComponents<MonoBehaviour>())
                    if (EngineLoop.FindMethod(b.GetType(), e.Value, 0) != null) b.Invoke(e.Value, e.Key);
        }
    }

    public class Material : Object
    {
        public readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public void SetColor(string name, Color value) => properties[name] = value;
        public void SetFloat(string name, float value) => properties[name] = value;
        public void SetTexture(string name, Texture value) => properties[name] = value;
    }

    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        /// <summary>
        /// A plain property that may be null; Unity's material getter makes a per-renderer copy
        /// instead.
        /// </summary>
        public Material material { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        public void Clear() { }
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Terrain : Behaviour
    {
        public TerrainData terrainData { get; set; }
        /// <summary>
        /// Always 0 here; Unity samples the terrain height at that point.
        /// </summary>
        public float SampleHeight(Vector3 worldPosition) => 0f;
        public void SetNeighbors(Terrain left, Terrain top, Terrain right, Terrain bottom) { }
    }

    public class TerrainData : Object
    {
        public Vector3 size { get; set; } = new Vector3(1000, 600, 1000);
        public TerrainLayer[] terrainLayers { get; set; } = new TerrainLayer[0];
    }

    public sealed class TerrainLayer : Object
    {
        public Texture2D diffuseTexture { get; set; }
    }

    public enum TextureWrapMode { Repeat, Clamp, Mirror, MirrorOnce }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public byte[] bytes;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }

        // Keeps the bytes; the size is read from a PNG header when there is one.
        public bool LoadImage(byte[] data)
        {
            bytes = data;
            if (data == null || data.Length < 24 || data[1] != 'P' || data[2] != 'N' || data[3] != 'G') return data != null && data.Length > 0;
            width = data[16] << 24 | data[17] << 16 | data[18] << 8 | data[19];
            height = data[20] << 24 | data[21] << 16 | data[22] << 8 | data[23];
            return true;
        }
    }

    public class TextAsset : Object
    {
        public TextAsset() : this("") { }
        public TextAsset(string text) { this.text = text; }
        public string text { get; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; }
    }

    public class GUIStyle { }

    public class GUI
    {
        public static void Label(Rect position, string text, GUIStyle style) { }
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) : this(time, value, 0, 0) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public int length => keys.Length;
        public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd) =>
            new AnimationCurve(new Keyframe(timeStart, valueStart), new Keyframe(timeEnd, valueEnd));
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            float s = timeEnd == timeStart ? 0 : (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, s, s), new Keyframe(timeEnd, valueEnd, s, s));
        }

        // Cubic Hermite interpolation between keys; clamped before the first and after the last key.
        public float Evaluate(float time)
        {
            if (keys.Length == 0) return 0;
            if (time <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (time > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0) return b.value;
                float s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
