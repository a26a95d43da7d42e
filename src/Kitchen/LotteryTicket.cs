/*
 * Runs a nine-cell lottery ticket. Clicking a cell records its index and asks the server to use a
 * ticket. On success, the awarded coefficient is read from the response, and the cells are filled:
 * the clicked cell shows the award, and the others show a random mix of coefficients from the
 * first cohort of the lottery offer plus extra copies of the award. clearAnimation then reveals
 * the reward and the take button and passes the award to the callback given to init.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using app;
using LitJson;
using Net;
using UnityEngine;
using UnityEngine.UI;
using utils;

namespace Kitchen {
    public class LotteryTicket : MonoBehaviour {
        private IServerFacade _serverFacade;
        private const int CELLS = 9;
        [SerializeField] private GridLayoutGroup _scrollGrid;
        [SerializeField] private List<LotteryTicketCell> _cells;
        [SerializeField] private Animations.AnimatorControllerHelper _animation;
        [SerializeField] private Button _takeButton;
        [SerializeField] private Text _rewardTf;
        [SerializeField] private GameObject _award;
        private Action<double> _onClick;
        private double _rewardCellId;
        private float _factor;

        public void init(Action<double> onClick, IServerFacade serverFacade) {
            _onClick = onClick;
            _serverFacade = serverFacade;
            _animation.gameObject.SetActive(false);
            _takeButton.gameObject.SetActive(false);
            _award.SetActive(false);
            for (int i = 0; i < _cells.Count; i++) {
                _cells[i].init(i, onCellClick);
            }
        }
        /// <summary>
        /// The cell index is stored before the request, because createRewards needs it to place the
        /// award.
        /// </summary>
        private void onCellClick(double cellId) {
            _rewardCellId = cellId;
            _serverFacade.useLotteryTicket(createRewards, onErrorUseTicket);
        }
        private void onErrorUseTicket(object data = null) {
            Debug.LogFormat("ERROR USE TICKET");
        }
        private void onFrame() {
            _onClick.Invoke(_factor);
        }
        private void createRewards(object obj) {
            System.Random random = new System.Random();
            List<double> factors = new List<double>();
            XmlNode specialOffer = Game.instance.specialOffersXML.getLottery();
            List<XmlNode> cohorts = XmlDataAdapter.getChildrenOfType(specialOffer["cohorts"], "cohort");
            XmlNode cohort = cohorts[0];
            List<XmlNode> rewards = XmlDataAdapter.getChildrenOfType(cohort["rewards"], "reward");
            _animation.gameObject.SetActive(true);
            _animation.StopCurrentAnimator(true);
            JsonData jsonObj = obj as JsonData;
            JsonData bk = jsonObj["bk"];
            // Award coefficient from "bk"."c". Only a value above 1 is saved to the user as bank
            // factor, with "at" as its time.
            _factor = float.Parse(bk["c"].ToString());
            if (_factor > 1) {
                Game.instance.user.bankFactorTime = Convert.ToInt32(bk["at"].ToString());
                Game.instance.user.bankFactor = _factor;
            }
            foreach (XmlNode item in rewards) {
                factors.Add(XmlDataAdapter.attrAsDouble(item, "coefficient"));
            }
            // One copy of the award is taken out of the pool, and the pool is then cut at random
            // down to 4 other coefficients.
            if (factors.IndexOf(_factor) != -1) {
                factors.RemoveRange(factors.IndexOf(_factor), 1);
            }
            while (factors.Count > 4) {
                factors.RemoveRange(random.Next(0, factors.Count - 1), 1);
            }

            // Two of the four remaining values are duplicated and two award copies added, giving 4
            // + 2 + 2 = 8 values, one for each cell other than the clicked one.
            List<int> twoElementsIndexes = new List<int> { 0, 1, 2, 3 };
            int index = random.Next(0, twoElementsIndexes.Count - 1);
            int indexFirst = twoElementsIndexes[index];
            twoElementsIndexes.RemoveAt(index);
            int indexSecond = random.Next(0, twoElementsIndexes.Count - 1);
            int indexSecon = twoElementsIndexes[indexSecond];
            twoElementsIndexes.RemoveAt(indexSecond);

            factors.Add(factors[indexFirst]);
            factors.Add(factors[indexSecon]);
            factors.Add(_factor);
            factors.Add(_factor);

            // The clicked cell always gets the award. Each other cell draws and removes a random
            // entry, so the award shows on three cells in total.
            for (int i = 0; i < CELLS; i++) {
                if (i == _rewardCellId) {
                    _cells[i].setFactor(_factor, _factor);
                }
                else {
                    int index1 = random.Next(0, factors.Count-1);
                    double factor = factors[index1];
                    factors.RemoveAt(index1);
                    _cells[i].setFactor(factor, _factor);
                }
                
            }
            _animation.PlayCurrentAnimator("coins", true);
        }

        /// <summary>
        /// Hides the animation, shows the take button and the award text, and hands the award to
        /// the init callback.
        /// </summary>
        public void clearAnimation() {
            _animation.gameObject.SetActive(false);
            _takeButton.gameObject.SetActive(true);
            _rewardTf.text = _factor.ToString();
            _award.SetActive(true);
            onFrame();
        }
    }
}
