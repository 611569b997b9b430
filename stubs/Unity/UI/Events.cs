// Stand-in for Unity's UnityEngine.Events: UnityEvent and UnityEvent<T0> holding the listeners added
// in code (what the scene would wire in the inspector is wired with AddListener); run in order added.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase
    {
        internal List<Delegate> listeners = new List<Delegate>();

        /// <summary>
        /// For Instantiate: a new event of the same type with the same listeners, except that a
        /// listener whose target maps to another object (its clone) is bound to that object instead.
        /// </summary>
        internal UnityEventBase CloneFor(Func<object, object> map)
        {
            UnityEventBase clone = (UnityEventBase)Activator.CreateInstance(GetType());
            foreach (Delegate listener in listeners)
            {
                object target = listener.Target == null ? null : map(listener.Target);
                if (target == listener.Target)
                    clone.listeners.Add(listener);
                else
                    clone.listeners.Add(Delegate.CreateDelegate(listener.GetType(), target, listener.Method));
            }
            return clone;
        }
    }

    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void Invoke()
        {
            // A copy, so listeners added by a listener take effect on the next Invoke.
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            listeners.Add(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (UnityAction<T0> call in listeners.ToArray())
            {
                call(arg0);
            }
        }
    }
}
