namespace Engine
{
    public interface IRandom
    {
        /// <summary>
        ///     A whole number from min up to but not including max; min when max is not above min.
        /// </summary>
        int Range(int min, int max);
    }

    /// <summary>
    ///     Unity's random numbers.
    /// </summary>
    public class Random : IRandom
    {
        public int Range(int min, int max)
        {
            return UnityEngine.Random.Range(min, max);
        }
    }
}
