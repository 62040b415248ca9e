using System;
using System.IO;
using CatLib;
using HotFixPlayer;
using SecondLife.API;
using SecondLife.Commands;
using SecondLife.Data;
using WingjoyEventSource.Runtime.API;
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

        /// <summary>Taps the last button shown whose text reads label, and lets a moment pass.</summary>
        public static void Tap(this GamePlayer player, string label)
        {
            var line = player.Screen().FindLast(l => l.EndsWith("[Button] " + label));
            Assert.True(line != null, "no button " + label + "\n" + string.Join("\n", player.Screen()));
            player.Run("click " + line.Substring(0, line.IndexOf(" [", StringComparison.Ordinal)), "wait 1");
        }

        /// <summary>Whether a line of the screen holds text.</summary>
        public static bool Shows(this GamePlayer player, string text) => player.Screen().Exists(l => l.Contains(text));

        /// <summary>
        /// The start on an empty save, as a player has it: the boot, a tap on the new life's screen and the sign-in
        /// closed, the main screen shown. The life is born in a town that town accepts (another save is started until
        /// one is), lives age years before the tap and is given cash.
        /// </summary>
        public static GamePlayer EnterNewLife(int age = 0, long cash = 0, Func<LifePlayer, bool> town = null)
        {
            GamePlayer player;
            do
            {
                player = GamePlayer.Start(Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid()));
            }
            while (town != null && !town(LifePlayer.SelfPlayer));
            for (int i = 0; i < age; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            player.Run("click NewLifePanel");
            player.Wait(8);
            player.Run("click SignPanel/Return");
            player.CloseDialogs();
            if (cash != 0)
            {
                LifePlayer.SelfPlayer.MoneyModifyEvent(cash);
            }
            return player;
        }

        /// <summary>Lets a moment pass (what the year brought comes a little later), then closes the dialogs up one after the other.</summary>
        public static void CloseDialogs(this GamePlayer player)
        {
            player.Wait(1);
            while (player.Screen().Exists(l => l.StartsWith("Dialog/Close ")))
            {
                player.Run("click Dialog/Close");
            }
        }

        /// <summary>From the main screen: Activity, then the facility whose button reads label.</summary>
        public static void GoTo(this GamePlayer player, string label)
        {
            player.Run("click MainCanvasPanel/MainButtons/Activity");
            player.Wait(1);
            var button = player.Screen().Find(l => l.StartsWith("GeneralActivityUIForm") && l.EndsWith("[Button] " + label));
            Assert.NotNull(button);
            player.Run("click " + button.Substring(0, button.IndexOf(" [", StringComparison.Ordinal)));
            player.Wait(1);
        }
    }
}
