namespace utils
{
    /// <summary>
    ///     Converts coordinates from the Flash layout (y down, origin at the top of a 600-high
    ///     stage) to Unity's (y up, origin at the stage centre), as TMyPers does for the "pers" node.
    /// </summary>
    public static class FlashCoordinatesAdapter
    {
        public static float yToUnity(float y)
        {
            return 300f - y;
        }
    }
}
