using System;
using System.IO;
using System.Linq;
using CatLib;
using HotFixPlayer;
using SecondLife.API;
using SecondLife.Commands;
using SecondLife.Data;
using WingjoyEventSource.Runtime.API;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The start through the boot, as a player has it: the new life's screen of an empty save, the main screen after
    /// a tap, the next year, a second start that continues the life, and a life ended from the activities.
    /// </summary>
    public class StartTests
    {
        private readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid());

        private static bool Shows(GamePlayer player, string prefix) => player.Screen().Any(line => line.StartsWith(prefix));

        /// <summary>A first start on an empty save, tapped into the game.</summary>
        private GamePlayer EnterNewLife()
        {
            var player = GamePlayer.Start(m_SaveDir);
            Assert.True(Shows(player, "NewLifePanel [Button]"));
            Assert.NotNull(LifePlayer.SelfPlayer);
            Assert.Equal("ok", player.Execute("click NewLifePanel"));
            player.Wait(8);
            Assert.Equal("ok", player.Execute("click SignPanel/Return"));
            return player;
        }

        [Fact]
        public void ANewLifeOpensTheMainScreenAndASecondStartContinuesIt()
        {
            var player = EnterNewLife();
            var self = LifePlayer.SelfPlayer;
            Assert.True(Shows(player, "MainCanvasPanel/MainButtons/PlayerNameBg/NameLabel [Text] " + self.FullName));
            Assert.True(Shows(player, "TopInfoPanel/Money/MoneyLabel [Text] 0"));
            Assert.Equal("ok", player.Execute("click MainCanvasPanel/MainButtons/NextYear"));
            player.Wait(2);
            Assert.Equal(1, self.Age.Value);
            Assert.True(player.Screen().Any(line => line.StartsWith("MainCanvasPanel/MainButtons/NextYear [Button]")));
            self.MoneyModifyEvent(5000);

            player = GamePlayer.Start(m_SaveDir);
            Assert.Equal(self.FullName, LifePlayer.SelfPlayer.FullName);
            Assert.Equal(1, LifePlayer.SelfPlayer.Age.Value);
            Assert.True(Shows(player, "MainCanvasPanel/MainButtons/PlayerNameBg/NameLabel [Text] " + self.FullName));
            Assert.True(Shows(player, "TopInfoPanel/Money/MoneyLabel [Text] 5,000") || Shows(player, "TopInfoPanel/Money/MoneyLabel [Text] 5000"));
        }

        [Fact]
        public void TheActivitiesOpenFromThreeAndEndingTheLifeWaitsForThirty()
        {
            var player = EnterNewLife();
            Assert.Equal("ok", player.Execute("click MainCanvasPanel/MainButtons/Activity"));
            Assert.True(Shows(player, "Dialog/Text0"));
            player.Execute("click Dialog/Close");
            for (int i = 0; i < 3; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            player.Wait(2);
            while (Shows(player, "Dialog/Close"))
            {
                player.Execute("click Dialog/Close");
            }
            Assert.Equal("ok", player.Execute("click MainCanvasPanel/MainButtons/Activity"));
            player.Wait(2);
            var endLife = player.Screen().First(line => line.Contains("[Button] 结束人生")).Split(' ')[0];
            Assert.StartsWith("not interactable", player.Execute("click " + endLife));
            Assert.False(LifePlayer.SelfPlayer.IsDead);
        }
    }
}
