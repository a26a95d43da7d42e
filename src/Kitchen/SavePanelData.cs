/*
 * Carries the reward sprite, count and received flag for the save-progress panel.
 */
namespace Kitchen {
    using UnityEngine;

    public class SavePanelData {
        public bool isRewardReceived;
        public Sprite rewardSprite;
        public int rewardCount;
    }
}
