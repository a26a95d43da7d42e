/*
 * View for the after-bank offer. Start replaces the title with FB_OFFER when the localization has
 * that key. setOfferAfterBankView fills the price, discount and amount texts, and buyPressed sends
 * the stored purchase id to the presenter and plays the money sound.
 */
using Engine;
using Engine.Localization;
using UnityEngine;
using UnityEngine.UI;
using utils;
using Zenject;

namespace Kitchen
{
    public class TOfferAfterBankView : MonoBehaviour, Engine.IWindowView
    {
        [Inject]
        ILog _log;

        [Inject]
        readonly ILocalization _localization;

		[Inject]
		readonly TSounds _tSounds;

        [SerializeField]
        Text _titleText;

		[SerializeField]
		Text _oldCostText;

		[SerializeField]
		Text _buyCostText;

		[SerializeField]
		Text _discounText;

		[SerializeField]
		Text _offerPriceText;

		TOfferAfterBankPresenter _presenter;

        /// <summary>
        /// Empty until setOfferAfterBankView runs, so a buy press before that passes an empty id.
        /// </summary>
        string purchseId = string.Empty;

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(Engine.IWindowPresenter presenter)
        {
            _presenter = (TOfferAfterBankPresenter)presenter;
        }

        public void closePressed()
		{
			_presenter.closePressed();
        }

        public void buyPressed()
        {
            _presenter.buyPressed(purchseId);
			_tSounds.PlaySound(sound.SoundConstants.MONEY_PICKUP);
        }

		public void setOfferAfterBankView(OfferAfterBankData data)
		{
			purchseId = data.purchaseId;
			// The old price takes as its prefix the text before the first space of the buy cost:
			// buyCost "$ 4.99" with oldCost "9.99" shows "$ 9.99".
			string[] deleteDollar = data.buyCost.Split(new char[]{ ' ' });
            _oldCostText.text = deleteDollar[0] + " " + data.oldCost;
            _buyCostText.text = data.buyCost;
            _discounText.text = "-" + data.discountPercent + "%";
			_offerPriceText.text = data.offerAmount.ToString();
		}

		void Start()
		{
            if (_localization.containsString("FB_OFFER"))
			{
				_titleText.text = _localization["FB_OFFER"];
			}
		}
	}
}
