// Part of the engine stand-in (engine host, not rebuilt): coroutines as Unity runs them after
// Update: null waits a frame, WaitForSeconds scaled time, WaitForEndOfFrame the frame's end, a
// nested IEnumerator or Coroutine until it ends, a CustomYieldInstruction while keepWaiting.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Coroutines are kept in one running list: Start runs a routine at once to its first yield,
    /// and each later Tick resumes the ones whose wait has ended. Advance walks a stack of nested
    /// enumerators, so an inner routine runs to its end before its caller goes on, and a thrown
    /// exception is logged and ends the whole coroutine.
    /// </summary>
    public class YieldInstruction
    {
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
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset()
        {
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object waitingOn;
        internal float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            stack.Push(routine);
        }
    }

    internal static class CoroutineRunner
    {
        private static readonly List<Coroutine> running = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine(owner, routine);
            running.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void Stop(Coroutine coroutine)
        {
            if (coroutine == null) return;
            coroutine.done = true;
            running.Remove(coroutine);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var coroutine in running.FindAll(c => c.owner == (object)owner)) Stop(coroutine);
        }

        internal static void Clear() => running.Clear();

        /// <summary>Resumes each coroutine whose wait is over; endOfFrame runs those that wait for the frame's end.</summary>
        internal static void Tick(bool endOfFrame)
        {
            foreach (var coroutine in running.ToArray())
            {
                if (coroutine.done) continue;
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy)
                {
                    Stop(coroutine);
                    continue;
                }
                object wait = coroutine.waitingOn;
                if ((wait is WaitForEndOfFrame) != endOfFrame) continue;
                if (wait is WaitForSeconds && Time.time < coroutine.resumeAt) continue;
                if (wait is Coroutine inner && !inner.done) continue;
                if (wait is CustomYieldInstruction custom && custom.keepWaiting) continue;
                Advance(coroutine);
            }
        }

        private static void Advance(Coroutine coroutine)
        {
            while (coroutine.stack.Count > 0)
            {
                var top = coroutine.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                    coroutine.stack.Clear();
                    break;
                }
                if (coroutine.done) return;
                if (!more)
                {
                    coroutine.stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested && !(current is CustomYieldInstruction))
                {
                    coroutine.stack.Push(nested);
                    continue;
                }
                coroutine.waitingOn = current;
                if (current is WaitForSeconds seconds) coroutine.resumeAt = Time.time + seconds.seconds;
                return;
            }
            coroutine.done = true;
            running.Remove(coroutine);
        }
    }
}
