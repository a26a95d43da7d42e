/*
 * Drives the birthday window through the gift view: init switches that view to its birthday
 * layout, and both buttons close the model, true for cancel. getImage always returns null.
 */
using Engine;
using UnityEngine;
using Zenject;

namespace Kitchen
{
	public class THappyBirthdayPresenter : ITHappyBirthdayPresenter
	{
		private ITHappyBirthdayModel _model;
		private GiftFromFriendsView _view;

		public void init(IWindowModel model, IWindowView view)
		{
			_model = (ITHappyBirthdayModel)model;
			_view = (GiftFromFriendsView)view;
			_view.initBirthdayGift();
		}
		
		public void destroy()
		{
		}
		
		public void closePressed()
		{
			_model.close(true);
		}
		
		public void getPressed()
		{
			_model.close(false);
		}
		
		public Sprite getImage(string idKey)
		{
			return null;
		}
	}
}
