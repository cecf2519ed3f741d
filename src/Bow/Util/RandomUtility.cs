namespace Bow.Util
{
    /// <summary>
    /// Random numbers for the game.
    /// </summary>
    public static class RandomUtility
    {
        /// <summary>
        /// A whole number from min (included) to max (excluded).
        /// </summary>
        public static int Range(int min, int max)
        {
            return UnityEngine.Random.Range(min, max);
        }

        /// <summary>
        /// A number from min to max (both included).
        /// </summary>
        public static float Range(float min, float max)
        {
            return UnityEngine.Random.Range(min, max);
        }
    }
}
