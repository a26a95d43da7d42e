using System.Xml;
using UnityEngine.Purchasing;

namespace Purchases
{
	/// <summary>
	/// The store as the game uses it: products registered from payments.xml, bought by id, and the
	/// outcome reported through the two events once the server has validated the receipt.
	/// </summary>
	public interface IPurchasesManager
	{
		PurchaseProcessingSuccessEvent onPurchaseSucceeded { get; }
		PurchaseProcessingFailEvent onPurchaseFailed { get; }

		void init(string userId, ProductID[] productsIDs, string validatorUrl);
		void setTesterAccounts(string[] testerAccounts);
		void Buy(string productID);
		Product GetProduct(string productID);
		string GetProductPrice(XmlNode model, string defaultPrice = "");
		string GetOldProductPrice(XmlNode model, string defaultPrice = "");
	}
}
