using UnityEngine;

namespace Core
{
    public static class DeviceInfo
    {
        private const float TABLET_DIAGONAL_INCHES = 6.5f;

        /// <summary>
        ///     Whether the screen's diagonal is 6.5 inches or more; false when the device does not
        ///     tell its dpi.
        /// </summary>
        public static bool IsTablet()
        {
            if (Screen.dpi <= 0)
            {
                return false;
            }

            float width = Screen.width / Screen.dpi;
            float height = Screen.height / Screen.dpi;
            return Mathf.Sqrt(width * width + height * height) >= TABLET_DIAGONAL_INCHES;
        }
    }
}
