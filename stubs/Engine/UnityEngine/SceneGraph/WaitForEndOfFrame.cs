// Stand-in for UnityEngine.WaitForEndOfFrame: a coroutine yield that resumes at the end of the frame, after all updates.
namespace UnityEngine
{
    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }
}
