// Stand-in for DigitalRuby.Tween (the Tween asset): value tweens on GameObjects, interpolated on the
// stand-in's clock (Time.deltaTime) and advanced each frame by a hidden MonoBehaviour's Update.
// A new tween with the key of a running one on the same GameObject stops the old one where it is;
// a tween whose GameObject is destroyed is dropped without callbacks.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DigitalRuby.Tween
{
    public enum TweenState
    {
        Running,
        Paused,
        Stopped
    }

    public enum TweenStopBehavior
    {
        /// <summary>Leaves the value where it is; no completion callback.</summary>
        DoNotModify,
        /// <summary>Jumps to the end value and calls the completion callback.</summary>
        Complete
    }

    public interface ITween
    {
        object Key { get; }
        TweenState State { get; }
        void Pause();
        void Resume();
        void Stop(TweenStopBehavior stopBehavior);
    }

    public interface ITween<T> : ITween where T : struct
    {
        T CurrentValue { get; }
        float CurrentProgress { get; }
    }

    internal interface IStep
    {
        GameObject GameObject { get; }
        bool update(float elapsed);
    }

    public class Tween<T> : ITween<T>, IStep where T : struct
    {
        private readonly Func<T, T, float, T> _lerp;
        private T _start;
        private T _end;
        private float _duration;
        private float _time;
        private Func<float, float> _scale;
        internal Action<ITween<T>> progressCallback;
        internal Action<ITween<T>> completionCallback;

        public Tween(Func<T, T, float, T> lerp)
        {
            _lerp = lerp;
            State = TweenState.Stopped;
        }

        public object Key { get; internal set; }
        public GameObject GameObject { get; internal set; }
        public TweenState State { get; private set; }
        public T CurrentValue { get; private set; }
        public float CurrentProgress { get; private set; }

        public void Start(T start, T end, float duration, Func<float, float> scaleFunc)
        {
            _start = start;
            _end = end;
            _duration = duration;
            _scale = scaleFunc ?? TweenScaleFunctions.Linear;
            _time = 0f;
            State = TweenState.Running;
            updateValue();
        }

        public void Pause()
        {
            if (State == TweenState.Running)
            {
                State = TweenState.Paused;
            }
        }

        public void Resume()
        {
            if (State == TweenState.Paused)
            {
                State = TweenState.Running;
            }
        }

        public void Stop(TweenStopBehavior stopBehavior)
        {
            if (State == TweenState.Stopped)
            {
                return;
            }
            State = TweenState.Stopped;
            if (stopBehavior == TweenStopBehavior.Complete)
            {
                _time = _duration;
                updateValue();
                var completion = completionCallback;
                completionCallback = null;
                if (completion != null)
                {
                    completion(this);
                }
            }
        }

        /// <summary>Advances the tween; true once it has stopped.</summary>
        bool IStep.update(float elapsed)
        {
            if (State == TweenState.Running)
            {
                _time += elapsed;
                if (_time >= _duration)
                {
                    Stop(TweenStopBehavior.Complete);
                }
                else
                {
                    updateValue();
                }
            }
            return State == TweenState.Stopped;
        }

        private void updateValue()
        {
            CurrentProgress = _scale(_duration <= 0f ? 1f : Mathf.Clamp01(_time / _duration));
            CurrentValue = _lerp(_start, _end, CurrentProgress);
            if (progressCallback != null)
            {
                progressCallback(this);
            }
        }
    }

    public class FloatTween : Tween<float>
    {
        public FloatTween() : base((a, b, t) => a + (b - a) * t) { }
    }

    public class Vector2Tween : Tween<Vector2>
    {
        public Vector2Tween() : base((a, b, t) => new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t)) { }
    }

    public class Vector3Tween : Tween<Vector3>
    {
        public Vector3Tween() : base((a, b, t) => new Vector3(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t, a.z + (b.z - a.z) * t)) { }
    }

    public static class TweenScaleFunctions
    {
        public static readonly Func<float, float> Linear = t => t;
        public static readonly Func<float, float> QuadraticEaseOut = t => -t * (t - 2f);
        public static readonly Func<float, float> QuinticEaseOut = t => (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f) * (t - 1f) + 1f;
    }

    /// <summary>The running tweens, advanced once a frame by a hidden behaviour.</summary>
    public static class TweenFactory
    {
        private static readonly List<IStep> tweens = new List<IStep>();
        private static Updater _updater;

        private sealed class Updater : MonoBehaviour
        {
            private void Update()
            {
                TweenFactory.update(Time.deltaTime);
            }

            private void OnDestroy()
            {
                tweens.Clear();
            }
        }

        internal static Tween<T> add<T>(GameObject obj, object key, Tween<T> tween, T start, T end, float duration,
            Func<float, float> scaleFunc, Action<ITween<T>> progress, Action<ITween<T>> completion) where T : struct
        {
            if (_updater == null)
            {
                tweens.Clear();
                var host = new GameObject("DigitalRubyTween");
                UnityEngine.Object.DontDestroyOnLoad(host);
                _updater = host.AddComponent<Updater>();
            }
            foreach (var old in tweens.ToArray())
            {
                var running = (ITween)old;
                if (key != null && Equals(running.Key, key) && old.GameObject == (object)obj)
                {
                    running.Stop(TweenStopBehavior.DoNotModify);
                    tweens.Remove(old);
                }
            }
            tween.Key = key;
            tween.GameObject = obj;
            tween.progressCallback = progress;
            tween.completionCallback = completion;
            tweens.Add(tween);
            tween.Start(start, end, duration, scaleFunc);
            return tween;
        }

        private static void update(float elapsed)
        {
            foreach (var t in tweens.ToArray())
            {
                if (!tweens.Contains(t))
                {
                    continue;
                }
                if ((object)t.GameObject != null && t.GameObject == null)
                {
                    tweens.Remove(t);
                    continue;
                }
                if (t.update(elapsed))
                {
                    tweens.Remove(t);
                }
            }
        }
    }

    public static class GameObjectTweenExtensions
    {
        public static FloatTween Tween(this GameObject obj, object key, float start, float end, float duration,
            Func<float, float> scaleFunc, Action<ITween<float>> progress, Action<ITween<float>> completion = null)
        {
            return (FloatTween)TweenFactory.add(obj, key, new FloatTween(), start, end, duration, scaleFunc, progress, completion);
        }

        public static Vector2Tween Tween(this GameObject obj, object key, Vector2 start, Vector2 end, float duration,
            Func<float, float> scaleFunc, Action<ITween<Vector2>> progress, Action<ITween<Vector2>> completion = null)
        {
            return (Vector2Tween)TweenFactory.add(obj, key, new Vector2Tween(), start, end, duration, scaleFunc, progress, completion);
        }

        public static Vector3Tween Tween(this GameObject obj, object key, Vector3 start, Vector3 end, float duration,
            Func<float, float> scaleFunc, Action<ITween<Vector3>> progress, Action<ITween<Vector3>> completion = null)
        {
            return (Vector3Tween)TweenFactory.add(obj, key, new Vector3Tween(), start, end, duration, scaleFunc, progress, completion);
        }

        /// <summary>The generic form (float, Vector2 and Vector3 values).</summary>
        public static Tween<T> Tween<T>(this GameObject obj, object key, T start, T end, float duration,
            Func<float, float> scaleFunc, Action<ITween<T>> progress, Action<ITween<T>> completion = null) where T : struct
        {
            var tween = (Tween<T>)(object)(typeof(T) == typeof(float) ? new FloatTween()
                : typeof(T) == typeof(Vector2) ? (object)new Vector2Tween() : new Vector3Tween());
            return TweenFactory.add(obj, key, tween, start, end, duration, scaleFunc, progress, completion);
        }
    }
}
