/*
 * Model contract of the birthday window, which closes as canceled or not.
 */
namespace Kitchen
{
	using Engine;

	public interface ITHappyBirthdayModel : IWindowModel
	{
		void close(bool isCanceled);
	}
}
