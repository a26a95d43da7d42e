namespace Engine
{
    /// <summary>
    ///     Model of a window: initialised once the window is injected, destroyed when it closes.
    /// </summary>
    public interface IWindowModel
    {
        void init();
        void destroy();
    }

    /// <summary>
    ///     View of a window: a component on the window's root object.
    /// </summary>
    public interface IWindowView
    {
        UnityEngine.GameObject getGameObject();
        void init(IWindowPresenter presenter);
    }

    /// <summary>
    ///     Presenter of a window: joins the model and the view.
    /// </summary>
    public interface IWindowPresenter
    {
        void init(IWindowModel model, IWindowView view);
        void destroy();
    }

    /// <summary>
    ///     An object that tells its listeners which field changed, with the old and the new value.
    /// </summary>
    public interface IObservable
    {
        System.Action<string, object, object> OnChanged { get; set; }
    }
}
