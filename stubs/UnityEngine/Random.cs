// Stand-in for UnityEngine.Random (engine host, not rebuilt): Range(int) excludes the top, Range(float)
// and value include it.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random random = new System.Random();

        public static float value => (float)random.NextDouble();

        public static int Range(int minInclusive, int maxExclusive) =>
            maxExclusive > minInclusive ? random.Next(minInclusive, maxExclusive) : minInclusive;

        public static float Range(float minInclusive, float maxInclusive) =>
            minInclusive + Mathf.Clamp01(value) * (maxInclusive - minInclusive);
    }
}
