// Stand-in for UnityEngine.UI.Text: a legacy text graphic; its preferred size is a plain estimate from the characters.
using System;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;
        private int m_FontSize = 14;
        private TextAnchor m_Alignment = TextAnchor.UpperLeft;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }

        public int fontSize
        {
            get => m_FontSize;
            set => m_FontSize = value;
        }

        public TextAnchor alignment
        {
            get => m_Alignment;
            set => m_Alignment = value;
        }

        // Estimate: a CJK character is one em wide, any other about half; lines are 1.2 fontSize high; rich text tags take no room.
        public virtual float preferredWidth
        {
            get
            {
                float widest = 0f;
                foreach (var line in Lines())
                {
                    float width = 0f;
                    foreach (char c in line)
                        width += c >= 0x2E80 ? 1f : 0.55f;
                    widest = Math.Max(widest, width);
                }
                return widest * m_FontSize;
            }
        }

        public virtual float preferredHeight => Lines().Length * m_FontSize * 1.2f;

        private string[] Lines()
        {
            var plain = System.Text.RegularExpressions.Regex.Replace(m_Text, "<[^>]*>", string.Empty);
            return plain.Split('\n');
        }
    }
}
