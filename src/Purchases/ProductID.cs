using UnityEngine.Purchasing;

namespace Purchases
{
	/// <summary>
	/// A product's id in each store and its type. Equal by value, so that PurchasesManager.init
	/// re-registers the store only when the product list really changed.
	/// </summary>
	public class ProductID
	{
		public string playMarketID;
		public string appStoreID;
		public string unityID;
		public ProductType type;

		/// <summary>
		/// The id in the store PurchasesManager registers with, which is always Google Play.
		/// </summary>
		public string getStoreId()
		{
			return playMarketID;
		}

		public override bool Equals(object obj)
		{
			var other = obj as ProductID;
			return other != null && other.playMarketID == playMarketID && other.appStoreID == appStoreID
				&& other.unityID == unityID && other.type == type;
		}

		public override int GetHashCode()
		{
			return (playMarketID + "|" + type).GetHashCode();
		}
	}
}
