namespace Kitchen
{
	using Engine;
	using UnityEngine;

	/// <summary>
	/// The developer console's buttons; the amounts, the advertising id and the hosts reach its
	/// fields through bindings on the model.
	/// </summary>
	public class DevConsolePopupView : MonoBehaviour, IWindowView
	{
		private DevConsolePopupPresenter _presenter;

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (DevConsolePopupPresenter)presenter;
		}

		public void closePressed() { _presenter.closePressed(); }
		public void addResource(string kind) { _presenter.addResource(kind); }
		public void setResource(string kind) { _presenter.setResource(kind); }
		public void winPressed() { _presenter.winPressed(); }
		public void losePressed() { _presenter.losePressed(); }
		public void copyProgress() { _presenter.copyProgress(); }
		public void changeTutorialState(bool state) { _presenter.changeTutorialState(state); }
		public void setActiveHost(string name) { _presenter.setActiveHost(name); }
		public void addAsTester() { _presenter.addAsTester(); }
	}
}
