/*
 * Connects the friends' gift model to its view: init casts both and subscribes to the model's
 * OnChanged, and a "characterModel" change fills the view with that character's rewards. Button
 * presses go to the model's close, true for cancel and false for claim; destroy unsubscribes, so
 * init must have run first.
 */
using Engine;
using UnityEngine;
using Zenject;
using Models;

namespace Kitchen
{
	public class GiftFromFriendsPresenter : IGiftFromFriendsPresenter
	{
		private IGiftFromFriendsModel _model;
		private GiftFromFriendsView _view;

		public void init(IWindowModel model, IWindowView view)
		{
			_model = (IGiftFromFriendsModel)model;
			_view = (GiftFromFriendsView)view;
            _model.OnChanged += OnChanged;
		}

		private void OnChanged(string field, object o, object arg3)
		{
			switch (field) 
			{
				case "characterModel" :
					_view.initGift(arg3 as MCharacter);
					break;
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
			_model.close(true);
		}
		
		public void getPressed()
		{
			_model.close(false);
		}
	}
}
