// Stand-in for UnityEngine.UI.Text: a legacy text graphic; its preferred size is a plain estimate from the characters.
using System;

namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        private string m_Text = string.Empty;
        private Font m_Font;
        private int m_FontSize = 14;
        private float m_LineSpacing = 1f;
        private TextAnchor m_Alignment = TextAnchor.UpperLeft;
        private bool m_RichText = true;
        private HorizontalWrapMode m_HorizontalOverflow = HorizontalWrapMode.Wrap;
        private VerticalWrapMode m_VerticalOverflow = VerticalWrapMode.Truncate;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }

        public Font font
        {
            get => m_Font;
            set => m_Font = value;
        }

        public int fontSize
        {
            get => m_FontSize;
            set => m_FontSize = value;
        }

        public float lineSpacing
        {
            get => m_LineSpacing;
            set => m_LineSpacing = value;
        }

        public TextAnchor alignment
        {
            get => m_Alignment;
            set => m_Alignment = value;
        }

        public bool supportRichText
        {
            get => m_RichText;
            set => m_RichText = value;
        }

        public HorizontalWrapMode horizontalOverflow
        {
            get => m_HorizontalOverflow;
            set => m_HorizontalOverflow = value;
        }

        public VerticalWrapMode verticalOverflow
        {
            get => m_VerticalOverflow;
            set => m_VerticalOverflow = value;
        }

        // Estimate: a CJK character is one em wide, any other about half; lines are fontSize * lineSpacing high.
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

        public virtual float preferredHeight => Lines().Length * m_FontSize * 1.2f * m_LineSpacing;

        private string[] Lines()
        {
            var plain = m_RichText ? System.Text.RegularExpressions.Regex.Replace(m_Text, "<[^>]*>", string.Empty) : m_Text;
            return plain.Split('\n');
        }
    }
}

namespace UnityEngine
{
    public enum HorizontalWrapMode
    {
        Wrap = 0,
        Overflow = 1
    }

    public enum VerticalWrapMode
    {
        Truncate = 0,
        Overflow = 1
    }
}
