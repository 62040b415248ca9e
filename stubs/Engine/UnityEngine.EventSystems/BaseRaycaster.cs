// Stand-in for UnityEngine.EventSystems.BaseRaycaster: the base of components that find what the pointer is over.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }
}
