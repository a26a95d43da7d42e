/*
 * Offer shown when a kitchen level runs out. It pauses the game, lists the level goals, runs a
 * ten-second countdown and sells either extra time or extra clients, depending on the model's
 * timeEndedState. A purchase goes through the server facade. The matching handler then deducts
 * money, resumes play and closes the window. If the countdown ends, the window closes; if money is
 * short, the bank opens.
 */
using app;
using Zenject;
using UnityEngine;
using UnityEngine.UI;
using Engine.Localization;
using utils;
using kitchenLib;
using System.Collections;
using System.Collections.Generic;
using System.Xml;
using Engine;
using Net;
using System;

namespace Kitchen
{
	public class ContinuationView: MonoBehaviour, IWindowView {


		[SerializeField] private Text timerText;
		[SerializeField] private Text _costText;
		[SerializeField] private Text _buyButtonLabel;
		[SerializeField] private Text _popupText;
		[SerializeField] GameObject _tasksScrollContent;
		[SerializeField] GameObject _taskItemPrefab;

		private TContinuationPresenter _presenter;
		private float _currCountdownValue;

		[Inject] DiContainer _container;
		int _cost;
		/// <summary>
		/// Copied from the model in Start. True offers extra seconds; false offers extra clients.
		/// </summary>
		bool _timeEndedState;
		string _id;
		[Inject] ILocalization _localization;
		[Inject] readonly IUIManager _uiManager;

		IRandom _random;
		IServerFacade _serverFacade;

		Coroutine _timerCoroutine;

		public GameObject getGameObject() {
			return gameObject;
		}

		public void init(IWindowPresenter presenter) {
			_presenter = (TContinuationPresenter) presenter;
		}

		void Start() {
			// init must set the presenter before Start runs, because the model is reached through
			// it.
			this._timeEndedState = this._presenter.model.timeEndedState;
			

			// A transient binding makes each Resolve in initTaskPanel build a new prefab copy.
			// OnDestroy removes the binding.
			this._container.Bind<TaskItemView>().FromComponentInNewPrefab(this._taskItemPrefab).AsTransient();
			this._random = this._container.Resolve<IRandom>();
			this._serverFacade = this._container.Resolve<IServerFacade>();


			// Cost and id come from game XML item 201 when time has ended. Otherwise they come
			// from the first item of type continuation.
			if (_timeEndedState) {
				XmlNode itemData = app.Game.instance.gameXML.getItem(201);
				this._cost = itemData.attrAsInt("money");
				this._id = itemData.attrAsString("id");
			} else {
				this._cost = XmlDataAdapter.getChildrenOfType(Game.instance.gameXML["items"], "continuation")[0].attrAsInt("money");
				this._id = XmlDataAdapter.getChildrenOfType(Game.instance.gameXML["items"], "continuation")[0].attrAsString("id");
			}

			this._buyButtonLabel.text = app.Game.instance.getText(_timeEndedState ? "ADD_15_SECONDS" : "CONTINUE_ADD");
			this._costText.text = _cost.ToString();

			
			initTaskPanel();

			// Both the kitchen and the game stay paused while the offer is open.
			TKitchen.instance.paused = app.Game.instance.paused = true;
			this._timerCoroutine = StartCoroutine(this.startCountdown(10f));



			// popup
			if (_localization.containsString("TOOLTIPS_CONTINUE_COUNT") &&
				!string.IsNullOrEmpty(_localization["TOOLTIPS_CONTINUE_COUNT"])) {

				// The tooltip count is read as a localized number and bounds the random tooltip
				// index. Without it, the first tooltip is used.
				int randomPopupIndex = _random.Range(0, Convert.ToInt32(app.Game.instance.getText("TOOLTIPS_CONTINUE_COUNT")) - 1);

				this._popupText.text = app.Game.instance.getText("TOOLTIPS_CONTINUE_" + randomPopupIndex);
			} else {
				this._popupText.text = app.Game.instance.getText("TOOLTIPS_CONTINUE_" + 0);
			}
		}



		public void closePressed() {
			this._presenter.closePressed();
		
		}

		public void goToMap() {
			TKitchen.instance.clip.kitchenFinished(new KitchenResult()
			{
				type = "RESULT_LOSE",
				loc = TKitchen.instance.loc,
				gold = TKitchen.progress.g,
				stars = TKitchen.instance.loc.getStars(),
				oldStarsCount = TKitchen.instance._oldCountGold
			});
		}

		public void buyPressed() {
			this._presenter.buyPressed();

			// The countdown is stopped first so it cannot close the window while the purchase is
			// pending.
			StopCoroutine(this._timerCoroutine);

			// With too little money, the bank opens once the online check passes. The countdown
			// stays stopped and nothing is bought.
			if (app.Game.instance.user.money < this._cost) {
			
				OnlineChecker.checkOnline(() => {
					BankModel.show(false, this._uiManager, -1, this._serverFacade);
				});
				
				return;
			}

			if (this._timeEndedState) {
				this._serverFacade.itemsBuy(this.addTimeHandler, null, this._id, true);
			} else {
				this._serverFacade.itemsBuy(addClientsHandler, null, this._id, true);
			}

			TKitchen.instance.stay = true;
		}

		/// <summary>
		/// Runs after a successful time purchase. It charges the price of item 201, adds it to
		/// spentMoneyByLevel, resumes play, adds time and reports the purchase, then closes the
		/// window.
		/// </summary>
		void addTimeHandler(object o) {
			XmlNode itemData =  app.Game.instance.gameXML.getItem(201);
			app.Game.instance.user.spentMoneyByLevel += itemData.attrAsInt("money");
			app.Game.instance.user.money -= itemData.attrAsInt("money");
			TKitchen.instance.paused = app.Game.instance.paused = false;
			TKitchen.instance.addTimeHandler();

			analytics.DevToDevController.instance.inAppPurchase(
								        app.Game.instance.getText("ITEMS_PROD_ID_" + itemData.attrAsInt("id")),
								        "booster",
								        1,
								        new System.Collections.Generic.Dictionary<string, int>() { { "money", itemData.attrAsInt("money") } });

			_presenter.closePressed();
		}

		/// <summary>
		/// Runs after a successful continuation purchase. It charges the price of the first
		/// continuation item, adds clients, resumes play and reports the purchase, then closes the
		/// window.
		/// </summary>
		void addClientsHandler(object o) {


			app.Game.instance.user.money -= XmlDataAdapter.getChildrenOfType(Game.instance.gameXML["items"], "continuation")[0].attrAsInt("money");

			TKitchen.instance.additionalClients();
			TKitchen.instance.paused = app.Game.instance.paused = false;

			analytics.DevToDevController.instance.inAppPurchase(
								        "continue_game_"+XmlDataAdapter.getChildrenOfType(Game.instance.gameXML["items"], "continuation")[0].attrAsInt("id"),
								        "continue_game",
								        1,
								        new System.Collections.Generic.Dictionary<string, int>() { { "money", XmlDataAdapter.getChildrenOfType(Game.instance.gameXML["items"], "continuation")[0].attrAsInt("money") } });

			_presenter.closePressed();

		}

		void initTaskPanel()
		{

			// The money goal is always listed. A lost-clients goal follows when the level allows
			// losing clients; otherwise a dish goal follows when the level needs dishes. At most
			// two rows appear.
			var emptyTasksData = new List<ContinuationTaskData>();

			emptyTasksData.Add(new ContinuationTaskData()
			{
				type = ContinuationTaskData.taskType.gold,
				taskLabel = app.Game.instance.getText("GOAL_MONEY"),
				taskScore = TKitchen.instance.gold + "/" + TKitchen.instance.loc.location.goldForStar1,
				isTaskDone = TKitchen.instance.gold >= TKitchen.instance.loc.location.goldForStar1
			});

			if (TKitchen.instance.possibleToLose > 0)
			{
				emptyTasksData.Add(new ContinuationTaskData()
				{
					type = ContinuationTaskData.taskType.clients,
					taskLabel = app.Game.instance.getText("GOAL_LOST"),
					taskScore = TKitchen.instance.visitorsLost + "/" + TKitchen.instance.possibleToLose,
					isTaskDone = TKitchen.instance.visitorsLost < TKitchen.instance.possibleToLose
				});

				DevToDev.CustomEventParams addParams = new DevToDev.CustomEventParams();
				addParams.AddParam("LevelType_id", TKitchen.instance.loc.id+1);
				addParams.AddParam("Coins_earned_continue", TKitchen.instance.gold);
				addParams.AddParam("Customers_lost", TKitchen.instance.visitorsLost);
				analytics.DevToDevController.instance.customEvent("LevelType", addParams);
			}else if(TKitchen.instance.essentialDishNeed>0){

				emptyTasksData.Add(new ContinuationTaskData()
				{
					type = ContinuationTaskData.taskType.dish,
					taskLabel = app.Game.instance.getText("GOAL_DISH"),
					taskScore = TKitchen.instance.essentialDishCount + "/" + TKitchen.instance.essentialDishNeed,
					isTaskDone = TKitchen.instance.essentialDishCount >= TKitchen.instance.essentialDishNeed
				});

				

				DevToDev.CustomEventParams addParams = new DevToDev.CustomEventParams();
				addParams.AddParam("LevelType_id", TKitchen.instance.loc.id+1);
				addParams.AddParam("Coins_earned_continue", TKitchen.instance.gold);
				addParams.AddParam("Dish_cook", TKitchen.instance.essentialDishCount);
				analytics.DevToDevController.instance.customEvent("LevelType", addParams);
			}


			foreach( ContinuationTaskData oData in emptyTasksData ) {
				TaskItemView itemView = _container.Resolve<TaskItemView>();
				GameObject go = itemView.gameObject;
				go.transform.SetParent(_tasksScrollContent.transform);
				// SetParent keeps the world transform, so the local scale is reset to 1 after
				// reparenting.
				go.transform.localScale = new Vector2(1, 1);

				TaskItemView itemViewComponent = go.GetComponent<TaskItemView>();
				itemViewComponent.setData(oData);
			}
		}




        /// <summary>
        /// Starting from 10, it shows 10 down to 0, one value per second. At 0 it closes the window
        /// and shows the unhappy character. The loop ends once the value drops to -1.
        /// </summary>
        public IEnumerator startCountdown(float countdownValue = 10)
        {
			this._currCountdownValue = countdownValue;

			while(this._currCountdownValue >= 0) {
				this.timerText.text = this._currCountdownValue.ToString();
				
				if(this._currCountdownValue <= 0){
					closePressed();
					TKitchen.instance.ShowUnHappyPers();
				}

				yield return new WaitForSeconds(1f);
				this._currCountdownValue--;
			}
		}

		public void OnDestroy() {
			// Only the game pause is cleared here, not the kitchen pause. Removing the binding
			// lets the next window bind the prefab again.
			app.Game.instance.paused = false;
			this._container.Unbind<TaskItemView>();
		}
	}
}
