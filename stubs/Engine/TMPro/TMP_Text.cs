// Stand-in for TMPro.TMP_Text: the base of TextMesh Pro texts; it stores the text and its settings, and estimates its size instead of drawing glyphs.
using System;
using System.Collections.Generic;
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
        [SerializeField] protected float m_fontSize = 36f;
        [SerializeField] protected TextAlignmentOptions m_textAlignment = TextAlignmentOptions.TopLeft;

        /// <summary>The text as set, rich text tags included. Null is kept as an empty string.</summary>
        public virtual string text
        {
            get => m_text;
            set => m_text = value ?? string.Empty;
        }

        // A label of a placeholder prefab has the text of the prefab's view.
        internal override void OnPlaceholderAdded()
        {
            List<string> texts = PrefabViews.Texts(transform);
            if (texts != null)
                text = texts[0];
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
            return s_RichTag.Replace(m_text, string.Empty);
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

        public float fontSize
        {
            get => m_fontSize;
            set => m_fontSize = value;
        }

        public TextAlignmentOptions alignment
        {
            get => m_textAlignment;
            set => m_textAlignment = value;
        }

        public float preferredHeight => GetPreferredValues(m_text, WrapWidth(), float.PositiveInfinity).y;

        /// <summary>
        /// An estimate of the laid-out size: wide (CJK) characters take one em, others half an em,
        /// lines are 1.2 em high, and lines wrap at the given width (when it is finite and positive).
        /// </summary>
        public Vector2 GetPreferredValues(string text, float width, float height)
        {
            string plain = s_RichTag.Replace(text ?? string.Empty, string.Empty);
            float em = m_fontSize;
            float available = width;
            bool wrap = !float.IsInfinity(available) && available > 0;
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
                float w = c >= 0x2E80 ? em : em * 0.5f;
                if (wrap && line + w > available && line > 0)
                {
                    maxLine = Math.Max(maxLine, line);
                    line = 0;
                    lines++;
                }
                line += w;
            }
            maxLine = Math.Max(maxLine, line);
            float lineHeight = em * 1.2f;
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
