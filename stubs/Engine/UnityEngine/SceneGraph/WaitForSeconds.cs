// Stand-in for UnityEngine.WaitForSeconds: a coroutine yield that resumes after the given span of game time.
namespace UnityEngine
{
    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds)
        {
            m_Seconds = seconds;
        }
    }
}
