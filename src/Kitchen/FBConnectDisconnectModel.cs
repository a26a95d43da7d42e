namespace Kitchen
{
	using Engine;
	using Engine.Localization;

	/// <summary>
	/// Message box after a social login: connected, or the login failed.
	/// </summary>
	public class FBConnectDisconnectModel : MessageBoxModel
	{
		private readonly ILocalization _localization;

		public FBConnectDisconnectModel(IUIManager uiManager, ILocalization localization) : base(uiManager)
		{
			_localization = localization;
		}

		public void setData(bool connected)
		{
			setData(_localization["FB_CONNECT_TITLE"], _localization[connected ? "FB_CONNECT_SUCCESS" : "FB_CONNECT_ERROR"], _localization["OKEY"]);
		}
	}
}
