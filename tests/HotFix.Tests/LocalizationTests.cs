/*
 * Checks the zh_CN table through CoreMain.Loc.GS: filled format texts, the rule that a missing key
 * comes back as itself, and that every key the code names has a text. The last check joins the
 * keys SourceKeys finds in src with CommonLocKey's constants. It counts any key that GS returns
 * unchanged as missing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using HotFixPlayer;
using SecondLife.Definition;
using SecondLife.Definition.ConstantVariable;
using Wingjoy.Framework.Runtime;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The zh_CN localization table read through CoreMain.Loc, and the keys the code names: the literal keys in
    /// src, the common words of Constant.LocStr and the keys of CommonLocKey.
    /// Each test starts a fresh game through the player, as the program does.
    /// </summary>
    public class LocalizationTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own GUID-named save
        /// folder under the temp path.
        /// </summary>
        public LocalizationTests()
        {
            GamePlayer.Start(Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid()), entrance: false);
        }

        [Fact]
        public void AFormatTextFilledWithItsCallersArgumentsReadsAsASentence()
        {
            // As TalentMarketChooseCompanyPanel, MatchmakingCornerPanel and ParkPanel fill them.
            Assert.Equal("恭喜你被星辰科技录用为工程师，年薪120,000元！",
                string.Format(CoreMain.Loc.GS("[TalentMarketPanel.FindJobSuccessFormat]"), "星辰科技", "工程师", "120,000"));
            Assert.Equal("你今年已经尝试认识过李雷了。",
                string.Format(CoreMain.Loc.GS(CommonLocKey.MatchmakingHadTryRecognizeFormat), "李雷"));
            Assert.Equal("年龄：26岁", string.Format(Constant.LocStr.AgeFormat, 26));
            Assert.Equal("确定", Constant.LocStr.OK);
        }

        [Fact]
        public void AKeyTheTableLacksComesBackAsTheKey()
        {
            // The miss rule checked here is what the missing-key check below relies on: an
            // unchanged key means no text.
            Assert.Equal("[NoSuchPanel.NoSuchText]", CoreMain.Loc.GS("[NoSuchPanel.NoSuchText]"));
        }

        [Fact]
        public void EveryKeyTheCodeNamesHasAText()
        {
            // The sorted set drops keys named in several files, so a failure lists each missing
            // key once and in order.
            var keys = new SortedSet<string>(SourceKeys());
            keys.UnionWith(typeof(CommonLocKey).GetFields().Select(f => (string)f.GetRawConstantValue()));
            // Guards the scan: if RepoRoot or the patterns found nothing, the missing-key check
            // would pass on an empty set.
            Assert.True(keys.Count > 1000, keys.Count + " keys found in src");

            var missing = keys.Where(k => CoreMain.Loc.GS(k) == k).ToList();
            // A LocStr word has no text when its value is still its own key, [Constant.LocStr.X]
            // for a property X.
            var words = typeof(Constant.LocStr).GetProperties().Where(p => (string)p.GetValue(null) == "[Constant.LocStr." + p.Name + "]");

            Assert.Empty(missing);
            Assert.Empty(words.Select(p => p.Name));
        }

        /// <summary>The literal keys of the GS calls in the src files: GS("[A.B]"), GS(c ? "[A.B]" : "[A.C]"), "[A.B]".GS().</summary>
        private static IEnumerable<string> SourceKeys()
        {
            var literal = new Regex("\"(\\[[^\"\\]]+\\])\"");
            var extension = new Regex("\"(\\[[^\"\\]]+\\])\"\\s*\\.\\s*GS\\s*\\(\\s*\\)");
            foreach (var file in Directory.EnumerateFiles(Path.Combine(RepoRoot(), "src"), "*.cs", SearchOption.AllDirectories))
            {
                if (file.Contains(Path.DirectorySeparatorChar + "bin" + Path.DirectorySeparatorChar) || file.Contains(Path.DirectorySeparatorChar + "obj" + Path.DirectorySeparatorChar))
                {
                    continue;
                }
                var text = File.ReadAllText(file);
                // Each GS( starts a slice. In the extension form the parentheses are empty, so its
                // slice yields nothing and the extension pattern below finds it instead.
                foreach (Match call in Regex.Matches(text, "\\bGS\\s*\\("))
                {
                    var end = call.Index + call.Length;
                    // Counts parentheses from depth 1 until the call's closing one, leaving end
                    // one past it, or at the text's end. For GS(c ? "[A.B]" : F("x")), F( lifts
                    // depth to 2, its ) drops it to 1 and the last ) to 0.
                    for (var depth = 1; end < text.Length && depth > 0; end++)
                    {
                        depth += text[end] == '(' ? 1 : text[end] == ')' ? -1 : 0;
                    }
                    // Every bracketed literal in the slice counts, so both branches of a
                    // conditional key are checked.
                    foreach (Match key in literal.Matches(text.Substring(call.Index, end - call.Index)))
                    {
                        yield return key.Groups[1].Value;
                    }
                }
                foreach (Match key in extension.Matches(text))
                {
                    yield return key.Groups[1].Value;
                }
            }
        }

        /// <summary>The folder above the test's output that holds src/HotFix.csproj.</summary>
        private static string RepoRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "src", "HotFix.csproj")))
            {
                dir = dir.Parent;
            }
            return dir.FullName;
        }
    }
}
