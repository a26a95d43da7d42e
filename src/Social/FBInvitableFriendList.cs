namespace Social
{
    using System.Collections.Generic;

    /// <summary>
    /// The player's Facebook friends who can be invited (Graph "me/invitable_friends"); their ids
    /// are invite tokens, not user ids.
    /// </summary>
    public class FBInvitableFriendList
    {
        public List<FBUserData> data = new List<FBUserData>();
    }
}
