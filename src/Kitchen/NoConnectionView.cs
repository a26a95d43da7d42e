/*
 * View for the no-connection window. It casts the presenter from init to NoConnectionPresenter, so
 * any other type throws, and it forwards the close press.
 */
using UnityEngine;

namespace Kitchen
{
    public class NoConnectionView : MonoBehaviour, Engine.IWindowView
	{
        NoConnectionPresenter _presenter;

        #region IWindowView

        public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(Engine.IWindowPresenter presenter)
		{
			_presenter = (NoConnectionPresenter) presenter;
        }

		public void closePressed()
		{
			_presenter.closePressed();
		}

		#endregion
	}
}
