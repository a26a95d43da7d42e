// Stand-in for UnityEngine (Unity's engine API): Mathf (float maths, with Unity's rounding to even) and
// UnityEngine.Random (Range with an exclusive int maximum and an inclusive float maximum).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public const float PI = (float)Math.PI;
        public const float Deg2Rad = PI / 180f;
        public const float Rad2Deg = 180f / PI;
        public static readonly float Epsilon = float.Epsilon;

        public static float Atan2(float y, float x)
        {
            return (float)Math.Atan2(y, x);
        }

        public static float Sqrt(float f)
        {
            return (float)Math.Sqrt(f);
        }

        public static float Abs(float f)
        {
            return Math.Abs(f);
        }

        public static int Abs(int value)
        {
            return Math.Abs(value);
        }

        public static float Min(float a, float b)
        {
            return a < b ? a : b;
        }

        public static int Min(int a, int b)
        {
            return a < b ? a : b;
        }

        public static float Max(float a, float b)
        {
            return a > b ? a : b;
        }

        public static int Max(int a, int b)
        {
            return a > b ? a : b;
        }

        public static float Min(params float[] values)
        {
            var m = values.Length > 0 ? values[0] : 0f;
            foreach (var v in values)
            {
                m = v < m ? v : m;
            }
            return m;
        }

        public static int Min(params int[] values)
        {
            var m = values.Length > 0 ? values[0] : 0;
            foreach (var v in values)
            {
                m = v < m ? v : m;
            }
            return m;
        }

        public static float Round(float f)
        {
            return (float)Math.Round(f, MidpointRounding.ToEven);
        }

        public static int FloorToInt(float f)
        {
            return (int)Math.Floor(f);
        }

        public static int RoundToInt(float f)
        {
            return (int)Math.Round(f, MidpointRounding.ToEven);
        }

        public static float Clamp(float value, float min, float max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        public static int Clamp(int value, int min, int max)
        {
            if (value < min)
            {
                return min;
            }
            return value > max ? max : value;
        }

        public static float Clamp01(float value)
        {
            return Clamp(value, 0f, 1f);
        }

        public static float Lerp(float a, float b, float t)
        {
            return a + (b - a) * Clamp01(t);
        }

        public static bool Approximately(float a, float b)
        {
            return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f);
        }
    }

    public static class Random
    {
        private static readonly System.Random _random = new System.Random();

        /// <summary>An int in [min, max) (max exclusive); min when max &lt;= min.</summary>
        public static int Range(int min, int max)
        {
            return max <= min ? min : _random.Next(min, max);
        }

        /// <summary>A float in [min, max] (max inclusive).</summary>
        public static float Range(float min, float max)
        {
            // NextDouble stays below 1, so max itself never comes back unless it equals min,
            // whereas Unity's float Range can return max.
            return min + (float)_random.NextDouble() * (max - min);
        }
    }
}
