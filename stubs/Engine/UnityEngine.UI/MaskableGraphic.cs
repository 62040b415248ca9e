// Stand-in for UnityEngine.UI.MaskableGraphic: a Graphic that a Mask may clip.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
        private bool m_Maskable = true;

        public bool maskable
        {
            get => m_Maskable;
            set => m_Maskable = value;
        }
    }
}
