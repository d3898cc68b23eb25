// Stand-in for Unity's Random: a seedable pseudo-random source with Unity's range rules.
namespace UnityEngine
{
    public static class Random
    {
        static System.Random _rng = new System.Random();

        public static void InitState(int seed) { _rng = new System.Random(seed); }
        /// <summary>
        /// Unlike Unity, value never returns 1 and float Range never returns its max.
        /// </summary>
        public static float value => (float)_rng.NextDouble();
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)_rng.NextDouble() * (maxInclusive - minInclusive);
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive) return minInclusive;
            if (minInclusive < maxExclusive) return _rng.Next(minInclusive, maxExclusive);
            return _rng.Next(maxExclusive + 1, minInclusive + 1);
        }
    }
}
