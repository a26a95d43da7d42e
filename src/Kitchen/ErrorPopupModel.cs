namespace Kitchen
{
	using Engine;
	using Engine.Localization;

	/// <summary>
	/// Message box for an error text such as a failed authorization.
	/// </summary>
	public class ErrorPopupModel : MessageBoxModel
	{
		private readonly ILocalization _localization;

		public ErrorPopupModel(IUIManager uiManager, ILocalization localization) : base(uiManager)
		{
			_localization = localization;
		}

		public void setData(string error)
		{
			setData(_localization["ERROR"], error, _localization["OKEY"]);
		}
	}
}
