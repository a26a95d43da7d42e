/*
 * Declares the window contract. IUIManager opens windows by type, optionally on a given layer with
 * a callback that receives the window and an object. It also closes windows or sends their
 * results, either for one window or for all. IUIView is the layered root that windows' views are
 * inserted into and removed from. WindowLayer names the layer values.
 */
using System;

namespace Engine
{
    /// <summary>
    ///     Opens and closes windows; see UIManager.
    /// </summary>
    public interface IUIManager
    {
        Action<Window> onShowWindow { get; set; }
        Action<Window> onCloseWindow { get; set; }
        int openCount { get; }

        Window showWindow(Type windowType);
        Window showWindow(Type windowType, Action<Window, object> answer);
        Window showWindow(Type windowType, int layer, Action<Window, object> onClosed = null);
        Window showWindow<T>() where T : Window;
        Window showWindow<T>(int layer, Action<Window, object> onClosed) where T : Window;

        void closeWindow(Window window, object windowResult = null);
        /// <summary>
        /// These overloads let code that holds only a window's model close or answer that window.
        /// </summary>
        void closeWindow(IWindowModel windowModel, object windowResult = null);
        void sendWindowResult(Window window, object windowResult = null);
        void sendWindowResult(IWindowModel windowModel, object windowResult = null);
        void closeAll();
        Window findWindow(Type windowType);
    }

    /// <summary>
    ///     The layered root that windows' views are put into.
    /// </summary>
    public interface IUIView
    {
        int layerCount { get; }
        UnityEngine.Transform transform { get; }
        void insertWindow(Window window, int layer);
        void removeWindow(Window window);
    }

    /// <summary>
    ///     Layer values callers pass to showWindow.
    /// </summary>
    public static class WindowLayer
    {
        /// <summary>
        /// Defined as UIManager.FREE_LAYER, so the two values cannot drift apart.
        /// </summary>
        public const int UNDEFINED = UIManager.FREE_LAYER;
    }
}
