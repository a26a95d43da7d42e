namespace Social
{
    using System.Collections.Generic;

    /// <summary>
    /// The signed-in player's profile and friends as SocialManager last loaded them.
    /// </summary>
    public static class ProfileSocial
    {
        public static FBUserData userData;
        public static FBFriendList appFriends;
        public static FBInvitableFriendList invitableFriends;

        /// <summary>
        /// A new list: the ids of the friends who play, then of those who can be invited.
        /// </summary>
        public static List<string> getIds()
        {
            var ids = new List<string>();
            if (appFriends != null) ids.AddRange(appFriends.data.ConvertAll(f => f.id));
            if (invitableFriends != null) ids.AddRange(invitableFriends.data.ConvertAll(f => f.id));
            return ids;
        }
    }
}
