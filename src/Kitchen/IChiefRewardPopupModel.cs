/*
 * Reward popup model contract: close it, give it an MCharacter, and fetch sprites by key.
 */
using Engine;
using Models;
using UnityEngine;

namespace Kitchen {
    public interface IChiefRewardPopupModel : IWindowModel, IObservable {
        void             close();
        void             setData(MCharacter model);
        Sprite           getImage(string idKey);
    }
}
