using System;
using HotFixPlayer;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>The steps the tests take through the player: lines that must each answer "ok", and the text shown at a path.</summary>
    internal static class PlayerSteps
    {
        public static void Run(this GamePlayer player, params string[] lines)
        {
            foreach (var line in lines)
            {
                Assert.Equal("ok", player.Execute(line));
            }
        }

        /// <summary>The text of the screen line at path; null when nothing is shown there.</summary>
        public static string Shown(this GamePlayer player, string path)
        {
            var line = player.Screen().Find(l => l.StartsWith(path + " ["));
            return line?.Substring(line.IndexOf("] ", StringComparison.Ordinal) + 2);
        }
    }
}
