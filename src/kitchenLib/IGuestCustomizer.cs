/*
 * Declares one hook that maps a sound id to another int, given a guest's SpecialGuestInfo.
 */
namespace kitchenLib
{
    public interface IGuestCustomizer
    {
        int convertSoundId(TGuest.SpecialGuestInfo guestInfo, int soundId);
    }
}
