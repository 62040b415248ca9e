// Stand-in for UnityEngine.UI.ColorBlock: the tint colors of a Selectable's states (stored only; nothing is drawn).
using System;

namespace UnityEngine.UI
{
    [Serializable]
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color highlightedColor { get; set; }
        public Color pressedColor { get; set; }
        public Color selectedColor { get; set; }
        public Color disabledColor { get; set; }
        public float colorMultiplier { get; set; }
        public float fadeDuration { get; set; }

        public static ColorBlock defaultColorBlock { get; } = new ColorBlock
        {
            normalColor = new Color(1f, 1f, 1f, 1f),
            highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
            pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f),
            selectedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f),
            disabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f),
            colorMultiplier = 1f,
            fadeDuration = 0.1f,
        };
    }
}
