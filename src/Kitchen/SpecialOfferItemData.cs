namespace Kitchen
{
	using UnityEngine;

	/// <summary>
	/// What one special offer row shows: a description, a count text and a picture.
	/// </summary>
	public class SpecialOfferItemData
	{
		public string itemDescription;
		public string itemCount;
		public Sprite itemSprite;
	}
}
