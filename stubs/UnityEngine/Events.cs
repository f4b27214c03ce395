// Stand-in for the Unity engine: UnityEvent and its listener list.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        List<Delegate> listeners = new List<Delegate>();

        protected void Add(Delegate d) { if (d != null) listeners.Add(d); }
        protected void Remove(Delegate d) { listeners.RemoveAll(x => x.Equals(d)); }
        // Listeners added or removed while invoking take effect on the next Invoke, as in Unity.
        protected Delegate[] Snapshot() => listeners.ToArray();
        public void RemoveAllListeners() { listeners.Clear(); }

        // Used by Instantiate: copies the listeners; a delegate whose target maps to another object
        // is re-created on that object.
        internal UnityEventBase CloneRemapped(Func<object, object> remap)
        {
            var clone = (UnityEventBase)MemberwiseClone();
            clone.listeners = new List<Delegate>();
            foreach (var d in listeners)
            {
                object t = d.Target == null ? null : remap(d.Target);
                clone.listeners.Add(t != null && !ReferenceEquals(t, d.Target) ? Delegate.CreateDelegate(d.GetType(), t, d.Method) : d);
            }
            return clone;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => Add(call);
        public void RemoveListener(UnityAction call) => Remove(call);
        public void Invoke() { foreach (var d in Snapshot()) ((UnityAction)d)(); }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => Add(call);
        public void RemoveListener(UnityAction<T0> call) => Remove(call);
        public void Invoke(T0 arg0) { foreach (var d in Snapshot()) ((UnityAction<T0>)d)(arg0); }
    }
}
