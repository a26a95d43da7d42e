namespace Kitchen
{
	using Engine;
	using Engine.Localization;

	/// <summary>
	/// Message box after a social logout; its texts are fixed.
	/// </summary>
	public class FBLogOutModel : MessageBoxModel
	{
		private readonly ILocalization _localization;

		public FBLogOutModel(IUIManager uiManager, ILocalization localization) : base(uiManager)
		{
			_localization = localization;
		}

		public override void init()
		{
			setData(_localization["FB_LOGOUT_TITLE"], _localization["FB_LOGOUT_TEXT"], _localization["OKEY"]);
		}
	}
}
