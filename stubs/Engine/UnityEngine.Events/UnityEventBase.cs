// Stand-in for UnityEngine.Events.UnityEventBase: the runtime listener list that every UnityEvent keeps.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase : ICloneOnInstantiate
    {
        private readonly List<Delegate> m_Listeners = new List<Delegate>();

        public void RemoveAllListeners() => m_Listeners.Clear();

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null)
                m_Listeners.Add(listener);
        }

        // Like Unity: removes every registration of the same target and method.
        protected void RemoveDelegate(Delegate listener)
        {
            if (listener != null)
                m_Listeners.RemoveAll(d => d.Equals(listener));
        }

        // Invoke walks a snapshot, so listeners added or removed while it runs don't disturb the loop.
        protected Delegate[] Snapshot() => m_Listeners.ToArray();

        // Object.Instantiate gives the copy a fresh event of the same type, without runtime listeners.
        public object CloneForInstantiate() => Activator.CreateInstance(GetType(), true);

        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }
}
