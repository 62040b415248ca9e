// Stand-in for UnityEngine.EventSystems.ISelectHandler: told when the object becomes the selected one.
namespace UnityEngine.EventSystems
{
    public interface ISelectHandler : IEventSystemHandler
    {
        void OnSelect(BaseEventData eventData);
    }
}
