// Stand-in for UnityEngine.UI.RawImage: a texture graphic with its UV rectangle.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        private Texture m_Texture;
        private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get => m_Texture;
            set => m_Texture = value;
        }

        public Rect uvRect
        {
            get => m_UVRect;
            set => m_UVRect = value;
        }
    }
}
