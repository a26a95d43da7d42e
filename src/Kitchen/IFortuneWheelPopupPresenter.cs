/*
 * Fortune wheel presenter contract: reacts to close and stop presses, shows rewards, and serves
 * int-to-int probability tables and per-attempt reward XML nodes.
 */
using System.Collections.Generic;
using System.Xml;
using Engine;

namespace Kitchen {
    public interface IFortuneWheelPopupPresenter : IWindowPresenter {
        void         closePressed();
        void         stopPressed();
        void         showReward(bool b, int awardValue);
        Dictionary<int, int> probabilitiesData(int num);
        XmlNode rewardsData(int attempt);
    }
}
