/*
 * Zenject installer whose InstallBindings registers nothing in the container.
 */
using Engine;
using Zenject;

public class EmptyInstaller : MonoInstaller {
    public override void InstallBindings() {
    }
}
