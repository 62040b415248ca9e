// Stand-in for UnityEngine.EventSystems.IPointerDownHandler: receives a press on the object.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler : IEventSystemHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }
}
