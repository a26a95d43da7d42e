/*
 * Outcome of a server receipt check: one of the four type codes, plus an error text that stays
 * null unless given.
 */
namespace Purchases
{
	public class PurchaseValidationResult
	{
		public const int SUCCESS = 0;
		public const int CLOSED = 1;
		public const int FAILED = 2;
		public const int ERROR = 3;

		public readonly int type;
		public readonly string error;

		public PurchaseValidationResult (int type, string error = null)
		{
			this.type = type;
			this.error = error;
		}
	}
}
