namespace utils
{
    /// <summary>Item ids with a fixed role in the data.</summary>
    public static class ItemIds
    {
        /// <summary>The trash bin every kitchen has and no one buys (TKitchen always adds it).</summary>
        public const int DEFAULT_DEVICE = 100;
    }
}
