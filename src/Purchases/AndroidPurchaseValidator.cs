/*
 * Configures PurchaseValidator to send the "android" platform id with each request.
 */
namespace Purchases
{
	public class AndroidPurchaseValidator : PurchaseValidator
	{
		public AndroidPurchaseValidator ()
		: base(PLATFORM_ANDROID)
		{}
	}
}
