// Stand-in for UnityEngine.EventSystems.BaseRaycaster: the base of components that find what the pointer is over.
namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
    }
}
