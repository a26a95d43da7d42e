namespace mapLib
{
	/// <summary>
	/// The map chef's states as MCharacter.state holds them (AVAILABLE, COMPLETED, NOT_COMPLETED):
	/// NEW has a gift to hand out, TAKEN was collected, SOON is not reached yet.
	/// </summary>
	public static class MCState
	{
		public const int NEW = 0;
		public const int TAKEN = 1;
		public const int SOON = 2;
	}
}
