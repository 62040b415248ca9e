// Stand-in for UnityEngine.Events.UnityEvent<T0>: a one-argument event with runtime listeners.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) => AddDelegate(call);

        public void RemoveListener(UnityAction<T0> call) => RemoveDelegate(call);

        public void Invoke(T0 arg0)
        {
            foreach (var d in Snapshot())
                ((UnityAction<T0>)d)(arg0);
        }
    }
}
