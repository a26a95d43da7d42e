/*
 * Shared gift presenter contract: sprite lookup by id key, plus the close and get presses.
 */
namespace Kitchen
{
	using Engine;
	using UnityEngine;

	public interface ITourneyGiftGeneralPresenter : IWindowPresenter
	{
		Sprite getImage(string idKey);
		void closePressed();
		void getPressed();
	}
}
