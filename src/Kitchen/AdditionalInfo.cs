namespace Kitchen
{
	/// <summary>
	/// Asset folders of the kitchen levels and of the clients, of this build and of the lite build
	/// (a smaller build that plays fewer of them); this build is the full one.
	/// </summary>
	public static class AdditionalInfo
	{
		public const string liteKitchenPath = "game/lite/";
		public const string liteClientsPath = "library/lite/";
		public static string currentKitchenPath = "game/";
		public static string currentClientsPath = "library/";
	}
}
