using Wingjoy.Framework.Runtime;

namespace WingjoyUtility.Runtime
{
    /// <summary>
    /// 字符串扩展
    /// Extension methods on strings.
    /// </summary>
    public static class StringExtension
    {
        /// <summary>The localized text of the key ("[Panel.Key]").</summary>
        public static string GS(this string key)
        {
            return CoreMain.Loc.GS(key);
        }
    }
}
