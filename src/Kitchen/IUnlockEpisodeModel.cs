/*
 * Model contract of the unlock-episode window, which only closes.
 */
namespace Kitchen
{
	using Engine;

	public interface IUnlockEpisodeModel : IWindowModel
	{
		void close();
	}
}
