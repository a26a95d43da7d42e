/*
 * Holds one Facebook user read from a Graph response. fromGraph fills it field by field, with
 * empty strings for missing keys. toProfile turns it into the JSON profile the game reads, with
 * null fields written as empty strings.
 */
namespace Social
{
    using LitJson;

    /// <summary>
    /// A Facebook user as the Graph API gives one: first_name/last_name are written by the Graph
    /// names and read as firstname/lastname; the picture's url serves as both image urls.
    /// </summary>
    public class FBUserData : ISocialUserData
    {
        public string id { get; set; }
        public string name { get; set; }
        /// <summary>
        /// This has a private setter and is set only through first_name, so it can be filled by the
        /// Graph's field name.
        /// </summary>
        public string firstname { get; private set; }
        public string lastname { get; private set; }
        public string locale { get; set; }
        public string gender { get; set; }
        public string birthday { get; set; }
        public string imageUrl { get; set; }
        public string bigImageUrl { get; set; }
        public bool installed { get; set; }

        /// <summary>
        /// This is write-only: it stores into firstname and is never read back.
        /// </summary>
        public string first_name
        {
            set { firstname = value; }
        }

        public string last_name
        {
            set { lastname = value; }
        }

        /// <summary>
        /// installed comes from the caller, not from the Graph data. It is true for the player and
        /// friends who use the app.
        /// </summary>
        public static FBUserData fromGraph(JsonData user, bool installed)
        {
            var data = new FBUserData
            {
                id = field(user, "id"),
                name = field(user, "name"),
                first_name = field(user, "first_name"),
                last_name = field(user, "last_name"),
                locale = field(user, "locale"),
                gender = field(user, "gender"),
                birthday = field(user, "birthday"),
                installed = installed
            };
            // The url is read from picture.data.url. Without a picture both image urls stay null,
            // and toProfile writes them as empty strings.
            if (user.ContainsKey("picture"))
            {
                data.imageUrl = data.bigImageUrl = field(user["picture"]["data"], "url");
            }
            return data;
        }

        private static string field(JsonData data, string key)
        {
            // A key that is present is cast to a string.
            return data.ContainsKey(key) ? (string)data[key] : string.Empty;
        }

        /// <summary>
        /// The profile the game's users are read from (BaseUser.initialization).
        /// </summary>
        public JsonData toProfile()
        {
            var profile = new JsonData();
            profile["id"] = id;
            // Null fields become empty strings, so every profile carries all seven keys.
            profile["firstname"] = firstname ?? string.Empty;
            profile["lastname"] = lastname ?? string.Empty;
            profile["imageUrl"] = imageUrl ?? string.Empty;
            profile["bigImageUrl"] = bigImageUrl ?? string.Empty;
            profile["gender"] = gender ?? string.Empty;
            profile["birthday"] = birthday ?? string.Empty;
            return profile;
        }
    }
}
