/*
 * Warning-update model contract: close, next, and a timeOver notice.
 */
namespace Kitchen
{
	using Engine;

	public interface IWarningUpdateModel : IWindowModel
	{
		void close();
		void next();
		void timeOver();
	}
}
