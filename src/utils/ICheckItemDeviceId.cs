/*
 * Declares yes-or-no checks that classify an int item device type into groups by restart behaviour
 * and by one, two or three dishes.
 */
namespace utils
{
    public interface ICheckItemDeviceId
    {
        bool allSpecialDevices(int itemDeviceType);

        bool disableRestartDevices(int itemDeviceType);

        bool enableRestartDevices(int itemDeviceType);

        bool singleRecipeDevices(int itemDeviceType);

        bool twoDishesDevices(int itemDeviceType);

        bool threeDishesDevices(int itemDeviceType);
    }
}
