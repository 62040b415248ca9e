// Stand-in for TMPro.TMP_Text: the base of TextMesh Pro texts; it stores the text and its settings, and estimates its size instead of drawing glyphs.
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        // Rich text tags that TMP understands: <b>, </color>, <color=#fff>, <size=30>, <sprite name="x"> ...
        private static readonly Regex s_RichTag = new Regex(
            @"</?(b|i|u|s|color|size|sprite|font|material|mark|sup|sub|align|alpha|cspace|indent|line-height|line-indent|link|lowercase|uppercase|smallcaps|margin|mspace|nobr|noparse|page|pos|rotate|space|style|voffset|width|gradient|allcaps|br)(=[^>]*|\s[^>]*)?>",
            RegexOptions.IgnoreCase | RegexOptions.Compiled);

        [SerializeField] protected string m_text = string.Empty;
        [SerializeField] protected Material m_sharedMaterial;
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected float m_fontSizeMin = 18f;
        [SerializeField] protected float m_fontSizeMax = 72f;
        [SerializeField] protected bool m_enableAutoSizing;
        [SerializeField] protected FontStyles m_fontStyle = FontStyles.Normal;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;
        [SerializeField] protected bool m_isRichText = true;
        [SerializeField] protected bool m_enableWordWrapping = true;
        [SerializeField] protected TextOverflowModes m_overflowMode = TextOverflowModes.Overflow;
        [SerializeField] protected int m_maxVisibleCharacters = 99999;
        [SerializeField] protected float m_lineSpacing;
        [SerializeField] protected float m_characterSpacing;

        /// <summary>The text as set, rich text tags included. Null is kept as an empty string.</summary>
        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? string.Empty;
        }

        public void SetText(string sourceText)
        {
            text = sourceText;
        }

        public void SetText(string sourceText, bool syncTextInputBox)
        {
            text = sourceText;
        }

        /// <summary>The text without its rich text tags, as the player reads it.</summary>
        public string GetParsedText()
        {
            return m_isRichText ? s_RichTag.Replace(m_text, string.Empty) : m_text;
        }

        public float alpha
        {
            get => color.a;
            set
            {
                Color c = color;
                c.a = value;
                color = c;
            }
        }

        public virtual Material fontSharedMaterial
        {
            get => m_sharedMaterial;
            set => m_sharedMaterial = value;
        }

        public virtual Material fontMaterial
        {
            get => m_sharedMaterial;
            set => m_sharedMaterial = value;
        }

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }

        public float fontSizeMin
        {
            get => m_fontSizeMin;
            set => m_fontSizeMin = value;
        }

        public float fontSizeMax
        {
            get => m_fontSizeMax;
            set => m_fontSizeMax = value;
        }

        public bool enableAutoSizing
        {
            get => m_enableAutoSizing;
            set => m_enableAutoSizing = value;
        }

        public FontStyles fontStyle
        {
            get => m_fontStyle;
            set => m_fontStyle = value;
        }

        public TextAlignmentOptions alignment
        {
            get => m_textAlignment;
            set => m_textAlignment = value;
        }

        public bool richText
        {
            get => m_isRichText;
            set => m_isRichText = value;
        }

        public bool enableWordWrapping
        {
            get => m_enableWordWrapping;
            set => m_enableWordWrapping = value;
        }

        public TextOverflowModes overflowMode
        {
            get => m_overflowMode;
            set => m_overflowMode = value;
        }

        public int maxVisibleCharacters
        {
            get => m_maxVisibleCharacters;
            set => m_maxVisibleCharacters = value;
        }

        public float lineSpacing
        {
            get => m_lineSpacing;
            set => m_lineSpacing = value;
        }

        public float characterSpacing
        {
            get => m_characterSpacing;
            set => m_characterSpacing = value;
        }

        public float preferredHeight => GetPreferredValues(m_text, WrapWidth(), float.PositiveInfinity).y;

        /// <summary>
        /// An estimate of the laid-out size: wide (CJK) characters take one em, others half an em,
        /// lines are 1.2 em high, and lines wrap at the given width when word wrapping is on.
        /// </summary>
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            string plain = m_isRichText ? s_RichTag.Replace(text ?? string.Empty, string.Empty) : text ?? string.Empty;
            float em = m_fontSize;
            float available = width;
            bool wrap = m_enableWordWrapping && !float.IsInfinity(available) && available > 0;
            float maxLine = 0;
            int lines = 1;
            float line = 0;
            foreach (char c in plain)
            {
                if (c == '\n')
                {
                    maxLine = Math.Max(maxLine, line);
                    line = 0;
                    lines++;
                    continue;
                }
                float w = (c >= 0x2E80 ? em : em * 0.5f) + m_characterSpacing * em / 100f;
                if (wrap && line + w > available && line > 0)
                {
                    maxLine = Math.Max(maxLine, line);
                    line = 0;
                    lines++;
                }
                line += w;
            }
            maxLine = Math.Max(maxLine, line);
            float lineHeight = em * 1.2f + m_lineSpacing * em / 100f;
            return new Vector2(maxLine, lines * lineHeight);
        }

        private float WrapWidth()
        {
            RectTransform rt = rectTransform;
            float w = rt != null ? rt.rect.width : 0f;
            return w > 0 ? w : float.PositiveInfinity;
        }
    }
}
