/*
 * Contract for the intro presenter, which exposes its intro model.
 */
namespace Kitchen
{
	using Engine;

	public interface IIntroPresenter : IWindowPresenter
	{
		IIntroModel model { get; }
	}
}
