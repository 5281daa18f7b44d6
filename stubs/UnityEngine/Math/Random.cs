// Stand-in for the Unity engine (UnityEngine): Random, one seedable generator for the whole game.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        /// <summary>
        /// This stub returns a value in [0, 1), so never exactly 1, while Unity's value can also be
        /// 1.
        /// </summary>
        public static float value => (float)rng.NextDouble();

        public static float Range(float min, float max) { return min + (max - min) * value; }

        public static int Range(int min, int max)
        {
            if (min == max) return min;
            return min < max ? (int)rng.NextInt64(min, max) : (int)(min - rng.NextInt64(0, (long)min - max));
        }

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value);
                return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a));
            }
        }
    }
}
