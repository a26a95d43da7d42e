namespace Kitchen
{
	using Engine;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Shows the model's title, text and button text; the cross is hidden when closing is disabled.
	/// </summary>
	public class MessageBoxView : MonoBehaviour, IWindowView
	{
		[SerializeField] private Text _title;
		[SerializeField] private Text _text;
		[SerializeField] private Text _buttonText;
		[SerializeField] private GameObject _closeButton;

		private MessageBoxPresenter _presenter;

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (MessageBoxPresenter)presenter;
		}

		/// <summary>
		/// Runs a frame after opening, when the caller has handed over the texts.
		/// </summary>
		void Start()
		{
			var model = _presenter.model;
			_title.text = model.title;
			_text.text = model.text;
			_buttonText.text = model.closeButtonText;
			_closeButton.SetActive(!model.disableClose);
		}

		public void okPressed()
		{
			_presenter.okPressed();
		}

		public void closePressed()
		{
			_presenter.closePressed();
		}
	}
}
