// Stand-in for UnityEngine.UI.GraphicRaycaster: the component that finds the graphics under the pointer; nothing is rendered, so it has nothing to find.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class GraphicRaycaster : BaseRaycaster
    {
    }
}
