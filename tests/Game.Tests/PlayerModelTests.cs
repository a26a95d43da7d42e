using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    ///     The player's data on the device: copied to the clipboard and restored (the dev console's
    ///     progress transfer). The player model's own tests wait for the big cycle (MUser uses
    ///     app.Game).
    /// </summary>
    public class PlayerModelTests : TestBase
    {
        private static readonly string[] KEYS = { LocalDataManager.AI_KEY, LocalDataManager.FV_KEY, LocalDataManager.PROGRESS_KEY };

        private static string[] prefs()
        {
            return KEYS.Select(key => PlayerPrefs.GetString(key, null)).ToArray();
        }

        [Fact]
        public void ProgressCopiedToTheClipboardIsRestoredAfterAnotherPlayersData()
        {
            LocalDataManager.asyncDataUpdate("u", "g", new Dictionary<string, object> { { "g", 5000 } });
            PlayerPrefs.SetString(LocalDataManager.FV_KEY, "{\"init\":{\"USER_ID\":\"42\",\"REQUEST_URL\":\"http://127.0.0.1:8080\"}}");
            string[] saved = prefs();

            var transfer = new ProgressTransfer();
            transfer.copyProgressToClipboard();
            LocalDataManager.reset();
            PlayerPrefs.SetString(LocalDataManager.FV_KEY, "{\"init\":{\"USER_ID\":\"7\"}}");
            Assert.NotEqual(saved, prefs());

            transfer.tryRestoreProgress();
            Assert.Equal(saved, prefs());
            Assert.Equal(5000, (int)(LitJson.JsonData)LocalDataManager.getDataByKey("u", "g"));
        }
    }
}
