namespace Kitchen
{
	using Engine;
	using Models;
	using UnityEngine;

	/// <summary>
	/// Ad reward popup presenter: forwards to the model and shows its reward in the view.
	/// </summary>
	public class ChiefRewardPopupPresenter : IChiefRewardPopupPresenter
	{
		private ChiefRewardPopupView _view;

		public IChiefRewardPopupModel model { get; private set; }

		public void init(IWindowModel model, IWindowView view)
		{
			this.model = (IChiefRewardPopupModel)model;
			_view = (ChiefRewardPopupView)view;
			this.model.OnChanged += onModelChanged;
		}

		private void onModelChanged(string field, object oldValue, object newValue)
		{
			_view.showReward((MCharacter)newValue);
		}

		public void closePressed()
		{
			model.close();
		}

		public Sprite getImage(string idKey)
		{
			return model.getImage(idKey);
		}

		public void destroy()
		{
			model.OnChanged -= onModelChanged;
		}
	}
}
