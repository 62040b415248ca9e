// Stand-in for UnityEngine.EventSystems.BaseEventData: the data passed with a UI event.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        // The EventSystem is not kept: nothing reads it.
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}
