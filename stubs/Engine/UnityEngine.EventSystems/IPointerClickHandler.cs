// Stand-in for UnityEngine.EventSystems.IPointerClickHandler: receives a tap (press and release) on the object.
namespace UnityEngine.EventSystems
{
    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
