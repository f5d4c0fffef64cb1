// Stand-in for the Unity engine, which is not on this machine: vectors, maths, time, screen, input and
// the application, written from what the game's scripts and the example host call.
using System;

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

        public static Vector3 zero => new Vector3(0f, 0f, 0f);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0f);
        public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public static class Mathf
    {
        public static float Min(float a, float b) => Math.Min(a, b);
        public static float Abs(float f) => Math.Abs(f);
        public static int Abs(int value) => Math.Abs(value);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    }

    public static class Random
    {
        private static readonly System.Random generator = new System.Random();

        public static int Range(int minInclusive, int maxExclusive) => generator.Next(minInclusive, maxExclusive);
    }

    /// <summary>
    /// deltaTime never varies here, while Unity gives the real length of the last frame.
    /// </summary>
    public static class Time
    {
        /// <summary>
        /// The stand-in runs frames of a tenth of a second.
        /// </summary>
        public static float deltaTime => 0.1f;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed at 1000 by 600, while Unity reports the actual window size.
        /// </summary>
        public static int width => 1000;
        public static int height => 600;
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
    }

    public static class Application
    {
        /// <summary>
        /// Read by the host, which ends the game.
        /// </summary>
        public static bool hasQuit { get; private set; }

        public static void Quit() => hasQuit = true;
    }

    public enum KeyCode
    {
        None,
        Escape
    }

    public static class Input
    {
        public static Vector3 mousePosition { get; set; }

        /// <summary>
        /// Set by the host for one frame; the frame loop clears them.
        /// </summary>
        public static int buttonPressed = -1;
        public static KeyCode keyHeld = KeyCode.None;

        public static bool GetMouseButtonDown(int button) => button == buttonPressed;
        /// <summary>
        /// Only one key can count as held here, and only for one frame, while Unity reports every
        /// key held down for as long as it is held.
        /// </summary>
        public static bool GetKey(KeyCode key) => key == keyHeld;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }
}
