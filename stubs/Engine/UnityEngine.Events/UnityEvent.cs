// Stand-in for UnityEngine.Events.UnityEvent: a zero-argument event with runtime listeners.
using System;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call) => AddDelegate(call);

        public void RemoveListener(UnityAction call) => RemoveDelegate(call);

        public void Invoke()
        {
            foreach (var d in Snapshot())
                ((UnityAction)d)();
        }
    }
}
