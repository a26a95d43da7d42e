/*
 * Implements the tutorial-complete window as a view, a presenter and a model. The view shows a
 * share toggle only when the player is logged in socially. On close or retry it passes the toggle
 * state to the presenter, which stores it on the model and then calls the matching model action.
 * The model closes the window with a CANCEL or RETRY Result. If sharing was chosen, it then posts
 * a wall entry built from a flash var and localized texts, and it sends an analytics event when
 * the post callback returns.
 */
using UnityEngine;
using System;
using Engine;
using utils;
using Engine.Localization;
using Zenject;
using Models;
using UnityEngine.UI;
using Social;
using app;

#pragma warning disable 0169

namespace Kitchen 
{
	public class TutorialCompleteView : MonoBehaviour, IWindowView 
	{
		public Toggle shareToggle;
		private TutorialCompletePresenter _presenter;
		[Inject]
		private ILog _log;
		
		[Inject]
		private readonly Social.ISocialManager _social;
		
		public virtual GameObject getGameObject() {
			return gameObject;
		}
		
		public virtual void init(IWindowPresenter presenter) 
		{
			_presenter = (TutorialCompletePresenter)presenter;
			
			// When not logged in, the toggle is hidden and unchecked, so isOn stays false and no
			// wall post is attempted.
			shareToggle.gameObject.SetActive(_social.isLoggedIn);
			
			shareToggle.isOn = _social.isLoggedIn;
		}
		
		public void closePressed()
		{
			_presenter.closePressed(shareToggle.isOn);
		}
		
		public void retryPressed()
		{
			_log.logFormat("[TutorialCompleteView] Кнопка Переиграть");
			_presenter.retryPressed(shareToggle.isOn);
		}
	}

	public class TutorialCompleteModel : ITutorialCompleteModel {
		private readonly IUIManager _uiManager;
		private readonly ILocalization _localization;
		private readonly Social.ISocialManager _socialManager;
		
		private readonly FlashVars _flashVars;
		
		private bool _isShare;
		
		/// <summary>
		/// setData must be called before itemId or itemImageKey are read, because both read
		/// attributes from this item's XML.
		/// </summary>
		private itemsLib.TItem _item;

		public TutorialCompleteModel(
									 IUIManager uiManager,
									 ILocalization localization,
									 Social.ISocialManager socialManager,
									 FlashVars flashVars
									 ) 
		{
			_uiManager = uiManager;
			_localization = localization;
			_socialManager = socialManager;
			_flashVars = flashVars;
		}
		
		public System.Action<string, object, object> OnChanged { get; set; }
		
		/// <summary>
		/// Write-only. The presenter sets it right before retry or close, and those methods read
		/// it.
		/// </summary>
		public bool isShare {
			set {
				_isShare = value;
			}
		}
		
		public int itemId
		{
			get {
				return _item.itemXML.attrAsInt("id");
			}
		}
		public string itemImageKey 
		{
			get {
				return _item.itemXML.attrAsString("pic");
			}
		}
		
		public class Result 
		{
			public const string CANCEL = "RESULT_CANCEL";
			public const string RETRY = "RESULT_RETRY";
			
			public readonly string type;
			public readonly Models.MItem item;
			
			public Result(string type, Models.MItem item = null)
			{
				this.type = type;
				this.item = item;
			}
		}

		public void init() {
		}

		public void destroy() {
		}
		
		public void setData(itemsLib.TItem item)
		{
			_item = item;
		}

		public void retry()
		{
			// The window is closed before any post is made. The Result carries only its type; item
			// stays null.
			_uiManager.closeWindow(this, new Result(Result.RETRY));
			
			if (_isShare)
			{
				postingClose();
			}
		}

		public void close()
		{
			_uiManager.closeWindow(this, new Result(Result.CANCEL));
			
			if (_isShare)
			{
				postingClose();
			}
		}
		
		private void postingClose()
		{
			WallPostData wallData = new WallPostData();
			
			// The link is the STAT_URL flash var with a localized path appended to it.
			wallData.link = _flashVars.getVar(FlashVars.STAT_URL) + _localization["TUTOR_COMPLETE_PUBLISH_HTML_URL_MOBILE"];
            wallData.linkDescription = Game.instance.getText ("TRAINING_PUBLISH_TEXT");
            wallData.linkCaption = Game.instance.getText ("HEAD_TUTOR_POST");

			_socialManager.socialNetwork.wallPost(wallData, wallPostComplete);
		}
		
		/// <summary>
		/// Sends the same analytics event whatever the flag passed to the callback.
		/// </summary>
		private void wallPostComplete(bool obj)
		{
			analytics.DevToDevController.postEvent("typeFbPost8"); 
		}
	}
	

	public class TutorialCompletePresenter : ITutorialCompletePresenter 
	{
		private ITutorialCompleteModel _model;

		public ITutorialCompleteModel model {
			get {
				return _model;
			}
		}

		public void init(IWindowModel model, IWindowView view) 
		{
			// Casts the model to ITutorialCompleteModel; a model of any other type throws
			// InvalidCastException.
			_model = (ITutorialCompleteModel)model;
		}

		public void destroy() 
		{
		}
		
		public void retryPressed(bool isShare)
		{
			_model.isShare = isShare;
			_model.retry();
		}

		public void closePressed(bool isShare)
		{
			_model.isShare = isShare;
			_model.close();
		}
	}

	/// <summary>
	/// Only forwards the model, view and presenter to the base Window.
	/// </summary>
	public class TutorialCompleteWindow : Window 
	{
		public TutorialCompleteWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter) 
		{
		}
	}
}
