using System;

namespace Purchases
{
	/// <summary>
	/// Asks the validation server whether a receipt is paid. init must come first.
	/// </summary>
	public interface IPurchaseValidator
	{
		void init(string userId, string callbackUrl);

		/// <summary>
		/// The handler gets an empty string (or null) when the server is reachable, else an error text.
		/// </summary>
		void PingValidationServer(Action<string> resultHandler);

		void ValidatePurchaseOnServer(PurchaseReceipt receipt, Action<PurchaseValidationResult> resultHandler);
	}
}
