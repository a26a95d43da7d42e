/*
 * Contract for the hero choice model, which closes with a hero id.
 */
namespace Kitchen
{
	using Engine;

	public interface IChoiceHeroShopModel : IWindowModel
	{
		void close(uint heroID);
	}
}
