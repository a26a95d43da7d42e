/*
 * View for the NewTechnics window: on Start it picks a random tooltip for its bubble, and it sends
 * close and shop presses to the presenter received in init. library is public so item rows can
 * load icons through it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using Engine.Localization;
using app;
using kitchenLib.uiLib;

namespace Kitchen
{
	public class NewTechnicsView : MonoBehaviour, INewTechnicsView
	{
        public Text itemNames;
        public Text bubbleTf;

        [Inject]
		public ILibrary library;

		[Inject]
		ILocalization _localization;

		INewTechnicsPresenter _presenter;

		public GameObject getGameObject()
		{
			return gameObject;
		}

        #region From MonoBehaviour

        void Start()
        {
			System.Random rand = new System.Random();
			// Next excludes its upper bound, so a count of 5 gives a tooltip id from 1 to 4.
			int id = rand.Next(1, int.Parse(Game.instance.getText("TOOLTIPS_NEW_TECHNIC_COUNT")));
			bubbleTf.text = _localization["TOOLTIPS_NEW_TECHNIC_" + id];
        }

		#endregion

		public void init(Engine.IWindowPresenter presenter)
		{
			_presenter = (INewTechnicsPresenter)presenter;
		}

		public void closePressed()
		{
			_presenter.closePressed();
		}

		public void toShopPressed()
		{
			_presenter.toShopPressed();
		}
	}
}
