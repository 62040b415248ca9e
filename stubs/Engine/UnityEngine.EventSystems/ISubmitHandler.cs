// Stand-in for UnityEngine.EventSystems.ISubmitHandler: receives the submit (confirm) action while selected.
namespace UnityEngine.EventSystems
{
    public interface ISubmitHandler : IEventSystemHandler
    {
        void OnSubmit(BaseEventData eventData);
    }
}
