using LitJson;
using utils;

namespace Server
{
    /// <summary>
    ///     Tells the game what a progress merge changed.
    /// </summary>
    public static class ProgressManagerHelper
    {
        /// <summary>
        /// After the player data took the merge reply's user data: the top panel redraws for a
        /// changed user block "u", the down panel for changed map progress, tasks or viral quest;
        /// then the game views are rebuilt from the new data. The handlers may be null.
        /// </summary>
        public static void checkAfterProgressUpdate(JsonData userData, SyncProgressManagerEvent onProgressUpdate,
            SyncProgressManagerUiUpdateEvent onProgressUiUpdate)
        {
            if (onProgressUiUpdate != null)
            {
                if (userData.hasOwnProperty("u"))
                {
                    onProgressUiUpdate(ProgressUpdateType.TopPanel);
                }
                if (userData.hasOwnProperty("p") || userData.hasOwnProperty("t") || userData.hasOwnProperty("vq"))
                {
                    onProgressUiUpdate(ProgressUpdateType.DownPanel);
                }
            }
            if (onProgressUpdate != null)
            {
                onProgressUpdate(true);
            }
        }
    }
}
