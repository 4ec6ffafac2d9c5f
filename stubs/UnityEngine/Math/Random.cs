// Stand-in for UnityEngine's Random: a seedable generator (int Range excludes max, float Range includes it).
namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = new System.Random();

        public static void InitState(int seed) => rng = new System.Random(seed);
        public static float value => (float)rng.Next(0, 16777217) / 16777216f;
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
        public static float Range(float min, float max) => min + (max - min) * value;
        public static Vector2 insideUnitCircle
        {
            get
            {
                float r = Mathf.Sqrt(value), a = value * 2f * Mathf.PI;
                return new Vector2(r * Mathf.Cos(a), r * Mathf.Sin(a));
            }
        }
    }
}
