using UnityEngine;

namespace Engine.Net
{
    public interface IReachability
    {
        bool isReachable { get; }
    }

    /// <summary>
    ///     Whether the device has a network, as the platform tells it.
    /// </summary>
    public class Reachability : IReachability
    {
        public bool isReachable
        {
            get { return Application.internetReachability != NetworkReachability.NotReachable; }
        }
    }
}
