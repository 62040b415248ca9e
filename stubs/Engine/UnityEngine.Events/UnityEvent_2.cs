// Stand-in for UnityEngine.Events.UnityEvent<T0, T1>: a 2-argument event with runtime listeners.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0, T1> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1> call) => AddDelegate(call);

        public void RemoveListener(UnityAction<T0, T1> call) => RemoveDelegate(call);

        public void Invoke(T0 arg0, T1 arg1)
        {
            foreach (var d in Snapshot())
                ((UnityAction<T0, T1>)d)(arg0, arg1);
        }
    }
}
