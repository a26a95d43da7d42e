// Stand-in for UnityEngine.Events (Unity's event API): UnityAction delegates and UnityEvent with 0-3
// arguments, holding listeners added at run time (AddListener/RemoveListener/RemoveAllListeners) and
// calling them in order on Invoke.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>
        /// No persistent listeners set in the Inspector exist here, unlike Unity's UnityEventBase;
        /// only the listeners added at run time are held and called.
        /// </summary>
        private readonly List<Delegate> _listeners = new List<Delegate>();

        protected void addListener(Delegate call)
        {
            if (call != null)
            {
                _listeners.Add(call);
            }
        }

        protected void removeListener(Delegate call)
        {
            // List.Remove drops only the first equal delegate, so one added twice is still called
            // once; Unity's RemoveListener removes every matching call.
            _listeners.Remove(call);
        }

        /// <summary>The listeners as they are now, so that a listener may add or remove others.</summary>
        protected Delegate[] listeners()
        {
            return _listeners.ToArray();
        }

        public void RemoveAllListeners()
        {
            _listeners.Clear();
        }

    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            addListener(call);
        }

        public void RemoveListener(UnityAction call)
        {
            removeListener(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in listeners())
            {
                call();
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            addListener(call);
        }

        public void RemoveListener(UnityAction<T0> call)
        {
            removeListener(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners())
            {
                call(arg0);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call)
        {
            addListener(call);
        }

        public void RemoveListener(UnityAction<T0, T1> call)
        {
            removeListener(call);
        }

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (UnityAction<T0, T1> call in listeners())
            {
                call(arg0, arg1);
            }
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call)
        {
            addListener(call);
        }

        public void RemoveListener(UnityAction<T0, T1, T2> call)
        {
            removeListener(call);
        }

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (UnityAction<T0, T1, T2> call in listeners())
            {
                call(arg0, arg1, arg2);
            }
        }
    }
}
