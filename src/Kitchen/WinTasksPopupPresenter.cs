/*
 * Links WinTasksModel to WinTasksPopupView: init casts both and subscribes to the model's
 * OnChanged, reward and close presses go back to the model, and destroy removes the handler again.
 */
namespace Kitchen
{
	using Engine;
	using Models;

	/// <summary>
	/// Redraws the task rows whenever the model's tasks change.
	/// </summary>
	public class WinTasksPopupPresenter : IWindowPresenter
	{
		private WinTasksModel _model;
		private WinTasksPopupView _view;

		public void init(IWindowModel model, IWindowView view)
		{
			_model = (WinTasksModel)model;
			_view = (WinTasksPopupView)view;
			_model.OnChanged += onModelChanged;
		}

		void onModelChanged(string field, object oldValue, object newValue)
		{
			if (field == WinTasksModel.field_tasks)
			{
				// Reads _model.tasks rather than newValue; the model raises the event with that
				// same list.
				_view.showTasks(_model.tasks);
			}
		}

		public void getRewardPressed(Task task)
		{
			_model.getReward(task);
		}

		public void closePressed()
		{
			_model.close();
		}

		public void destroy()
		{
			_model.OnChanged -= onModelChanged;
		}
	}
}
