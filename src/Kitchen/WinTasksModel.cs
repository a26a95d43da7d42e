namespace Kitchen
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Engine;
	using Models;
	using Net;

	/// <summary>
	/// Tasks of one map. Collecting the reward of a finished task asks the server, then marks the
	/// task rewarded, adds its gold and refreshes the user's list of finished tasks.
	/// </summary>
	public class WinTasksModel : IWindowModel, IObservable
	{
		public const string field_tasks = "tasks";

		private readonly IUIManager _uiManager;
		private readonly IMUser _user;
		private readonly IServerFacade _serverFacade;

		public WinTasksModel(IUIManager uiManager, IMUser user, IServerFacade serverFacade)
		{
			_uiManager = uiManager;
			_user = user;
			_serverFacade = serverFacade;
		}

		public Action<string, object, object> OnChanged { get; set; }

		public int mapId { get; private set; }

		public List<Task> tasks { get; private set; }

		public void setTasksData(int mapId)
		{
			this.mapId = mapId;
			tasks = _user.tasks.Where(task => task.mapId == mapId).ToList();
			this.safeCall(OnChanged, field_tasks, null, tasks);
		}

		public void getReward(Task task)
		{
			_serverFacade.taskRewardGive(result => {
				task.isReceivedReward = true;
				_user.gold += task.reward;
				_user.updateTask();
				this.safeCall(OnChanged, field_tasks, null, tasks);
			}, null, mapId, task.id);
		}

		public void init() { }

		public void destroy() { }

		public void close()
		{
			_uiManager.closeWindow(this);
		}
	}
}
