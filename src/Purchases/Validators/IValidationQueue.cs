namespace Purchases.Validators
{
	/// <summary>
	/// Receipts waiting for validation, one command (file) each, oldest first.
	/// </summary>
	public interface IValidationQueue
	{
		void init();
		void addElement(string content);
		void removeElement(string fileName);
		string getCommandContent(string fileName);
		string getFirstCommand();
	}
}
