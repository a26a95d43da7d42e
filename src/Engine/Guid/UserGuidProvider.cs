using UnityEngine;

namespace Engine.Guid
{
    public interface IUserGuidProvider
    {
        /// <summary>
        ///     This install's id: made on the first call and kept in PlayerPrefs from then on.
        /// </summary>
        string getGuid();
    }

    public class UserGuidProvider : IUserGuidProvider
    {
        private const string KEY = "USER_GUID";

        public string getGuid()
        {
            var guid = PlayerPrefs.GetString(KEY, string.Empty);
            if (string.IsNullOrEmpty(guid))
            {
                guid = System.Guid.NewGuid().ToString();
                PlayerPrefs.SetString(KEY, guid);
                PlayerPrefs.Save();
            }

            return guid;
        }
    }
}
