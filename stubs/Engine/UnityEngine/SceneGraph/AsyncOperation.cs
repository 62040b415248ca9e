// Stand-in for UnityEngine.AsyncOperation: an engine operation (scene load, unload) with isDone, progress and a completed event.
using System;

namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool m_IsDone;
        float m_Progress;
        Action<AsyncOperation> m_Completed;

        public bool isDone => m_IsDone;

        public float progress => m_Progress;

        /// <summary>Raised when the operation completes; a handler added after that runs at once.</summary>
        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone)
                    value?.Invoke(this);
                else
                    m_Completed += value;
            }
            remove => m_Completed -= value;
        }

        internal void Complete()
        {
            if (m_IsDone)
                return;
            m_IsDone = true;
            m_Progress = 1f;
            var handlers = m_Completed;
            m_Completed = null;
            handlers?.Invoke(this);
        }
    }
}
