/*
 * Carries the outcome of a kitchen level, with type set to one of the string constants and the
 * remaining fields filled as the outcome needs.
 */
namespace kitchenLib
{
    using itemsLib;
    using mapLib;
    using System.Runtime.CompilerServices;

    public class KitchenResult
    {
        public const string WIN = "RESULT_WIN";
        public const string LOSE = "RESULT_LOSE";
        public const string EXIT = "RESULT_EXIT";
        public const string REPLAY = "RESULT_REPLAY";
        public const string NEED_ITEM = "RESULT_NEED_ITEM";
        public const string WIN_AND_GO = "RESULT_WIN_AND_GO_TO_NEXT";
        public const string EXIT_FROM_LEVEL = "EXIT_FROM_LEVEL";
        public const string LOTTERY = "LOTTERY";
        /// <summary>
        /// A plain string, so any value compiles; comparisons with the constants above are by
        /// value.
        /// </summary>
        public string type;
        public TMap map;
        public TLocation loc;
        public int gold;
        public int stars = 0;
        public bool firstTime;
        public int addKeys;
        public int oldStarsCount = 0;
        public ItemData needItemData;
        public int tournamentCount;

        public bool checkEssentialDish = true;
    }
}
