// Stand-in for UnityEngine.Events (engine host, not rebuilt): actions and events with listeners.
// Persistent listeners (the inspector's, written by UnityEditor.Events.UnityEventTools) run before
// the ones added at run time and are copied by Instantiate, pointing at the copies.
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();
        private readonly List<(Object target, MethodInfo method)> persistentCalls = new List<(Object, MethodInfo)>();

        internal void AddPersistentListener(UnityAction call) => persistentCalls.Add(((Object)call.Target, call.Method));

        internal UnityEvent CopyPersistent(Dictionary<Object, Object> map)
        {
            var copy = (UnityEvent)System.Activator.CreateInstance(GetType());
            foreach (var (target, method) in persistentCalls) copy.persistentCalls.Add((map.TryGetValue(target, out var mapped) ? mapped : target, method));
            return copy;
        }

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveListener(UnityAction call) => listeners.Remove(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (var (target, method) in persistentCalls) method.Invoke(target, null);
            foreach (var listener in listeners.ToArray()) listener();
        }
    }

    /// <summary>
    /// Unlike Unity's UnityEvent&lt;T0&gt;, this one keeps no persistent listeners and has no
    /// RemoveAllListeners.
    /// </summary>
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => listeners.Add(call);

        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in listeners.ToArray()) listener(arg0);
        }
    }
}
