// Stand-in for Unity's UnityEngine.Random.
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random sRandom = new System.Random();

        public static int Range(int minInclusive, int maxExclusive)
        {
            if (maxExclusive <= minInclusive)
            {
                return minInclusive;
            }
            return sRandom.Next(minInclusive, maxExclusive);
        }
    }
}
