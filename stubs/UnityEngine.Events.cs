// Stand-in for UnityEngine.Events: events that call their listeners, the persistent ones (wired in a scene,
// here by the host's builders: a target, a method name and an optional argument) first.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events {
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase {
        public class PersistentCall { public Object target; public string methodName; public object argument; }
        /// <summary>The listeners a scene wires; a listener with no argument gets the event's own value.</summary>
        public readonly List<PersistentCall> persistentCalls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName, object argument = null) =>
            persistentCalls.Add(new PersistentCall { target = target, methodName = methodName, argument = argument });

        public int GetPersistentEventCount() => persistentCalls.Count;

        /// <summary>A copy for an instantiated clone: the persistent listeners, their targets mapped as the clone's
        /// references are (listeners added in code are not serialized, so they are not copied).</summary>
        internal UnityEventBase CloneFor(Func<Object, Object> map) {
            var copy = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (var p in persistentCalls) copy.persistentCalls.Add(new PersistentCall { target = map(p.target), methodName = p.methodName, argument = p.argument });
            return copy;
        }

        protected void InvokePersistent(object eventValue) {
            foreach (var p in persistentCalls.ToList())
                if (p.target) Engine.Call(p.target, p.methodName, p.argument ?? eventValue);
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void RemoveListener(UnityAction call) => listeners.Remove(call);
        public void Invoke() {
            InvokePersistent(null);
            foreach (var l in listeners.ToList()) Engine.Guard(() => l());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => listeners.Add(call);
        public void RemoveListener(UnityAction<T0> call) => listeners.Remove(call);
        public void Invoke(T0 arg0) {
            InvokePersistent(arg0);
            foreach (var l in listeners.ToList()) Engine.Guard(() => l(arg0));
        }
    }
}
