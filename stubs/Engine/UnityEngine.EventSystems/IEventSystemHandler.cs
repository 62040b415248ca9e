// Stand-in for UnityEngine.EventSystems.IEventSystemHandler: the base of every UI event handler interface.
namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler
    {
    }
}
