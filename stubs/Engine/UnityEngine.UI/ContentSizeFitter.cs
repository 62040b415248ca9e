// Stand-in for UnityEngine.UI.ContentSizeFitter: how the rect would be fitted to its content (stored; nothing is resized).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode
        {
            Unconstrained,
            MinSize,
            PreferredSize
        }

        private FitMode m_HorizontalFit = FitMode.Unconstrained;
        private FitMode m_VerticalFit = FitMode.Unconstrained;

        public FitMode horizontalFit
        {
            get => m_HorizontalFit;
            set => m_HorizontalFit = value;
        }

        public FitMode verticalFit
        {
            get => m_VerticalFit;
            set => m_VerticalFit = value;
        }
    }
}
