// Part of the engine stand-in (engine host, not rebuilt): MonoBehaviour.Invoke timers, run after
// the frame's coroutines in scaled time; a destroyed behaviour's timers are dropped.
using System.Collections.Generic;

namespace UnityEngine
{
    internal static class Invoker
    {
        private class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public float at;
        }

        private static readonly List<Timer> timers = new List<Timer>();

        internal static void Add(MonoBehaviour owner, string method, float delay)
        {
            timers.Add(new Timer { owner = owner, method = method, at = Time.time + delay });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            timers.RemoveAll(t => ReferenceEquals(t.owner, owner) && t.method == method);
        }

        internal static void Clear() => timers.Clear();

        internal static void Tick()
        {
            foreach (var timer in timers.ToArray())
            {
                if (timer.owner.destroyed) timers.Remove(timer);
                else if (Time.time >= timer.at && timers.Remove(timer)) EngineHost.Call(timer.owner, timer.method);
            }
        }
    }
}
