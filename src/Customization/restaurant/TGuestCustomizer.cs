/*
 * Leaves guest sound ids unchanged: convertSoundId returns the given soundId for every guest,
 * since its switch has only a default branch.
 */
using kitchenLib;
using sound;

namespace Customization.restaurant
{
	public class TGuestCustomizer : IGuestCustomizer
	{
		public TGuestCustomizer()
		{
		}

		public int convertSoundId(TGuest.SpecialGuestInfo guestInfo, int soundId)
		{

			switch (soundId)
			{

				default:
					return soundId;
			}
		}
	}
}
