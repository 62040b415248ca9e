// Stand-in for UnityEngine.Events.UnityAction: the listener delegates of UnityEvents (0 or 1 argument).
namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);
}
