// Stand-in for UnityEngine.EventSystems.IInitializePotentialDragHandler: told when a drag may begin on the object.
namespace UnityEngine.EventSystems
{
    public interface IInitializePotentialDragHandler : IEventSystemHandler
    {
        void OnInitializePotentialDrag(PointerEventData eventData);
    }
}
