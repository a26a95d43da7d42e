/*
 * Relays model events and view clicks for the daily bonus window. init subscribes to the model's
 * OnChanged and destroy unsubscribes. Only the initDailyBonus event is handled: it passes the item
 * list and the server JSON to the view.
 */
using System.Collections.Generic;
using DarkTonic.MasterAudio;
using Engine;
using kitchenLib;
using LitJson;
using UnityEngine;

namespace Kitchen {
	public class DailyBonusPresenter : IDailyBonusPresenter {
		private IDailyBonusModel _model;
		private DailyBonusView _view;

		public IDailyBonusModel model {
			get { return _model; }
		}

		public DailyBonusView view {
			get { return _view; }
		}

		public void init(Engine.IWindowModel model, Engine.IWindowView view) {
			_model = (IDailyBonusModel)model;
			_view = (DailyBonusView)view;
			_model.OnChanged += OnChanged;
		}

		/// <summary>
		/// Any other event name is ignored.
		/// </summary>
		private void OnChanged(string fineldname, object dayData, object newVal) {
			switch (fineldname) {
				case "initDailyBonus":
					view.initDaysPanel(newVal as List<DailyBonusItemData>, dayData as JsonData);
					break;
			}
		}

		public void closePressed() {
			_model.close();
		}

		public void receivePressed(bool isShare) {
			_model.receive(isShare);
		}

		public void destroy() {
			_model.OnChanged -= OnChanged;
		}
	}
}
