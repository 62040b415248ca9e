// Stand-in for UnityEngine.EventSystems.IScrollHandler: receives scroll-wheel movement.
namespace UnityEngine.EventSystems
{
    public interface IScrollHandler : IEventSystemHandler
    {
        void OnScroll(PointerEventData eventData);
    }
}
