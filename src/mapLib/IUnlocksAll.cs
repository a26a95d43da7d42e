/*
 * Declares the unlock collection: adding unlocks by value, avatar links and updates, XML per
 * unlock, level-based updates and a button-block check on JsonData. It also exposes the active
 * unlock, the XML unlock count and a settable xml root.
 */
namespace mapLib
{
    using System.Xml;

    public interface IUnlocksAll
    {
        /// <summary>
        /// Returns the created UnlockLocation, so a caller can use it without looking it up again
        /// through activedUnlock.
        /// </summary>
        UnlockLocation addUnlock(int value);
        void checkDataOpensUnlock(int idLevel, int value);
        string giveAvatarLink(string value);
        XmlNode getUnlockXml(int unlock);
        void updateAvatar(int idUnlock);
        void updateUnlocks(int userLevel);
        bool checkBtnBlocked(LitJson.JsonData value);
        UnlockLocation activedUnlock { get; }
        int xmlUnlocksCount { get; }
        System.Xml.XmlNode xml { get; set; }
    }
}
