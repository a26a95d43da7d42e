/*
 * A countdown window built as a view, a model and a presenter. In Start the view copies seconds
 * from the model, shows them, and starts a 1000 ms timer. Each tick redraws the text and then
 * decrements. At zero the tick calls the presenter's timeOver, which closes the window through the
 * model. Close, next and timeout each end the same way, with a closeWindow call that passes no
 * result.
 */
using UnityEngine;
using System;
using Engine;
using Engine.Time;
using Zenject;
using Models;
using UnityEngine.UI;
using utils;

#pragma warning disable 0169

namespace Kitchen 
{
	public class TWarningUpdateView : MonoBehaviour, IWindowView 
	{
		public Text timerTextField;
		private WarningUpdatePresenter _presenter;
		private WarningUpdateModel _model;

		private long _seconds;
		
		private Timer _timer;
		
		[Inject]
		private ITimersManager _timersManager;

		public virtual GameObject getGameObject() 
		{
			return gameObject;
		}

		public virtual void init(IWindowPresenter presenter) 
		{
			_presenter = (WarningUpdatePresenter)presenter;
		}
		
		private void Start()
		{
			_model = (WarningUpdateModel)_presenter.model;
			
			_seconds = _model.seconds;
			
			// Shows the starting value before the first tick.
			timerTextField.text = _seconds.SecToTime();
			
			_timer = _timersManager.createTimer(1000);
			_timer.onTimer += timerTicHandler;
			_timer.start();
		}

		private void timerTicHandler(TimerEvent type)
		{
			// The text is drawn before the decrement. Example: with 2 seconds, the first tick
			// shows 2 and drops to 1, the second shows 1 and drops to 0, and the third shows 0 and
			// calls timeOver.
			timerTextField.text = _seconds.SecToTime();
			
			if (_seconds <= 0)
			{
				// Stopping the timer and removing the handler here means timeOver is called only
				// once.
				if (_timer != null)
				{
					_presenter.timeOver();
					
					_timer.stop();
					
					_timer.onTimer -= timerTicHandler;
				}
			} else
			{
				_seconds--;
			}
		}

		public void closePressed()
		{
			_presenter.close();
		}
		
		public void nextButton()
		{
			_presenter.nextPressed();
		}
		

		public void OnDestroy()
		{
			// Covers a window that is closed before the countdown ends.
			if (_timer != null)
			{
				_timer.stop();
				_timer.onTimer -= timerTicHandler;
			}
		}
	}

	public class WarningUpdateModel : IWarningUpdateModel 
	{
		public bool isShowComplete = false;

		# region IObservable implementation

		public System.Action<string, object, object> OnChanged { get; set; }

		#endregion
		private readonly IUIManager _uiManager;
		
		private long _seconds;
		
		public long seconds 
		{
			get {
				return _seconds;
			}

			set {
				_seconds = value;
			}
		}

		public WarningUpdateModel(IUIManager uiManager) 
		{
			_uiManager = uiManager;
		}

		public void init() 
		{
		}
		
		public void destroy() 
		{
		}
		
		public void close()
		{
			_uiManager.closeWindow(this);
		}
		
		/// <summary>
		/// next, close and timeOver behave identically: each closes the window without a Result.
		/// </summary>
		public void next()
		{
			_uiManager.closeWindow(this);
		}

		public void timeOver()
		{
			_uiManager.closeWindow(this);
		}
		
		public class Result 
		{
			public const string PLAY = "RESULT_PLAY";
			public const string CANCEL = "RESULT_CANCEL";
			
			public readonly string type;

			public Result(string type)
			{
				this.type = type;
			}
		}
	}

	public class WarningUpdatePresenter : IWarningUpdatePresenter 
	{
		private IWarningUpdateModel _model;

		public IWarningUpdateModel model {
			get {
				return _model;
			}
		}

		public void init(IWindowModel model, IWindowView view) 
		{
			_model = (IWarningUpdateModel)model;
		}

		public void destroy() 
		{
		}

		public void close()
		{
			_model.close();
		}
		
		public void nextPressed()
		{
			_model.next();
		}
		
		public void timeOver()
		{
			_model.timeOver();
		}
	}
	
	public class WarningUpdateWindow : Window 
	{
		public WarningUpdateWindow(IWindowModel model, IWindowView view, IWindowPresenter presenter) : base(model, view, presenter) 
		{
		}
	}
}
