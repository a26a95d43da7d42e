namespace Kitchen
{
	/// <summary>
	/// The birthday window shows the shared gift view, which talks to its presenter through
	/// ITourneyGiftGeneralPresenter.
	/// </summary>
	public interface ITHappyBirthdayPresenter : ITourneyGiftGeneralPresenter
	{
	}
}
