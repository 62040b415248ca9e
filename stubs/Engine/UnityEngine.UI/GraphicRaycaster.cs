// Stand-in for UnityEngine.UI.GraphicRaycaster: finds the graphics under the pointer; nothing is rendered, so it finds none.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
        }
    }
}
