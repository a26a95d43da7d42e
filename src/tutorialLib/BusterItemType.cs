namespace tutorialLib
{
    /// <summary>
    /// Item ids of the devices and boosters the tutorial lessons name. Plain int constants, because
    /// callers use them both cast and as ints.
    /// </summary>
    public static class BusterItemType
    {
        /// <summary>The coffee maker (kitchen clip coffeemaker_10050_...).</summary>
        public const int coffeemaker = 10050;
        /// <summary>The blender on the holding plate (kitchen clip holdingPlate_10020_1_).</summary>
        public const int blender = 10020;
        /// <summary>The start-of-level booster that adds time (items/item 202, @time).</summary>
        public const int time_add_100_ = 202;
        /// <summary>The start-of-level booster that doubles the time (not in the shipped data).</summary>
        public const int time_x2 = 208;
    }
}
