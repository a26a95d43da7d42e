/*
 * Fills one map row of a scrolling list from a map XmlNode: the "id" attribute keys the small icon
 * and the localized name, the location bounds give the range text and the star total, and a
 * "chests" child lists chest ids to check against the user. setData stores the node that the count
 * helpers and goToButtonPressed read later, so it must run first.
 */
namespace Kitchen {
	using app;
	using utils;
	using System.Xml;
	using IUnlocksAll = mapLib.IUnlocksAll;
	using System;
	using kitchenLib.uiLib;
	using Zenject;

	using UnityEngine;
	using UnityEngine.UI;

	public class MapScrollingItemView : MonoBehaviour {
		[Inject]
		private readonly app.ILibrary _library;
		[SerializeField] Text _locationText;
		[SerializeField] Text _rangeText;
		[SerializeField] Text _starsText;
		[SerializeField] Text _chestsText;
		[SerializeField] Image _locationImage;
		[SerializeField] Button _goToButton;
		private XmlNode _model;
		public Action<int> OnClick = null;

		public void setData(XmlNode mapData) {
			_model = mapData;

			_locationImage.sprite = ItemIcon.getIcon(_library.createObject<Sprite>("smallMap" + XmlDataAdapter.attrAsString(_model, "id")));
			_locationText.text = Game.instance.getText("MAP_NAME_" + XmlDataAdapter.attrAsString(_model, "id"));
			// Bounds are shown one-based: locationsfrom 0 and locationsto 14 read as "1 - 15".
			_rangeText.text = XmlDataAdapter.attrAsInt(_model, "locationsfrom") + 1 + " - " + (XmlDataAdapter.attrAsInt(_model, "locationsto") + 1);
			_starsText.text = getStarsCount();
			_chestsText.text = getChestsCount();
		}

		private string getStarsCount() {
			int colectedStarsCount = Game.instance.user.getStars(XmlDataAdapter.attrAsInt(_model, "locationsfrom"), XmlDataAdapter.attrAsInt(_model, "locationsto"));
			// There are three stars per location in the inclusive range: 0 to 14 is 15 locations,
			// so the total is 45 stars.
			int totalStarsCount = (XmlDataAdapter.attrAsInt(_model, "locationsto") - XmlDataAdapter.attrAsInt(_model, "locationsfrom") + 1) * 3;
			return colectedStarsCount + " / " + totalStarsCount;
		}

		private string getChestsCount() {
			int count = 0;
			// Chest ids come as one comma-separated attribute on the "chests" child; every piece
			// that is not empty must parse as an int or int.Parse throws.
			string[] chestsIds = XmlDataAdapter.attrAsString(_model["chests"], "id").Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < chestsIds.Length; i++) {
				if (Game.instance.user.isChestReceived(int.Parse(chestsIds[i])))
					count ++;
			}
			// Empty entries are skipped, so an empty id list gives a total of 0.
			return count + " / " + chestsIds.Length;
		}

		public void goToButtonPressed() {
			if (OnClick != null) {
				// The callback gets the "floorsFrom" attribute, not the location bounds shown in
				// the row.
				OnClick(XmlDataAdapter.attrAsInt(_model, "floorsFrom"));
			}
		}
	}
}
