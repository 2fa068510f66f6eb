// Stand-in for Unity's value types and engine services: vectors, colours, maths, time, screen, camera, curves, assets, input.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 one => new Vector3(1, 1, 1);
        public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float k) => new Vector3(a.x * k, a.y * k, a.z * k);

        /// <summary>Turns from a towards b about the origin, easing the length between theirs.</summary>
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            float la = a.magnitude, lb = b.magnitude;
            if (la == 0 || lb == 0) return a + (b - a) * t;
            double dot = Math.Max(-1, Math.Min(1, (a.x * b.x + a.y * b.y + a.z * b.z) / (la * lb)));
            double angle = Math.Acos(dot);
            Vector3 ua = a * (1 / la), ub = b * (1 / lb);
            Vector3 dir = angle < 1e-5 ? ua + (ub - ua) * t
                : ua * (float)(Math.Sin((1 - t) * angle) / Math.Sin(angle)) + ub * (float)(Math.Sin(t * angle) / Math.Sin(angle));
            return dir * (1 / Math.Max(dir.magnitude, 1e-6f)) * (la + (lb - la) * t);
        }
    }

    public static class Mathf
    {
        public static readonly float Epsilon = float.Epsilon;
        public static float Max(float a, float b) => a > b ? a : b;
        public static float Clamp01(float v) => v < 0 ? 0 : v > 1 ? 1 : v;
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
    }

    public static class Application
    {
        /// <summary>
        /// A fixed value here; Unity reports the bundle identifier set in the player settings.
        /// </summary>
        public static string identifier = "com.example.streamer";
        /// <summary>
        /// A folder beside the assembly here; Unity gives a per-platform folder that persists
        /// between runs.
        /// </summary>
        public static string persistentDataPath = Path.Combine(AppContext.BaseDirectory, "persistent");
    }

    /// <summary>Touches of the current frame, given by EngineLoop.Tick.</summary>
    public static class Input
    {
        public static int touchCount { get; internal set; }
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>
        /// This never returns 1, because NextDouble excludes it; Unity's value can be 0 or 1.
        /// </summary>
        public static float value => (float)random.NextDouble();
        public static int Range(int min, int maxExclusive) => random.Next(min, maxExclusive);
    }

    public class Sprite : Object { }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1);
    }

    public class Texture : Object { }

    /// <summary>Holds an image's bytes; nothing is decoded or drawn.</summary>
    public class Texture2D : Texture
    {
        public int width, height;
        public byte[] data;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
        /// <summary>
        /// This returns true for any non-empty bytes and leaves width and height as given; Unity
        /// decodes PNG or JPG, resizes the texture to the image and returns false on data it cannot
        /// read.
        /// </summary>
        public bool LoadImage(byte[] bytes) { data = bytes; return bytes.Length > 0; }
    }

    public class Material : Object
    {
        readonly System.Collections.Generic.Dictionary<string, Texture> textures = new System.Collections.Generic.Dictionary<string, Texture>();
        public Material(Material source) { if (source != null) foreach (var t in source.textures) textures[t.Key] = t.Value; }
        public void SetTexture(string name, Texture texture) => textures[name] = texture;
        public Texture GetTexture(string name) => textures.TryGetValue(name, out Texture t) ? t : null;
    }

    public class TextAsset : Object
    {
        public string text;
    }

    /// <summary>Loads what lies in src/Resources, copied beside the assembly: a .prefab file is a blank
    /// object of its name, any other file a TextAsset. A missing path gives null.</summary>
    public static class Resources
    {
        static readonly System.Collections.Generic.Dictionary<string, Object> loaded = new System.Collections.Generic.Dictionary<string, Object>();

        public static Object Load(string path)
        {
            if (loaded.TryGetValue(path, out Object asset)) return asset;
            string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            asset = file.EndsWith(".prefab") ? new GameObject(Path.GetFileName(path), false)
                : new TextAsset { name = Path.GetFileName(path), text = File.ReadAllText(file) };
            return loaded[path] = asset;
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1080 by 1920 here; Unity reports the real screen size in pixels.
        /// </summary>
        public static int width = 1080;
        public static int height = 1920;
    }

    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        /// <summary>
        /// The camera component's enabled flag is not checked here; Unity returns only an enabled
        /// camera tagged MainCamera.
        /// </summary>
        public static Camera main => GameObject.all.Where(g => g.tag == "MainCamera" && g.activeInHierarchy)
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
    }

    /// <summary>Records the triggers set on it; no animation is played.</summary>
    public class Animator : Behaviour
    {
        public readonly System.Collections.Generic.List<string> Triggers = new System.Collections.Generic.List<string>();
        public void SetTrigger(string name) => Triggers.Add(name);
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
    }

    /// <summary>Cubic Hermite curve through its keys, held flat outside them.</summary>
    public class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys.OrderBy(k => k.time).ToArray(); }

        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (t > b.time) continue;
                float dt = b.time - a.time, s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                     + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }
}
