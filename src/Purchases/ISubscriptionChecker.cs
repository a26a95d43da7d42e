namespace Purchases
{
	/// <summary>
	/// Reads a subscription from the store's receipts: whether it is active, and its period as
	/// {"c": expiry ticks, "j": start ticks} (no keys when unknown).
	/// </summary>
	public interface ISubscriptionChecker
	{
		bool isSubscriptionActive(string productID);
		LitJson.JsonData getSubscribtionData(string productID);
	}
}
