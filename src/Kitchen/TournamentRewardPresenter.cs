namespace Kitchen
{
	using System.Collections.Generic;
	using System.Xml;
	using Engine;
	using UnityEngine;

	/// <summary>
	/// Shows the tournament reward in the shared gift view and routes its buttons to the model.
	/// </summary>
	public class TournamentRewardPresenter : ITourneyGiftGeneralPresenter
	{
		private ITournamentRewardModel _model;
		private GiftFromFriendsView _view;

		public void init(IWindowModel model, IWindowView view)
		{
			_model = (ITournamentRewardModel)model;
			_view = (GiftFromFriendsView)view;
			_model.OnChanged += OnChanged;
		}

		private void OnChanged(string field, object o, object items)
		{
			if (field == "reward")
			{
				_view.initTournament((List<XmlNode>)items);
			}
		}

		public void destroy()
		{
			_model.OnChanged -= OnChanged;
		}

		public Sprite getImage(string idKey)
		{
			return _model.getImage(idKey);
		}

		public void closePressed()
		{
			_model.close();
		}

		public void getPressed()
		{
			_model.getReward();
		}
	}
}
