/*
 * Fortune wheel model contract: close, show a reward from a flag and an integer value, and return
 * an AdvertismentXmlWrapper.
 */
using System;
using Engine;
using UnityEngine;
using Xmls;

namespace Kitchen {
    public interface IFortuneWheelPopupModel : IWindowModel, Engine.IObservable {
        void close();
        void showReward(bool b, int awardValue);
        AdvertismentXmlWrapper advertismentXmlWrapper();
    }
}
