// Stand-in for the Unity engine, not Unity's code: the values, attributes, log and host flags that the scripts use.
using System;

namespace UnityEngine
{
    public record struct Color(float r, float g, float b, float a)
    {
        public Color(float r, float g, float b) : this(r, g, b, 1f) { }

        public static Color white => new Color(1f, 1f, 1f);

        public static Color black => new Color(0f, 0f, 0f);

        public static Color Lerp(Color a, Color b, float t) =>
            new Color(Mathf.Lerp(a.r, b.r, t), Mathf.Lerp(a.g, b.g, t), Mathf.Lerp(a.b, b.b, t), Mathf.Lerp(a.a, b.a, t));
    }

    public record struct Vector3(float x, float y, float z);

    public static class Mathf
    {
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);

        public static void LogError(object message) => Console.WriteLine("Error: " + message);
    }

    /// <summary>
    /// Unity's isPlaying has no setter; this one keeps its value between tests.
    /// </summary>
    public static class Application
    {
        // Set by the host: true in play mode, false in the editor.
        public static bool isPlaying { get; set; }
    }

    public class SerializeField : Attribute { }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class ExecuteInEditMode : Attribute { }

    public class DisallowMultipleComponent : Attribute { }
}
