/*
 * Contract for the intro model, which is given an AsyncProcess plus from and to bounds.
 */
namespace Kitchen
{
	using Engine;

	public interface IIntroModel : IWindowModel, IObservable
	{
		void setProgressSource(AsyncProcess progressSource, float from, float to);
	}
}
