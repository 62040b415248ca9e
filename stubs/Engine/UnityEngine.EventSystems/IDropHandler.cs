// Stand-in for UnityEngine.EventSystems.IDropHandler: receives a drag released over the object.
namespace UnityEngine.EventSystems
{
    public interface IDropHandler : IEventSystemHandler
    {
        void OnDrop(PointerEventData eventData);
    }
}
