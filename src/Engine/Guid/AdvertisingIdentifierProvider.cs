using System;
using UnityEngine;

namespace Engine.Guid
{
    public interface IAdvertisingIdentifierProvider
    {
        /// <summary>
        ///     Asks for the device's advertising id; the callback gets the id, whether ad tracking
        ///     is enabled and an error text (empty when there is none). False when the request
        ///     could not be made, and then the callback is never called.
        /// </summary>
        bool getGuidAsync(Action<string, bool, string> callback);
    }

    public class AdvertisingIdentifierProvider : IAdvertisingIdentifierProvider
    {
        /// <summary>
        ///     Where Unity cannot give an advertising id, the device's own id stands for it, with
        ///     tracking enabled, at once.
        /// </summary>
        public bool getGuidAsync(Action<string, bool, string> callback)
        {
            if (Application.RequestAdvertisingIdentifierAsync(
                    (advertisingId, trackingEnabled, error) => callback(advertisingId, trackingEnabled, error)))
            {
                return true;
            }

            callback(SystemInfo.deviceUniqueIdentifier, true, string.Empty);
            return true;
        }
    }
}
