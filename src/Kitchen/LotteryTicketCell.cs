/*
 * One lottery cell: it reports its index when clicked and, once filled, shows its coefficient,
 * with the purple image when it equals the award.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Kitchen {
    public class LotteryTicketCell : MonoBehaviour {
        [SerializeField]
        public Image back;
        [SerializeField]
        public Image reward;
        [SerializeField]
        public Image rewardPurple;
        [SerializeField]
        public Text rewardTF;
        double _id;
        GameObject _rewardMovie;
        GameObject _clickMovie;
        Action<double> _onClick;

        /// <summary>
        /// The index given here is what onCellClick reports.
        /// </summary>
        public void init(int id, Action<double> onClick) {
            _id = id;
            _onClick = onClick;
        }

        public void onCellClick() {
            _onClick.Invoke(_id);
        }

        /// <summary>
        /// Matches by exact double equality against the award value, then hides the cover image.
        /// </summary>
        public void setFactor(double factor, double rewardFactor) {
            if (factor == rewardFactor) {
                reward.gameObject.SetActive(false);
                rewardPurple.gameObject.SetActive(true);
            }
            else {
                reward.gameObject.SetActive(true);
                rewardPurple.gameObject.SetActive(false);
            }
            rewardTF.text = factor.ToString();
            back.gameObject.SetActive(false);
        }
    }
}
