// Stand-in for Unity's UnityEngine.Random (engine stand-in; not the real engine), written for this project's callers.
namespace UnityEngine
{
    /// <summary>Random numbers.</summary>
    public static class Random
    {
        static readonly System.Random s_Random = new System.Random();

        /// <summary>Integer in [min, max) (min when max &lt;= min).</summary>
        public static int Range(int min, int max) => max <= min ? min : s_Random.Next(min, max);

        /// <summary>Float in [min, max].</summary>
        public static float Range(float min, float max) => min + (float)s_Random.NextDouble() * (max - min);
    }
}
