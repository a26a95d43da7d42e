/*
 * Configures PurchaseValidator to send the "ios" platform id with each request.
 */
namespace Purchases
{
	public class IOSPurchaseValidator : PurchaseValidator
	{
		public IOSPurchaseValidator ()
		: base (PLATFORM_IOS)
		{}
	}
}
