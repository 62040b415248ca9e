// Stand-in for UnityEngine.UI.RectMask2D: clips children to its rectangle (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class RectMask2D : UIBehaviour
    {
    }
}
