namespace Social
{
    using System.Collections.Generic;

    /// <summary>
    /// The player's Facebook friends who use the app (Graph "me/friends").
    /// </summary>
    public class FBFriendList
    {
        public List<FBUserData> data = new List<FBUserData>();
    }
}
