using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace SecondLife.Helper
{
    /// <summary>
    /// 敏感词过滤
    /// Masks the words of the sensitive word list (Data/SensitiveWords.json) in a text.
    /// </summary>
    public static class SensitiveWordFilterHelper
    {
        private static List<string> s_Words;

        private static List<string> Words => s_Words ??= JsonConvert.DeserializeObject<List<string>>(
            File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "SensitiveWords.json")));

        /// <summary>The text with each character of each sensitive word in it replaced by mask; ignoreCase finds the words in any case.</summary>
        public static string Filter(string text, char mask = '*', bool ignoreCase = true)
        {
            foreach (var word in Words)
            {
                text = text.Replace(word, new string(mask, word.Length), ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
            }
            return text;
        }
    }
}
