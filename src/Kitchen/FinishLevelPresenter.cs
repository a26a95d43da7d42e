namespace Kitchen
{
	using System.Collections.Generic;
	using Engine;
	using Engine.Localization;
	using Models;
	using Social;

	/// <summary>
	/// Turns the result screen's buttons into the model's close results.
	/// </summary>
	public class FinishLevelPresenter : IWindowPresenter
	{
		private readonly ISocialManager _socialManager;
		private readonly ILocalization _localization;
		private FinishLevelModel _model;

		public FinishLevelPresenter(ISocialManager socialManager, ILocalization localization)
		{
			_socialManager = socialManager;
			_localization = localization;
		}

		public IFinishLevelModel model
		{
			get { return _model; }
		}

		public void init(IWindowModel model, IWindowView view)
		{
			_model = (FinishLevelModel)model;
		}

		public void destroy() { }

		/// <summary>
		/// Runs once the screen is laid out; the screen itself needs nothing more here.
		/// </summary>
		public void endLevelCheck() { }

		/// <summary>
		/// The friends ranked on this level, then one friend to challenge (score 0).
		/// </summary>
		public List<FriendListData> getFriendsData()
		{
			return app.Game.instance.user.getFriendsDataForChallenge(_model.level.ToString());
		}

		public void closePressed()
		{
			_model.close(new FinishLevelModel.Result(FinishLevelModel.Result.CANCEL));
		}

		public void nextPressed(bool share)
		{
			if (share && _socialManager.isLoggedIn)
			{
				_socialManager.wallPost(_localization["FINISH_LEVEL_PUBLISH_TEXT"], null);
			}
			_model.close(new FinishLevelModel.Result(FinishLevelModel.Result.NEXT));
		}

		public void shopPressed()
		{
			_model.close(new FinishLevelModel.Result(FinishLevelModel.Result.SHOP, _model.level));
		}

		public void invitePressed()
		{
			_model.close(new FinishLevelModel.Result(FinishLevelModel.Result.INVITE));
		}

		public void connectPressed()
		{
			_socialManager.login(ok => { });
		}

		public void challengeFriendPressed(string uid)
		{
			_model.challenge(uid);
		}
	}
}
