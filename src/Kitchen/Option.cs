namespace Kitchen
{
	/// <summary>
	/// Game options the pause menu can switch; only Music and Sound have an effect.
	/// </summary>
	public enum Option
	{
		AnimationLevel,
		AnimationMap,
		Fullscreen,
		Music,
		Sound
	}
}
