// Stand-in for UnityEngine.ColorUtility: parses HTML color strings (#RGB, #RGBA, #RRGGBB, #RRGGBBAA, names).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Only parsing is here: Unity's ColorUtility also has ToHtmlStringRGB and ToHtmlStringRGBA,
    /// which this stub lacks.
    /// </summary>
    public static class ColorUtility
    {
        static readonly Dictionary<string, string> namedColors = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "red", "FF0000" }, { "cyan", "00FFFF" }, { "blue", "0000FF" }, { "darkblue", "0000A0" },
            { "lightblue", "ADD8E6" }, { "purple", "800080" }, { "yellow", "FFFF00" }, { "lime", "00FF00" },
            { "fuchsia", "FF00FF" }, { "white", "FFFFFF" }, { "silver", "C0C0C0" }, { "grey", "808080" },
            { "gray", "808080" }, { "black", "000000" }, { "orange", "FFA500" }, { "brown", "A52A2A" },
            { "maroon", "800000" }, { "green", "008000" }, { "olive", "808000" }, { "navy", "000080" },
            { "teal", "008080" }, { "aqua", "00FFFF" }, { "magenta", "FF00FF" },
        };

        public static bool TryParseHtmlString(string htmlString, out Color color)
        {
            color = default;
            if (string.IsNullOrEmpty(htmlString))
                return false;
            string hex;
            if (htmlString[0] == '#')
                hex = htmlString.Substring(1);
            else if (!namedColors.TryGetValue(htmlString, out hex))
                return false;

            foreach (char c in hex)
            {
                if (!Uri.IsHexDigit(c))
                    return false;
            }

            byte r, g, b, a = 255;
            switch (hex.Length)
            {
                case 3:
                case 4:
                    r = Short(hex[0]);
                    g = Short(hex[1]);
                    b = Short(hex[2]);
                    if (hex.Length == 4) a = Short(hex[3]);
                    break;
                case 6:
                case 8:
                    r = Byte(hex, 0);
                    g = Byte(hex, 2);
                    b = Byte(hex, 4);
                    if (hex.Length == 8) a = Byte(hex, 6);
                    break;
                default:
                    return false;
            }
            color = new Color32(r, g, b, a);
            return true;
        }

        static byte Short(char c)
        {
            int v = int.Parse(c.ToString(), NumberStyles.HexNumber);
            return (byte)(v * 17);
        }

        static byte Byte(string hex, int start) => byte.Parse(hex.Substring(start, 2), NumberStyles.HexNumber);
    }
}
