/*
 * Drives TimersManager timers from a per-frame coroutine, the way the game updates them, and
 * checks their tick timing, repeat count, pause and reset. It also checks the utility helpers:
 * XmlDataAdapter attribute and child reads with their defaults, VersionComparer, DateFormater
 * durations, a SecureData encrypt and decrypt round trip, and UserGuidProvider keeping one id per
 * PlayerPrefs file. Timer time passes only through PlayerLoop.Advance, and TestBase resets that
 * loop around each test.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml;
using Engine;
using Engine.Guid;
using Engine.Time;
using UnityEngine;
using utils;
using Xunit;

namespace Game.Tests
{
    public class TimeAndUtilsTests : TestBase
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own manager. It
        /// advances only while updateTimers runs.
        /// </summary>
        private readonly TimersManager _timers = new TimersManager(new Engine.Time.Time());

        /// <summary>
        ///     Game's updateTimers: the manager is updated from a coroutine every frame.
        /// </summary>
        private void runTimersLikeGame()
        {
            // The coroutine lives on a fresh GameObject and steps once for each frame the loop
            // runs.
            var host = new GameObject("host").AddComponent<CoroutineHost>();
            host.StartCoroutine(updateTimers());
        }

        private IEnumerator updateTimers()
        {
            // Nothing in the loop ends it. It keeps updating the manager until the frame loop is
            // reset.
            while (true)
            {
                _timers.update();
                yield return null;
            }
        }

        [Fact]
        public void TimerFiresAfterItsDelayRepeatsItsCountAndStops()
        {
            runTimersLikeGame();
            // The delay is in milliseconds, so 1000 means one second of Advance, and 3 is the
            // repeat count.
            var timer = _timers.createTimer(1000, 3);
            int ticks = 0;
            int completions = 0;
            timer.onTimer += e => ticks++;
            timer.onTimerComplete += e => completions++;
            timer.start();

            // At 0.9 s the delay has not elapsed yet. At 1.1 s the first tick has fired.
            PlayerLoop.Advance(0.9f);
            Assert.Equal(0, ticks);

            PlayerLoop.Advance(0.2f);
            Assert.Equal(1, ticks);
            Assert.Equal(1, timer.currentCount);

            // At 3.1 s in total, ticks have fired at 1, 2 and 3 s. After the third tick the timer
            // completes once and stops.
            PlayerLoop.Advance(2f);
            Assert.Equal(3, ticks);
            Assert.Equal(1, completions);
            Assert.False(timer.isStarted);

            PlayerLoop.Advance(3f);
            Assert.Equal(3, ticks);
            Assert.Equal(1, completions);
        }

        [Fact]
        public void TimerWithoutRepeatCountTicksUntilStopped()
        {
            runTimersLikeGame();
            // With no repeat count, a 500 ms timer over 5.1 s ticks at 0.5, 1.0, and so on up to
            // 5.0 s, which is 10 ticks.
            var timer = _timers.createTimer(500);
            int ticks = 0;
            timer.onTimer += e => ticks++;
            timer.start();

            PlayerLoop.Advance(5.1f);
            Assert.Equal(10, ticks);

            timer.stop();
            PlayerLoop.Advance(2f);
            Assert.Equal(10, ticks);
        }

        [Fact]
        public void PausedTimerKeepsTheTimeLeftToItsNextTick()
        {
            runTimersLikeGame();
            var timer = _timers.createTimer(1000);
            int ticks = 0;
            timer.onTimer += e => ticks++;
            timer.start();

            // Pausing 0.6 s in leaves 0.4 s to the next tick. Three paused seconds add nothing to
            // that.
            PlayerLoop.Advance(0.6f);
            timer.pause();
            PlayerLoop.Advance(3f);
            Assert.Equal(0, ticks);
            Assert.True(timer.isPaused);

            // After resume, 0.3 s leaves 0.1 s to go, and the tick fires within the next 0.2 s.
            timer.resume();
            PlayerLoop.Advance(0.3f);
            Assert.Equal(0, ticks);
            PlayerLoop.Advance(0.2f);
            Assert.Equal(1, ticks);
        }

        [Fact]
        public void ResetInsideAHandlerStartsTheCountOver()
        {
            // TRewardChest restarts its 10-tick timer this way while the kitchen is paused.
            runTimersLikeGame();
            // Trace at 100 ms: ticks at 0.1 and 0.2 s bring the count to 2. On that first count of
            // 2 the handler resets the timer to 0 and restarts it. Ticks at 0.3 and 0.4 s bring
            // the count back to 2, and this time there is no reset because resets is already 1.
            // The tick at 0.5 s makes 3 and completes the timer.
            var timer = _timers.createTimer(100, 3);
            int completions = 0;
            int resets = 0;
            timer.onTimer += e =>
            {
                if (timer.currentCount == 2 && resets++ == 0)
                {
                    timer.reset();
                    timer.start();
                }
            };
            timer.onTimerComplete += e => completions++;
            timer.start();

            PlayerLoop.Advance(0.45f);
            Assert.Equal(0, completions);
            Assert.Equal(2, timer.currentCount);

            PlayerLoop.Advance(0.2f);
            Assert.Equal(1, completions);
        }

        [Fact]
        public void XmlAttributeReadsAndTheirDefaults()
        {
            // Attributes are read by name. Booleans parse from "1" and "false".
            var node = XmlDataAdapter.nodeFromText("<item id=\"12\" money=\"1.5\" gift=\"1\" name=\"pie\" off=\"false\"/>");

            Assert.Equal(12, XmlDataAdapter.attrAsInt(node, "id"));
            // With the last argument true, reading an attribute that is present works as usual.
            Assert.Equal(12, node.attrAsInt("id", true));
            Assert.Equal(1.5f, node.attrAsFloat("money"));
            Assert.Equal(1.5, XmlDataAdapter.attrAsDouble(node, "money"));
            Assert.Equal("pie", node.attrAsString("name"));
            Assert.True(node.attrAsBool("gift"));
            Assert.False(node.attrAsBool("off"));
            Assert.True(node.hasOwnProperty("name"));

            // A missing attribute reads as 0, an empty string or false. Only the required read
            // (true) throws KeyNotFoundException.
            Assert.Equal(0, node.attrAsInt("count"));
            Assert.Equal(0, node.attrAsInt("count", false));
            Assert.Equal(0f, node.attrAsFloat("count"));
            Assert.Equal(string.Empty, node.attrAsString("count"));
            Assert.False(node.attrAsBool("count"));
            Assert.False(node.hasOwnProperty("count"));
            Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => node.attrAsInt("count", true));

            // A null node gives the same defaults instead of throwing.
            XmlNode none = null;
            Assert.Equal(0, XmlDataAdapter.attrAsInt(none, "id"));
            Assert.Equal(string.Empty, XmlDataAdapter.attrAsString(none, "id"));
            Assert.False(XmlDataAdapter.hasOwnProperty(none, "id"));
        }

        [Fact]
        public void XmlChildrenAreTheElementsOfThatName()
        {
            // The comment is not an element, so of the four child nodes only three count as
            // children.
            var node = XmlDataAdapter.nodeFromText(
                "<items><prod id=\"1\"/><!-- note --><item id=\"2\"/><prod id=\"3\"/></items>");

            Assert.Equal(3, node.getChildrenAsList().Count);
            Assert.Equal(2, node.countChildrenOfType("prod"));
            // findChild returns the first child that matches, in document order, or null when none
            // does.
            Assert.Equal("3", node.findChild(x => x.attrAsInt("id") > 2).attrAsString("id"));
            Assert.Null(node.findChild(x => x.attrAsInt("id") > 5));
            // Keys come from the "id" attribute of the "prod" children, in document order.
            Assert.Equal(new[] { "1", "3" }, node.getChildrenOfType("prod").asDictionary("id").Keys);

            var ids = "";
            node.foreachChild(x => ids += x.attrAsString("id"), "prod");
            Assert.Equal("13", ids);
        }

        [Fact]
        public void RunningVersionIsActualWhenItIsTheActiveOneOrNewer()
        {
            // The first argument is the active version and the second is the running one. Parts
            // compare as numbers, so 9 is less than 10, and a missing part counts as 0, so 1.0
            // equals 1.0.0.
            Assert.True(VersionComparer.isCurrentVersionActual("1.9", "1.10"));
            Assert.False(VersionComparer.isCurrentVersionActual("1.10", "1.9"));
            Assert.True(VersionComparer.isCurrentVersionActual("1.0.0", "1.0"));
            Assert.False(VersionComparer.isCurrentVersionActual("1.0.1", "1.0"));
            Assert.True(VersionComparer.isCurrentVersionActual("0.0.0", "1.0"));
        }

        [Fact]
        public void DurationAlwaysHasTheTwoPartsTheBonusDoorFormatTakes()
        {
            // Unit suffixes are set in this order: seconds, minutes, hours, days, years.
            DateFormater.setStrings("s", "m", "h", "d", "y");

            // 93784 s is 1 day (86400) plus 7384 s, which gives 2 h (7200) with 184 s left over.
            // Only the two largest parts are shown.
            Assert.Equal("1d^2h", DateFormater.getFormatedDuration(93784, "^"));
            // The second part is shown even when it is zero, and short durations still start from
            // minutes.
            Assert.Equal("2h^0m", DateFormater.getFormatedDuration(7200, "^"));
            Assert.Equal("0m^45s", DateFormater.getFormatedDuration(45, "^"));
            // 65 s is one minute and five seconds, with the seconds padded to two digits.
            Assert.Equal("1:05", DateFormater.secToTimeString(65, ":"));
        }

        [Fact]
        public void EncryptedStoredValueReadsBackAsMUserReadsIt()
        {
            var stored = SecureData.EncryptRijndael("2200", "needToOverrideSalt");

            // The dashes in the stored text are removed before decrypting. The stored form is not
            // the plain number, yet it decrypts back to 2200.
            var tmp = stored.Replace("-", string.Empty);
            Assert.False(System.Linq.Enumerable.All(tmp, char.IsDigit));
            Assert.Equal(2200, int.Parse(SecureData.DecryptRijndael(tmp, "needToOverrideSalt")));
        }

        [Fact]
        public void UserGuidIsMadeOnceAndKept()
        {
            // The id is kept in PlayerPrefs. A new provider over the same file returns it again,
            // another file gets a different id, and switching back gives the first id again.
            var guid = new UserGuidProvider().getGuid();

            Assert.False(string.IsNullOrEmpty(guid));
            Assert.Equal(guid, new UserGuidProvider().getGuid());

            var file = PlayerPrefs.filePath;
            PlayerPrefs.filePath = Path.Combine(_folder, "other install.json");
            Assert.NotEqual(guid, new UserGuidProvider().getGuid());
            PlayerPrefs.filePath = file;
            Assert.Equal(guid, new UserGuidProvider().getGuid());
        }
    }
}
