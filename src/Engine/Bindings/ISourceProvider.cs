namespace Engine.Bindings
{
    /// <summary>
    /// An object up the hierarchy that hands bindings their source object by key
    /// (UIBinding.sourceProviderObjectKey).
    /// </summary>
    public interface ISourceProvider
    {
        object getSource(string name);
    }
}
