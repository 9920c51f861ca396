// Stand-in for the Unity engine (UnityEngine.Events): events with persistent (inspector) and runtime listeners.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [System.Serializable]
    public abstract class UnityEventBase
    {
        internal List<System.Delegate> p = new List<System.Delegate>(), r = new List<System.Delegate>();
        public void RemoveAllListeners() => r.Clear();
        // Persistent first, then runtime; a snapshot, so listeners may edit the lists while it runs.
        internal System.Delegate[] Calls() { var l = new List<System.Delegate>(p); l.AddRange(r); return l.ToArray(); }
    }

    [System.Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => r.Add(call);
        public void RemoveListener(UnityAction call) => r.RemoveAll(call.Equals);
        public void AddPersistentListener(UnityAction call) => p.Add(call);
        public void Invoke() { foreach (UnityAction a in Calls()) a(); }
    }

    [System.Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => r.Add(call);
        public void RemoveListener(UnityAction<T0> call) => r.RemoveAll(call.Equals);
        public void AddPersistentListener(UnityAction<T0> call) => p.Add(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in Calls()) a(arg0); }
    }
}
