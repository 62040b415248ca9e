// Stand-in for UnityEngine.UI.Mask: clips children to its graphic (nothing is drawn; the flag is stored).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Mask : UIBehaviour
    {
        private bool m_ShowMaskGraphic = true;

        public bool showMaskGraphic
        {
            get => m_ShowMaskGraphic;
            set => m_ShowMaskGraphic = value;
        }
    }
}
