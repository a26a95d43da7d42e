/*
 * Reward popup presenter contract: handles close presses, looks up sprites by key and exposes its
 * model.
 */
using Engine;
using Models;
using UnityEngine;

namespace Kitchen {
    public interface IChiefRewardPopupPresenter : IWindowPresenter {
        void         closePressed();
        Sprite       getImage(string idKey);
        IChiefRewardPopupModel model { get; }
    }
}
