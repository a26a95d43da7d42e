// Stand-in for UnityEngine (Unity's engine API): coroutines with Unity's rules, run by the PlayerLoop.
// null or any other plain object waits one frame; WaitForSeconds waits on the stand-in clock;
// WaitForEndOfFrame resumes after LateUpdate; a yielded Coroutine waits until that one ends; a yielded
// IEnumerator (a CustomYieldInstruction too) runs nested; an AsyncOperation waits
// until isDone. A coroutine stops when its MonoBehaviour is destroyed or its GameObject deactivated.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done;
        /// <summary>What the coroutine waits on (the last yielded value).</summary>
        internal object wait;
        internal int waitFrame;
        internal float waitUntilTime;
        internal bool running;

        internal Coroutine()
        {
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current
        {
            get { return null; }
        }

        public bool MoveNext()
        {
            return keepWaiting;
        }

        public virtual void Reset()
        {
        }
    }

    internal static class Coroutines
    {
        internal static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = owner, routine = routine };
            coroutine.stack.Push(routine);
            running.Add(coroutine);
            step(coroutine);
            return coroutine;
        }

        internal static void stop(Coroutine coroutine)
        {
            coroutine.done = true;
            coroutine.stack.Clear();
            running.Remove(coroutine);
        }

        internal static void stopAll(MonoBehaviour owner)
        {
            for (var i = running.Count - 1; i >= 0; i--)
            {
                if (running[i].owner == owner)
                {
                    stop(running[i]);
                }
            }
        }

        internal static void clear()
        {
            foreach (var c in running)
            {
                c.done = true;
                c.stack.Clear();
            }
            running.Clear();
        }

        /// <summary>Runs the coroutine until it yields something to wait on, or ends.</summary>
        private static void step(Coroutine coroutine)
        {
            if (coroutine.running)
            {
                return;
            }
            coroutine.running = true;
            try
            {
                while (!coroutine.done)
                {
                    if (coroutine.owner != null && coroutine.owner.isDestroyed)
                    {
                        stop(coroutine);
                        return;
                    }
                    var top = coroutine.stack.Peek();
                    bool moved;
                    try
                    {
                        moved = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                        stop(coroutine);
                        return;
                    }
                    if (coroutine.done)
                    {
                        return;
                    }
                    if (!moved)
                    {
                        coroutine.stack.Pop();
                        if (coroutine.stack.Count == 0)
                        {
                            stop(coroutine);
                            resumeWaitingOn(coroutine);
                            return;
                        }
                        continue;
                    }
                    var yielded = top.Current;
                    var nested = yielded as IEnumerator;
                    if (nested != null)
                    {
                        coroutine.stack.Push(nested);
                        continue;
                    }
                    coroutine.wait = yielded;
                    coroutine.waitFrame = Time.frameCount;
                    var seconds = yielded as WaitForSeconds;
                    if (seconds != null)
                    {
                        coroutine.waitUntilTime = Time.time + seconds.seconds;
                    }
                    return;
                }
            }
            finally
            {
                coroutine.running = false;
            }
        }

        /// <summary>As in Unity, a coroutine waiting on one that just ended goes on at once.</summary>
        private static void resumeWaitingOn(Coroutine finished)
        {
            foreach (var waiting in running.ToArray())
            {
                if (waiting.wait == finished && !waiting.done && !waiting.running)
                {
                    step(waiting);
                }
            }
        }

        private static bool isReady(Coroutine coroutine, bool endOfFrame)
        {
            var wait = coroutine.wait;
            if (wait is WaitForEndOfFrame)
            {
                return endOfFrame;
            }
            if (endOfFrame)
            {
                return false;
            }
            var seconds = wait as WaitForSeconds;
            if (seconds != null)
            {
                return Time.frameCount > coroutine.waitFrame && Time.time >= coroutine.waitUntilTime;
            }
            var other = wait as Coroutine;
            if (other != null)
            {
                return other.done;
            }
            var operation = wait as AsyncOperation;
            if (operation != null)
            {
                return operation.isDone;
            }
            return Time.frameCount > coroutine.waitFrame;
        }

        /// <summary>One pass over the running coroutines: after Update, or at the end of the frame.</summary>
        internal static void resume(bool endOfFrame)
        {
            foreach (var coroutine in running.ToArray())
            {
                if (coroutine.done)
                {
                    continue;
                }
                if (coroutine.owner != null && coroutine.owner.isDestroyed)
                {
                    stop(coroutine);
                    continue;
                }
                if (isReady(coroutine, endOfFrame))
                {
                    step(coroutine);
                }
            }
        }
    }
}
