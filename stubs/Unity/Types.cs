// Stand-in for Unity's plain data types and small services (Vector2/3, Quaternion, Color, Color32, Mathf, Random,
// Input, Camera, Canvas, MeshRenderer, Material, Font, Resources, Texture2D, ScriptableObject,
// SerializeField, JsonUtility): only the members that the game scripts and the host use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => default;
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    /// <summary>Holds Euler angles, each kept within 0..360.</summary>
    public struct Quaternion
    {
        Vector3 euler;
        public static Quaternion identity => default;
        public Vector3 eulerAngles => euler;
        static float Wrap(float a) => (a % 360 + 360) % 360;
        public static Quaternion Euler(Vector3 euler) =>
            new Quaternion { euler = new Vector3(Wrap(euler.x), Wrap(euler.y), Wrap(euler.z)) };
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color white => new Color(1, 1, 1, 1);
        public static Color Lerp(Color a, Color b, float t)
        {
            t = Mathf.Clamp(t, 0, 1);
            return new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);
        }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:0.###}, {1:0.###}, {2:0.###}, {3:0.###})", r, g, b, a);
    }

    public struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
    }

    public static class Mathf
    {
        public const float Rad2Deg = 180 / MathF.PI;
        public static float Abs(float f) => Math.Abs(f);
        public static float Round(float f) => MathF.Round(f);
        public static float Clamp(float value, float min, float max) => Math.Min(Math.Max(value, min), max);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        /// <summary>
        /// NextDouble is below 1, so maxInclusive itself is never returned, unlike Unity's float
        /// Range, which can return it.
        /// </summary>
        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + (float)random.NextDouble() * (maxInclusive - minInclusive);
    }

    public enum KeyCode { Space = 32 }

    /// <summary>Input as the host sets it: key presses, button presses and the scroll wheel last one frame.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> KeysDown = new HashSet<KeyCode>();
        public static bool MouseDown, MouseHeld;
        public static float ScrollWheel;
        public static Vector3 mousePosition { get; set; }
        public static bool GetKeyDown(KeyCode key) => KeysDown.Contains(key);
        /// <summary>
        /// Only button 0 is tracked; any other button reads false here, unlike Unity.
        /// </summary>
        public static bool GetMouseButtonDown(int button) => button == 0 && MouseDown;
        public static bool GetMouseButton(int button) => button == 0 && MouseHeld;
        /// <summary>
        /// Any other axis name gives 0 here, unlike Unity, which reads its configured axes and
        /// throws ArgumentException for unknown names.
        /// </summary>
        public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? ScrollWheel : 0;
        internal static void EndFrame()
        {
            KeysDown.Clear();
            MouseDown = false;
            ScrollWheel = 0;
        }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60;
        public static Camera main => Runtime.Active<Camera>().FirstOrDefault(c => c.gameObject.tag == "MainCamera");
    }

    public class Canvas : Behaviour { }
    public class Material : Object { }
    public class Font : Object { }
    public class Texture2D : Object { }
    public class ScriptableObject : Object { }
    public class MeshRenderer : Component
    {
        public Material material;
    }

    public static class Resources
    {
        /// <summary>
        /// Makes a new object named after the path on each call, unlike Unity, which returns its
        /// shared built-in asset.
        /// </summary>
        public static T GetBuiltinResource<T>(string path) where T : Object, new() => new T { name = path };
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    public static class JsonUtility
    {
        /// <summary>The object's public and [SerializeField] fields as one JSON object.</summary>
        public static string ToJson(object obj) => "{" + string.Join(",", obj.GetType()
            .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => f.IsPublic || f.IsDefined(typeof(SerializeField)))
            .Select(f => $"\"{f.Name}\":{Value(f.GetValue(obj))}")) + "}";

        /// <summary>
        /// Anything else goes through Convert.ToString, so a nested object comes out as its
        /// ToString text and an enum as its name, where Unity writes nested JSON and enum numbers.
        /// </summary>
        static string Value(object v) => v switch
        {
            null => "\"\"",
            string s => "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"",
            bool b => b ? "true" : "false",
            _ => Convert.ToString(v, CultureInfo.InvariantCulture),
        };
    }
}
