namespace Kitchen
{
	using System;
	using Engine;

	/// <summary>
	/// Tournament reward notice: keeps the reward a message hands over for the view to show.
	/// </summary>
	public class TournamentRewardModel : INoConnectionModel
	{
		private readonly IUIManager _uiManager;

		public TournamentRewardModel(IUIManager uiManager)
		{
			_uiManager = uiManager;
		}

		public Action<string, object, object> OnChanged { get; set; }

		public int reward { get; private set; }

		public void setData(int reward)
		{
			this.reward = reward;
		}

		public void init() { }

		public void destroy() { }

		public void close()
		{
			_uiManager.closeWindow(this);
		}
	}
}
