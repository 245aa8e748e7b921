// Stand-in for UnityEngine.Random (Unity engine): a seedable random source.
namespace UnityEngine
{
    /// <summary>Seedable random numbers: Range(int, int) excludes max, Range(float, float) includes it.</summary>
    public static class Random
    {
        private static System.Random _random = new System.Random();

        public static void InitState(int seed) => _random = new System.Random(seed);

        public static float value => (float)(_random.Next(0, 16777217) / 16777216.0);

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive == maxExclusive)
            {
                return minInclusive;
            }
            return minInclusive < maxExclusive
                ? _random.Next(minInclusive, maxExclusive)
                : _random.Next(maxExclusive + 1, minInclusive + 1);
        }

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;
    }
}
