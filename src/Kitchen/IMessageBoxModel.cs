namespace Kitchen
{
	using Engine;

	/// <summary>
	/// A message box: a title, a text and one button; closing reports "ok" or "cancel".
	/// </summary>
	public interface IMessageBoxModel : IWindowModel, IObservable
	{
		bool disableClose { get; set; }
		string title { get; }
		string text { get; }
		string closeButtonText { get; }
		void close(bool isCanceled);
	}
}
