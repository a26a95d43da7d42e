/*
 * Opens windows by resolving a Window subtype from the container, which builds its model, view and
 * presenter, then inserts it into a UI layer and adds it to a list of open windows. Closing takes
 * it off the list, destroys model and presenter, marks it closed, removes its view, and last hands
 * the result to its onClosed callback. Windows can be addressed directly or by their model, which
 * is found by searching the open list. onShowWindow fires after insertion, and onCloseWindow fires
 * before the view is removed.
 */
using System;
using System.Collections.Generic;
using Zenject;

namespace Engine
{
    /// <summary>
    ///     This class open and close windows. You must initialize it on start.
    ///     At first, the app must to set ui view with level for windows - UiView.instantiate + uiManager.setUIView.
    ///     For window opening use any of showWindow methods.
    /// </summary>
    public class UIManager : IUIManager
    {
        /// <summary>
        /// Passing this layer lets the view pick the layer just above the highest occupied one.
        /// </summary>
        public const int FREE_LAYER = -1;
        public const int TOP_LAYER = 4;
        private DiContainer _container;

        private IUIView _uiView;
        private readonly ILog _log;
        /// <summary>
        /// Open windows in the order they were opened; closeAll walks it backwards.
        /// </summary>
        private List<Window> _windows = new List<Window>();

        public UIManager(IUIView uiView, ILog log, DiContainer container)
        {
            _uiView = uiView;
            _log = log;
            _container = container;
        }

        public Action<Window> onShowWindow { get; set; }
        public Action<Window> onCloseWindow { get; set; }

        public int openCount
        {
            get { return _windows.Count; }
        }

        /// <summary>
        /// Opens on FREE_LAYER with no close callback.
        /// </summary>
        public Window showWindow(Type windowType)
        {
            return showWindow(windowType, FREE_LAYER);
        }

        public Window showWindow(Type windowType, Action<Window, object> answer)
        {
            return showWindow(windowType, FREE_LAYER, answer);
        }

        public Window showWindow<T>() where T : Window
        {
            return showWindow(typeof(T));
        }

        public Window showWindow<T>(int layer, Action<Window, object> onClosed) where T : Window
        {
            return showWindow(typeof(T), layer, onClosed);
        }

        public Window showWindow(Type windowType, int layer, Action<Window, object> onClosed = null)
        {
            _log.logFormat("showWindow: {0}", windowType.Name);

            // Rejects types that are not Window or a subclass of it before anything is resolved.
            if (!typeof(Window).IsAssignableFrom(windowType))
            {
                throw new ArgumentException("wrong window type: " + windowType.FullName);
            }
            // A layer equal to or above the view's layer count is refused; a negative layer such
            // as FREE_LAYER is left to the view to place.
            if (layer >= _uiView.layerCount)
            {
                throw new IndexOutOfRangeException("layer to large: " + layer);
            }
            // Resolving runs the Window constructor, which wires view and presenter, and then its
            // Inject method, which calls model.init.
            var window = (Window) _container.Resolve(windowType);
            // Replaces any earlier callback; it runs whenever a result is sent for this window.
            window.onClosed = onClosed;
            _windows.Add(window);
            _uiView.insertWindow(window, layer);
            if (onShowWindow != null)
            {
                onShowWindow(window);
            }
            return window;
        }

        /// <summary>
        /// The order matters. The window leaves the list first, so lookups by model no longer find
        /// it. setClosed ends keepWaiting for coroutines yielding on the window. The hook sees the
        /// window while its view still exists, and the result is sent last.
        /// </summary>
        public void closeWindow(Window window, object windowResult = null)
        {
            _log.logFormat("closeWindow: {0}", (window == null) ? "null" : window.GetType().Name);
            _windows.Remove(window);
            window.model.destroy();
            window.presenter.destroy();
            window.setClosed();
            if (onCloseWindow != null)
            {
                onCloseWindow(window);
            }
            _uiView.removeWindow(window);
            sendWindowResult(window, windowResult);
        }

        public void closeWindow(IWindowModel windowModel, object windowResult = null)
        {
            // Compares each open window's model by reference; the first match wins.
            var window = _windows.Find(x => x.model == windowModel);
            if (window != null)
            {
                closeWindow(window, windowResult);
            }
            else
            {
                throw new ArgumentException("window not found: modelType=" + ((windowModel != null) ? (windowModel.GetType().Name) : "null"));
            }
        }

        /// <summary>
        /// Can be called without closing, to report a result early; the callback stays set, so it
        /// fires again when the window is closed.
        /// </summary>
        public void sendWindowResult(Window window, object windowResult = null)
        {
            _log.logFormat("sendWindowResult: {0}", (window == null) ? "null" : window.GetType().Name);
            if (window.onClosed != null)
            {
                window.onClosed(window, windowResult);
            }
        }

        public void sendWindowResult(IWindowModel windowModel, object windowResult = null)
        {
            var window = _windows.Find(x => x.model == windowModel);
            if (window != null)
            {
                sendWindowResult(window, windowResult);
            }
            else
            {
                throw new ArgumentException("window not found: modelType=" + ((windowModel != null) ? (windowModel.GetType().Name) : "null"));
            }
        }

        public void closeAll()
        {
            _log.log("closeAll");
            // Walks from the end because each closeWindow removes the current entry, and going
            // forward would skip windows. Each window gets the string "closeAll" as its result.
            for (var i = _windows.Count - 1; i >= 0; i--)
            {
                closeWindow(_windows[i], "closeAll");
            }
        }

        /// <summary>
        /// Найти окно
        /// </summary>
        /// <param name="windowType">Тип окна</param>
        public Window findWindow(Type windowType) {

            // Needs an exact type match, so a subclass of windowType is not found; returns the
            // earliest opened match, or null.
            return _windows.Find(x => x.GetType() == windowType);
        }
    }
}
