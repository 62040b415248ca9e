// Stand-in for UnityEngine.AsyncOperation: an engine operation (scene load, unload) with isDone and progress.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        bool m_IsDone;
        float m_Progress;

        public bool isDone => m_IsDone;

        public float progress => m_Progress;

        internal void Complete()
        {
            m_IsDone = true;
            m_Progress = 1f;
        }
    }
}
