namespace Kitchen
{
	/// <summary>
	/// Where the main menu's map should scroll next (MainMenuCustomizer.scrollMap); None when it
	/// stays.
	/// </summary>
	public enum ScrollMapDirection
	{
		None,
		Up,
		Down,
		NextMap,
		PrevMap,
		ToActiveFloor,
		CenterLevel
	}
}
