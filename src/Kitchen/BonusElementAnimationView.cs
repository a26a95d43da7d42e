namespace Kitchen
{
	using System.Collections;
	using app;
	using Engine;
	using UnityEngine;
	using utils;
	using Zenject;

	/// <summary>
	/// Plays the items' animation, a BonusElementView per item made from the template cell, and
	/// closes itself after ANIMATION_SECONDS.
	/// </summary>
	public class BonusElementAnimationView : MonoBehaviour, IWindowView
	{
		public const float ANIMATION_SECONDS = 2f;

		/// <summary>
		/// Id of the last item shown, read and reset by the tutorial.
		/// </summary>
		public static int boosterId;

		[Inject] public ILibrary library;

		[SerializeField] private BonusElementView _itemTemplate;

		private BonusElementAnimationPresenter _presenter;

		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			_presenter = (BonusElementAnimationPresenter)presenter;
		}

		IEnumerator Start()
		{
			_itemTemplate.gameObject.SetActive(false);
			foreach (var item in _presenter.model.items)
			{
				var cell = Instantiate(_itemTemplate, _itemTemplate.transform.parent);
				cell.gameObject.SetActive(true);
				cell.init(item, this);
				boosterId = item.attrAsInt("id", false);
			}
			yield return new WaitForSeconds(ANIMATION_SECONDS);
			_presenter.closePressed();
		}
	}
}
