// Stand-in for UnityEngine.EventSystems.IPointerEnterHandler: receives the pointer entering the object.
namespace UnityEngine.EventSystems
{
    public interface IPointerEnterHandler : IEventSystemHandler
    {
        void OnPointerEnter(PointerEventData eventData);
    }
}
