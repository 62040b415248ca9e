// Stand-in for Cysharp.Threading.Tasks.DelayType: which clock UniTask.Delay counts (all are the virtual game clock here).
namespace Cysharp.Threading.Tasks
{
    public enum DelayType
    {
        DeltaTime,
        UnscaledDeltaTime,
        Realtime
    }
}
