// Stand-in for UnityEngine.Random (one seeded System.Random for the process).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) { rng = new System.Random(seed); }

        // [0, 1] with both ends included, as Unity's.
        public static float value { get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); } }

        // max is excluded; a reversed range gives (max, min].
        public static int Range(int min, int max)
        {
            if (min < max) return rng.Next(min, max);
            if (min > max) return rng.Next(max + 1, min + 1);
            return min;
        }
    }
}
