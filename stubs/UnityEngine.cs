// Stand-in for UnityEngine: the engine's types that the mod calls, without the engine.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogException(Exception exception) => Console.WriteLine(exception);
    }

    public struct Color
    {
        public float r, g, b, a;

        public Color(float r, float g, float b, float a = 1f)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color black => new Color(0f, 0f, 0f);
        public static Color white => new Color(1f, 1f, 1f);
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);

        public static Vector2 operator *(Vector2 v, float d) => new Vector2(v.x * d, v.y * d);
    }

    public struct Quaternion
    {
        /// <summary>
        /// Only x and y exist here, while Unity's Quaternion also has z and w.
        /// </summary>
        public float x, y;
    }

    public static class Mathf
    {
        public static float Abs(float f) => Math.Abs(f);

        public static int Clamp(int value, int min, int max) => Math.Max(min, Math.Min(max, value));

        public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Max(0f, Math.Min(1f, t));
    }

    // A seeded xorshift generator whose state can be saved and restored.
    public static class Random
    {
        public struct State
        {
            internal uint s;
        }

        public static State state = new State { s = (uint)Environment.TickCount | 1 };

        public static void InitState(int seed) => state.s = (uint)seed * 2654435761u | 1;

        static uint Next()
        {
            var s = state.s;
            s ^= s << 13;
            s ^= s >> 17;
            s ^= s << 5;
            return state.s = s;
        }

        public static float value => Next() / (float)uint.MaxValue;

        public static float Range(float min, float max) => min + value * (max - min);

        public static int Range(int min, int max) => max > min ? min + (int)(Next() % (uint)(max - min)) : min;
    }

    public enum KeyCode
    {
        V = 118,
    }

    public static class Input
    {
        // The keys held down, as the host presses them.
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode key) => held.Contains(key);
    }
}
