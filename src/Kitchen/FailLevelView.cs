namespace Kitchen
{
	using Engine;
	using UnityEngine;
	using UnityEngine.UI;

	/// <summary>
	/// Lost-level screen: the gold earned, a replay button (the tutorial points at it) and a close.
	/// </summary>
	public class FailLevelView : MonoBehaviour, IWindowView
	{
		public Button buttonReplay;
		[SerializeField] private Text _earnCountText;

		private FailLevelPresenter _presenter;

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (FailLevelPresenter)presenter;
		}

		/// <summary>
		/// Runs a frame after opening, when Game has handed over the level.
		/// </summary>
		void Start()
		{
			_earnCountText.text = _presenter.model.kitchenResult.gold.ToString();
		}

		public void replayPressed()
		{
			_presenter.replayPressed();
		}

		public void closePressed()
		{
			_presenter.closePressed();
		}
	}
}
