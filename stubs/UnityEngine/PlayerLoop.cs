// Stand-in for UnityEngine (Unity's engine API): the frame loop that Unity runs, here called by a host
// (stand-in-only API). One Frame() advances the stand-in clock by deltaTime, completes pending
// operations (scene loads, web requests, bundle loads), calls Start for new behaviours, Update,
// due Invokes, coroutines, LateUpdate, end-of-frame coroutines, and destroys what Destroy marked.
// PauseApplication sends the application's pause and focus messages.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        /// <summary>Stand-in time that one frame lasts, in seconds (default 1/30 s).</summary>
        public static float deltaTime = 1f / 30f;

        internal static bool inFrame;

        /// <summary>Work finished at the start of a frame (scene loads, web requests ...): true when done.</summary>
        internal static readonly List<Func<bool>> pendingWork = new List<Func<bool>>();

        /// <summary>Runs one frame.</summary>
        public static void Frame()
        {
            if (inFrame)
            {
                throw new InvalidOperationException("PlayerLoop.Frame() called from inside a frame.");
            }
            inFrame = true;
            try
            {
                Time.advance(deltaTime);
                completeOperations();
                startBehaviours();
                updateBehaviours(false);
                Invokes.run();
                Coroutines.resume(false);
                updateBehaviours(true);
                Coroutines.resume(true);
                LiveObjects.processPendingDestroys();
            }
            finally
            {
                inFrame = false;
            }
        }

        /// <summary>Runs n frames.</summary>
        public static void Frames(int n)
        {
            for (var i = 0; i < n; i++)
            {
                Frame();
            }
        }

        /// <summary>Runs frames until condition is true (checked before each frame); false if maxFrames ran out.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames)
        {
            for (var i = 0; i < maxFrames; i++)
            {
                if (condition())
                {
                    return true;
                }
                Frame();
            }
            return condition();
        }

        /// <summary>Runs frames until that much stand-in time has passed.</summary>
        public static void Advance(float seconds)
        {
            var end = Time.time + seconds;
            while (Time.time < end - 1e-5f)
            {
                Frame();
            }
        }

        /// <summary>
        /// The application goes to the background (true) or comes back (false): as Unity does, every
        /// live behaviour on an active object gets OnApplicationFocus(false) then OnApplicationPause(true),
        /// or OnApplicationPause(false) then OnApplicationFocus(true).
        /// </summary>
        public static void PauseApplication(bool paused)
        {
            send(paused ? "OnApplicationFocus" : "OnApplicationPause", false);
            send(paused ? "OnApplicationPause" : "OnApplicationFocus", true);
        }

        /// <summary>A message with one bool to every live behaviour on an active object that has it.</summary>
        private static void send(string message, bool value)
        {
            foreach (var behaviour in LiveObjects.behaviours.ToArray())
            {
                if (!behaviour.isDestroyed && behaviour.gameObject.activeInHierarchy)
                {
                    LifecycleMethods.call(behaviour, LifecycleMethods.find(behaviour.GetType(), message, new[] { typeof(bool) }), value);
                }
            }
        }

        /// <summary>Destroys every live object, clears coroutines, invokes and pending operations, resets Time.</summary>
        public static void Reset()
        {
            LiveObjects.destroyAll();
            Coroutines.clear();
            Invokes.clear();
            pendingWork.Clear();
            SceneManagement.SceneManager.reset();
            Time.reset();
        }

        private static void completeOperations()
        {
            foreach (var work in pendingWork.ToArray())
            {
                bool done;
                try
                {
                    done = work();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    done = true;
                }
                if (done)
                {
                    pendingWork.Remove(work);
                }
            }
        }

        private static void startBehaviours()
        {
            // A Start may add behaviours that are started in the same pass, as Unity does before Update.
            for (var pass = 0; pass < 100; pass++)
            {
                var any = false;
                foreach (var behaviour in LiveObjects.behaviours.ToArray())
                {
                    if (!behaviour.started && behaviour.enableCalled && !behaviour.isDestroyed)
                    {
                        any = true;
                        behaviour.started = true;
                        var result = LifecycleMethods.call(behaviour, LifecycleMethods.get(behaviour.GetType()).start);
                        var routine = result as System.Collections.IEnumerator;
                        if (routine != null && !behaviour.isDestroyed)
                        {
                            behaviour.StartCoroutine(routine);
                        }
                    }
                }
                if (!any)
                {
                    return;
                }
            }
        }

        private static void updateBehaviours(bool late)
        {
            foreach (var behaviour in LiveObjects.behaviours.ToArray())
            {
                if (behaviour.started && behaviour.enableCalled && !behaviour.isDestroyed)
                {
                    var methods = LifecycleMethods.get(behaviour.GetType());
                    LifecycleMethods.call(behaviour, late ? methods.lateUpdate : methods.update);
                }
            }
        }
    }

    /// <summary>MonoBehaviour.Invoke / InvokeRepeating on the stand-in clock.</summary>
    internal static class Invokes
    {
        private sealed class Entry
        {
            public MonoBehaviour owner;
            public string methodName;
            public float time;
            public float repeatRate;
            public bool cancelled;
        }

        private static readonly List<Entry> entries = new List<Entry>();

        internal static void add(MonoBehaviour owner, string methodName, float delay, float repeatRate)
        {
            entries.Add(new Entry { owner = owner, methodName = methodName, time = Time.time + Mathf.Max(0f, delay), repeatRate = repeatRate });
        }

        internal static void cancel(MonoBehaviour owner, string methodName)
        {
            for (var i = entries.Count - 1; i >= 0; i--)
            {
                var e = entries[i];
                if (e.owner == (object)owner && (methodName == null || e.methodName == methodName))
                {
                    e.cancelled = true;
                    entries.RemoveAt(i);
                }
            }
        }

        internal static void clear()
        {
            entries.Clear();
        }

        internal static void run()
        {
            var now = Time.time;
            foreach (var e in entries.ToArray())
            {
                if (e.cancelled || e.time > now)
                {
                    continue;
                }
                if (e.owner.isDestroyed)
                {
                    entries.Remove(e);
                    continue;
                }
                if (e.repeatRate > 0f)
                {
                    e.time += e.repeatRate;
                }
                else
                {
                    entries.Remove(e);
                }
                var method = LifecycleMethods.find(e.owner.GetType(), e.methodName, Type.EmptyTypes);
                if (method == null)
                {
                    Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.methodName + " couldn't be called.");
                    continue;
                }
                LifecycleMethods.call(e.owner, method);
            }
        }
    }
}
