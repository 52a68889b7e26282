// Stand-in for Unity's engine, which no registry serves: the value types and maths helpers that the
// game's scripts and the example call.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero => new Vector2(0f, 0f);
        public static Vector2 right => new Vector2(1f, 0f);
        public float magnitude => (float)Math.Sqrt(x * x + y * y);

        public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.x + b.x, a.y + b.y);
        public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
        public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
    }

    public struct Vector2Int
    {
        public int x;
        public int y;

        public Vector2Int(int x, int y)
        {
            this.x = x;
            this.y = y;
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
    }

    /// <summary>
    /// Rotations are not modelled.
    /// </summary>
    public struct Quaternion
    {
        public static Quaternion identity => new Quaternion();
    }

    /// <summary>
    /// The default is clear: all four channels 0.
    /// </summary>
    public record struct Color(float r, float g, float b, float a)
    {
        /// <summary>
        /// Equality of this record is exact on every channel, unlike Unity's Color, whose == treats
        /// nearly equal colours as equal.
        /// </summary>
        public static Color black => new Color(0f, 0f, 0f, 1f);

        public static Color HSVToRGB(float H, float S, float V)
        {
            float sector = (H - (float)Math.Floor(H)) * 6f;
            int i = (int)sector;
            float f = sector - i;
            float p = V * (1f - S);
            float q = V * (1f - S * f);
            float t = V * (1f - S * (1f - f));
            switch (i)
            {
                case 0: return new Color(V, t, p, 1f);
                case 1: return new Color(q, V, p, 1f);
                case 2: return new Color(p, V, t, 1f);
                case 3: return new Color(p, q, V, 1f);
                case 4: return new Color(t, p, V, 1f);
                default: return new Color(V, p, q, 1f);
            }
        }
    }

    public static class Mathf
    {
        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Atan(float f) => (float)Math.Atan(f);
        public static float Min(float a, float b) => Math.Min(a, b);
        /// <summary>
        /// Math.Clamp throws when min is greater than max, unlike Unity's Mathf.Clamp, which does
        /// not throw.
        /// </summary>
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
    }

    public static class Random
    {
        private static System.Random _generator = new System.Random();

        /// <summary>
        /// Seeds the generator, so that a run can be repeated.
        /// </summary>
        public static void InitState(int seed)
        {
            _generator = new System.Random(seed);
        }

        public static float value => (float)_generator.NextDouble();

        /// <summary>
        /// The upper bound is excluded, as in Unity's integer Range.
        /// </summary>
        public static int Range(int min, int max)
        {
            return _generator.Next(min, max);
        }
    }
}
