using System.Collections;
using LitJson;
using utils;

namespace Server
{
    /// <summary>
    ///     The unlocks between the maps: u.ul [{"levelId":[slot, ...]}], each slot 1 once a friend
    ///     helped or it was bought.
    /// </summary>
    public class SUnlockLocation
    {
        /// <summary>
        /// Takes up to count free slots of the first unlock that has any, and saves.
        /// </summary>
        public void take(long count)
        {
            ISUser user = LocalServer.instance.user;
            JsonData unlocks = (JsonData)user.getUnlockLevels();
            foreach (JsonData unlock in unlocks)
            {
                foreach (string levelId in ((IDictionary)unlock).Keys)
                {
                    JsonData slots = unlock[levelId];
                    for (int i = 0; i < slots.Count && count > 0; i++)
                    {
                        if (slots[i].toInt() == 0)
                        {
                            slots[i] = 1;
                            count--;
                        }
                    }
                }
                if (count == 0)
                {
                    break;
                }
            }
            user.setUnlockLevels(unlocks);
            user.save();
        }
    }
}
