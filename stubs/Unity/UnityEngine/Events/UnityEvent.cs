// Stand-in for UnityEngine.Events.UnityEvent and UnityEvent<T0>: listeners added from code, called
// in the order they were added. Like Unity, a copy made by Instantiate starts without the
// listeners added at run time.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => this.listeners.Add(call);

        public void RemoveListener(UnityAction call) => this.listeners.Remove(call);

        public void RemoveAllListeners() => this.listeners.Clear();

        /// <summary>Calls the listeners present when the call starts.</summary>
        public void Invoke()
        {
            foreach (var listener in this.listeners.ToArray())
            {
                listener();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => this.listeners.Add(call);

        public void RemoveListener(UnityAction<T0> call) => this.listeners.Remove(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in this.listeners.ToArray())
            {
                listener(arg0);
            }
        }
    }
}
