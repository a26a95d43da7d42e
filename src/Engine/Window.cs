using System;
using UnityEngine;
using Zenject;

namespace Engine
{
    /// <summary>
    ///     Framework for window-MVP
    /// </summary>
    public class Window : CustomYieldInstruction
    {
        public readonly IWindowModel model;
        public readonly IWindowView view;
        public readonly IWindowPresenter presenter;
        public Action<Window, object> onClosed;
        private bool _isAlive;

        /// <summary>
        /// The view is initialised before the presenter, so the presenter's init already sees a
        /// view that holds it.
        /// </summary>
        public Window(IWindowModel model, IWindowView view, IWindowPresenter presenter)
        {
            this.model = model;
            this.view = view;
            this.presenter = presenter;
            _isAlive = true;

            view.init(presenter);
            presenter.init(model, view);
        }

        /// <summary>
        /// Lets a coroutine yield on the window until setClosed is called.
        /// </summary>
        public override bool keepWaiting
        {
            get { return _isAlive; }
        }

        /// <summary>
        /// The model is initialised after construction, once injection has finished.
        /// </summary>
        [Inject]
        public void Initialize()
        {
            model.init();
        }

        /// <summary>
        /// Calls the model's "setData" method by reflection with these arguments. Passing null does
        /// nothing, and the return value allows chaining.
        /// </summary>
        public Window setData(params object[] parameters)
        {
            if (parameters != null)
            {
                ReflectionHelper.callMethod(model, "setData", parameters);
            }
            return this;
        }

        public void setClosed()
        {
            _isAlive = false;
        }
    }

    /// <summary>
    ///     Helping component for binding Window with window view (to have ability adding windows from editor),
    ///     WindowInfo must be in the root of view.
    /// </summary>
    public class WindowInfo : MonoBehaviour
    {
        public Window window;
    }

    /// <summary>
    ///     Aid methods for supporting easy window result calling.
    /// </summary>
    public static class WindowModelHelper
    {
        public static void safeCall(this Action action)
        {
            if (action != null)
            {
                action();
            }
        }

        public static void safeCall(this Action<string, object, object> handler, string field, object prev, object curr = null)
        {
            if (handler != null)
            {
                handler(field, prev, curr);
            }
        }

        public static void safeCall<T>(this Action<T> action, T arg)
        {
            if (action != null)
            {
                action(arg);
            }
        }

        /// <summary>
        /// The form an observable model calls on itself: this.safeCall(OnChanged, field, prev, curr).
        /// </summary>
        public static void safeCall(this IObservable source, Action<string, object, object> handler, string field, object prev, object curr)
        {
            safeCall(handler, field, prev, curr);
        }
    }
}
