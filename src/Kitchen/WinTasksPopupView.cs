/*
 * Builds the task rows by cloning a hidden template row under the template's own parent. Each
 * showTasks call destroys the previous rows and rebuilds them from the given list. A row's button
 * click travels through onRowChanged to the presenter, which asks the model for that task's
 * reward.
 */
namespace Kitchen
{
	using System.Collections.Generic;
	using app;
	using Engine;
	using Engine.Localization;
	using Models;
	using UnityEngine;
	using Zenject;

	/// <summary>
	/// One row per task of the map; completeTask is the row of the first finished task whose
	/// reward is still to collect, null when there is none.
	/// </summary>
	public class WinTasksPopupView : MonoBehaviour, IWindowView
	{
		public GameObject chiefPerson;
		public WinTaskItemView taskTemplate;

		[Inject] private DiContainer _container;
		[Inject] private ILibrary _library;
		[Inject] private ILocalization _localization;

		private WinTasksPopupPresenter _presenter;
		private readonly List<WinTaskItemView> _rows = new List<WinTaskItemView>();

		public WinTaskItemView completeTask { get; private set; }

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (WinTasksPopupPresenter)presenter;
			// The template stays hidden so only its clones show; each clone is activated right
			// after it is made.
			taskTemplate.gameObject.SetActive(false);
		}

		public void showTasks(List<Task> tasks)
		{
			foreach (var row in _rows)
			{
				Destroy(row.gameObject);
			}
			_rows.Clear();
			completeTask = null;
			foreach (var task in tasks)
			{
				// Instantiating through the DiContainer lets the clone's injected fields be filled
				// like any other injected object.
				var row = _container.InstantiatePrefab(taskTemplate.gameObject, taskTemplate.transform.parent).GetComponent<WinTaskItemView>();
				row.gameObject.SetActive(true);
				row.setData(task, _library.createObject<Sprite>(task.pic), _localization);
				// Assignment rather than +=, so each row has exactly this one handler.
				row.OnChanged = onRowChanged;
				if (completeTask == null && task.complete && !task.isReceivedReward)
				{
					completeTask = row;
				}
				_rows.Add(row);
			}
		}

		void onRowChanged(string field, object task, object row)
		{
			if (field == WinTaskItemView.BUTTON_CLICK)
			{
				_presenter.getRewardPressed((Task)task);
			}
		}

		public void closePressed()
		{
			_presenter.closePressed();
		}
	}
}
