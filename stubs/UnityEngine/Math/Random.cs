// Stand-in for UnityEngine.Random: a seeded pseudo-random source (int Range excludes max, float Range and value include it).
using System;

namespace UnityEngine
{
    public static class Random
    {
        static int s_Seed = Environment.TickCount;
        /// <summary>
        /// Draws from System.Random, so values follow a different sequence from Unity's generator.
        /// </summary>
        static System.Random s_Rng = new System.Random(s_Seed);

        public static float value { get { return (float)(s_Rng.Next() / (double)(int.MaxValue - 1)); } }

        public static float Range(float min, float max) { return min + (max - min) * value; }
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? min + s_Rng.Next(max - min) : max + 1 + s_Rng.Next(min - max);
        }

        // Shoemake's uniform random unit quaternion.
        public static Quaternion rotationUniform
        {
            get
            {
                double u1 = s_Rng.NextDouble(), a = 2 * Math.PI * s_Rng.NextDouble(), b = 2 * Math.PI * s_Rng.NextDouble();
                double s1 = Math.Sqrt(1 - u1), s2 = Math.Sqrt(u1);
                return new Quaternion((float)(s1 * Math.Sin(a)), (float)(s1 * Math.Cos(a)), (float)(s2 * Math.Sin(b)), (float)(s2 * Math.Cos(b)));
            }
        }
    }
}
