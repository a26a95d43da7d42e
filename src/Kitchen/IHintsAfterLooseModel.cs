/*
 * Contract for the post-loss hint model: a picture id, a text, and closing.
 */
namespace Kitchen
{
	using Engine;

	public interface IHintsAfterLooseModel : IWindowModel
	{
		string GetPicID();
		string GetText();
		void close();
	}
}
