// Stand-in for UnityEngine.UI.Mask: clips children to its graphic (nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Mask : UIBehaviour
    {
    }
}
