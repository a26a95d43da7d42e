/*
 * Continuation model contract: setData records whether time ran out, and buy or close follow.
 */
namespace Kitchen
{
	using Engine;

	public interface ITContinuationModel : IWindowModel
	{
		bool timeEndedState { get; }
		void setData(bool timeEndedState);
		void buy();
		void close();
	}
}
