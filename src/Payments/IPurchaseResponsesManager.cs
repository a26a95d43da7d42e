namespace Payments
{
	/// <summary>
	/// Credits validated purchases to the player. Its users only need it created: it listens to the
	/// purchases manager from its constructor on.
	/// </summary>
	public interface IPurchaseResponsesManager
	{
	}
}
