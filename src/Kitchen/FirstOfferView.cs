/*
 * View for the first-offer window. It fills its serialized offer items from server data and, on a
 * buy press, plays a coin sound and passes the item's purchase id to the presenter.
 */
using System.Collections.Generic;
using Engine;
using UnityEngine;
using LitJson;
using sound;
using utils;
using Zenject;

namespace Kitchen
{
    public class FirstOfferView : MonoBehaviour, IWindowView
    {
        [Inject]
        private ILog _log;

        [Inject]
        private readonly TSounds _tSounds;

        [SerializeField]
        private List<FirstOfferItemView> _offerItems;

        public FirstOfferView()
        {
        }

        private FirstOfferPresenter _presenter;

        public GameObject getGameObject()
        {
            return gameObject;
        }

        public void init(IWindowPresenter presenter)
        {
            _presenter = (FirstOfferPresenter)presenter;
        }

        public void closePressed()
        {
            _presenter.closePressed();
        }

        public void buyPressed(FirstOfferItemView offerItem)
        {
            _tSounds.PlaySound(SoundConstants.MONEY_PICKUP, 0, false);
            _presenter.buyPressed(offerItem.purchaseId);
        }

        /// <summary>
        /// Items are filled by index, so data needs at least as many entries as _offerItems; fewer
        /// entries make the indexer throw, and extra ones are ignored.
        /// </summary>
        public void setFirstOfferView(List<JsonData> data)
        {
            for (int i = 0; i < _offerItems.Count; i++)
            {
                _offerItems[i].serverData(data[i]);
            }
        }
    }
}
