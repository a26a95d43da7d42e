using System;

namespace Purchases.Validators
{
	/// <summary>
	/// Sends the queued receipts to the validator and reports each outcome: success(productId,
	/// transactionId, isSandbox) or fail(productId, reason).
	/// </summary>
	public interface IValidationQueueProcessor
	{
		void start();
		void setCallbacks(Action<string, string, bool> success, Action<string, string> fail);
	}
}
