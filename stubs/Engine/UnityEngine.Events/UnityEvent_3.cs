// Stand-in for UnityEngine.Events.UnityEvent<T0, T1, T2>: a 3-argument event with runtime listeners.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent<T0, T1, T2> : UnityEventBase
    {
        public void AddListener(UnityAction<T0, T1, T2> call) => AddDelegate(call);

        public void RemoveListener(UnityAction<T0, T1, T2> call) => RemoveDelegate(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var d in Snapshot())
                ((UnityAction<T0, T1, T2>)d)(arg0, arg1, arg2);
        }
    }
}
