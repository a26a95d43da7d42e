/*
 * Observable model contract of the save-progress prompt: connect, or close as canceled or not.
 */
namespace Kitchen
{
	using Engine;

	public interface ISaveProgressModel : IWindowModel, IObservable
	{
		void close(bool isCanceled);
		void connect();
	}
}
