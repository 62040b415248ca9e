// Stand-in for UnityEngine.UI.Shadow: a drop shadow effect of a graphic (color and offset stored; nothing is drawn).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Shadow : UIBehaviour
    {
        private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        private Vector2 m_EffectDistance = new Vector2(1f, -1f);

        public Color effectColor
        {
            get => m_EffectColor;
            set => m_EffectColor = value;
        }

        public Vector2 effectDistance
        {
            get => m_EffectDistance;
            set => m_EffectDistance = value;
        }
    }
}
