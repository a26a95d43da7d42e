// Stand-in for Zenject (dependency injection container): ITickable. Outside Unity there is no
// TickableManager; the host resolves `container.ResolveAll<ITickable>()` once at start-up and calls
// Tick() on each of them every frame.
namespace Zenject
{
    public interface ITickable
    {
        void Tick();
    }
}
