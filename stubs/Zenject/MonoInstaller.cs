// Stand-in for Zenject (dependency injection container): MonoInstaller, a component whose
// InstallBindings adds bindings to Container. The host sets Container (or injects the installer)
// and calls InstallBindings.
using UnityEngine;

namespace Zenject
{
    public class MonoInstaller : MonoBehaviour
    {
        [Inject]
        public DiContainer Container { get; set; }

        public virtual void InstallBindings()
        {
        }
    }
}
