namespace Purchases
{
	/// <summary>
	/// Tells test (sandbox) purchases from real ones, by the receipt or by the device being a
	/// listed tester. An interface despite its name: the detectors implement it.
	/// </summary>
	public interface SandboxDetector
	{
		bool isSnadbox(string receipt);
		void setTesterAccount(string[] accounts);
		void addTesterAccount(string account);
	}
}
