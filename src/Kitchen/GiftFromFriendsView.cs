/*
 * Renders a list of reward icons with counts, or the birthday variant of the same window, and
 * forwards button presses to its presenter. Awake hides the birthday art and ok button;
 * initBirthdayGift shows them and hides the reward list, title and receive button. initTournament
 * and initGift share one layout rule: the first entry fills the serialized template item and each
 * further entry clones it into the container.
 */
using System.Collections.Generic;
using System.Xml;
using Engine;
using UnityEngine;
using UnityEngine.UI;
using kitchenLib.uiLib;
using kitchenLib;
using Models;
using utils;

namespace Kitchen
{
	public class GiftFromFriendsView : MonoBehaviour, IWindowView
	{
		[SerializeField]
		private Transform _itemsContainer;
		[SerializeField]
		private GiftFromFriendsItemView _giftFromFriendsItem;
		public GameObject bdGift;
		public Text titleTF;
		public Button receiveBtn;
		public Button okBtn;
		
		private ITourneyGiftGeneralPresenter _presenter;
		
		void Awake()
		{
			bdGift.SetActive(false);
			okBtn.gameObject.SetActive(false);
		}
		
		public GameObject getGameObject()
		{
			return gameObject;
		}

		public void init(IWindowPresenter presenter)
		{
			// The presenter passed in must implement ITourneyGiftGeneralPresenter, or the cast
			// throws.
			_presenter = (ITourneyGiftGeneralPresenter)presenter;
		}
		
		public void initTournament(List<XmlNode> value)
		{
			int k = 0;
			foreach (XmlNode item in value)
			{
				string id = ItemIcon.CorrectHDImageId(item.attrAsString("id"));
				Sprite icon = _presenter.getImage(id);
				if (k == 0)
				{
					_giftFromFriendsItem.setData(icon, item.attrAsInt("count", false));
				}
				else
				{
					GiftFromFriendsItemView instance = GameObject.Instantiate(_giftFromFriendsItem, _itemsContainer);
					instance.setData(icon, item.attrAsInt("count", false));
				}
				k++;
			}
		}
		
		/// <summary>
		/// With three reward entries the template shows the first and two clones are added; with
		/// none the template keeps whatever it showed before. Ids pass through CorrectHDImageId
		/// before getImage, which accepts hd-prefixed keys.
		/// </summary>
		public void initGift(MCharacter model)
		{
			int k = 0;
			foreach (KeyValuePair<string, int> item in model.rewardItems)
			{
				string id = ItemIcon.CorrectHDImageId(item.Key);
				Sprite icon = _presenter.getImage(id);
				if (k == 0)
				{
					_giftFromFriendsItem.setData(icon, item.Value);
				}
				else
				{
					GiftFromFriendsItemView instance = GameObject.Instantiate(_giftFromFriendsItem, _itemsContainer);
					instance.setData(icon, item.Value);
				}
				k++;
			}
		}
		
		public void initBirthdayGift()
		{
			bdGift.SetActive(true);
			okBtn.gameObject.SetActive(true);
			receiveBtn.gameObject.SetActive(false);
			titleTF.gameObject.SetActive(false);
			_itemsContainer.gameObject.SetActive(false);
		}
		
		public void closePressed()
		{
			_presenter.closePressed();
		}
		
		public void getPressed()
		{
			_presenter.getPressed();
		}
	}
}
