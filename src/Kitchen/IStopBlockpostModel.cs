/*
 * Model contract of the stop-blockpost window: the post data, opening the post, showing the win
 * tasks, and close.
 */
namespace Kitchen
{
	using Engine;
	using mapLib;

	public interface IStopBlockpostModel : IWindowModel
	{
		Post PostData { get; set; }
		void close(bool isCanceled);
		void OpenPost();
		void ShowWinTasks();
	}
}
