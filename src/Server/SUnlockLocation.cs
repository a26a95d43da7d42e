using System.Collections;
using LitJson;
using utils;

namespace Server
{
    /// <summary>
    ///     The unlocks between the maps: u.ul [{"levelId":[slot, ...]}], each slot 0 while free, 1 once
    ///     bought, or the id of the friend who helped.
    /// </summary>
    public class SUnlockLocation
    {
        /// <summary>
        /// Fills the first free slot with value (1 for a bought slot, a helper's id), and saves.
        /// </summary>
        public void take(long value)
        {
            ISUser user = LocalServer.instance.user;
            JsonData unlocks = (JsonData)user.getUnlockLevels();
            foreach (JsonData unlock in unlocks)
            {
                foreach (string levelId in ((IDictionary)unlock).Keys)
                {
                    JsonData slots = unlock[levelId];
                    for (int i = 0; i < slots.Count; i++)
                    {
                        if (slots[i].toLong() == 0)
                        {
                            slots[i] = value;
                            goto filled;
                        }
                    }
                }
            }
            filled:
            user.setUnlockLevels(unlocks);
            user.save();
        }
    }
}
