// Stand-in for UnityEngine.Random (Unity 4), written from the game's callers. One seeded generator so runs repeat exactly.
using System;

namespace UnityEngine
{
    public static class Random
    {
        internal const int DefaultSeed = 12345;
        static System.Random m_rng = new System.Random(DefaultSeed);
        internal static void reseed(int a_seed) { m_rng = new System.Random(a_seed); }
        /// <summary>
        /// NextDouble never returns 1, so value is always below 1 and float Range never reaches
        /// max, unlike Unity, where value and float Range include both ends.
        /// </summary>
        public static float value => (float)m_rng.NextDouble();
        public static int Range(int min, int max) => max > min ? m_rng.Next(min, max) : min;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static Vector2 insideUnitCircle { get { Vector2 v; do v = new Vector2(value * 2f - 1f, value * 2f - 1f); while (v.sqrMagnitude > 1f); return v; } }
        public static Vector3 insideUnitSphere { get { Vector3 v; do v = new Vector3(value * 2f - 1f, value * 2f - 1f, value * 2f - 1f); while (v.sqrMagnitude > 1f); return v; } }
        public static Vector3 onUnitSphere { get { Vector3 v; do v = insideUnitSphere; while (v.sqrMagnitude < 1e-4f); return v.normalized; } }
        public static Quaternion rotationUniform
        {
            get
            {
                // Shoemake's uniform random unit quaternion
                double u1 = m_rng.NextDouble(), u2 = m_rng.NextDouble() * 2 * Math.PI, u3 = m_rng.NextDouble() * 2 * Math.PI;
                double a = Math.Sqrt(1 - u1), b = Math.Sqrt(u1);
                return new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3)));
            }
        }
        public static Quaternion rotation => rotationUniform;
    }
}
