// Stand-in for Unity's UnityEngine.Events: UnityAction delegates and UnityEvent, which calls its
// listeners in the order they were added. The listeners sit in a List so Instantiate copies and remaps them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        protected List<Delegate> listeners = new List<Delegate>();
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }

        /// <summary>A call that takes no argument, as the inspector wires one.</summary>
        public void AddListener(UnityAction call) { listeners.Add(call); }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in listeners.ToArray())
            {
                if (call is UnityAction<T0> typed)
                {
                    typed(arg0);
                }
                else
                {
                    ((UnityAction)call)();
                }
            }
        }
    }
}
