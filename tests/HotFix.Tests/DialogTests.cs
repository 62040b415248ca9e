/*
 * Tests the dialog queue through a GamePlayer started without the entrance on a fresh temporary
 * directory for each test. Dialogs are built with DialogFactory, titles are read from the player's
 * screen lines and options are tapped by their paths, so every check goes through what the screen
 * lists. Titled records the title of each dialog whose option runs, which lets a test compare the
 * order dialogs were answered in with the order they were shown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using HotFixPlayer;
using SecondLife.API;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDialog;
using SecondLife.UI;
using Wingjoy.Framework.Runtime;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The dialogs: queued by priority, read and tapped through the player.
    /// </summary>
    public class DialogTests
    {
        private readonly GamePlayer m_Player;

        public DialogTests()
        {
            m_Player = GamePlayer.Start(Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid()), entrance: false);
        }

        private static DialogObject Titled(string title, EnumDialogPriorityType priority, List<string> chosen)
        {
            // The single OK option appends the title, so chosen gives the order in which dialogs
            // were answered.
            return DialogFactory.Dialog()
                .SetTitle(title)
                .AddOption(Constant.LocStr.OK, () => chosen.Add(title))
                .Show(priority);
        }

        private string TitleOnScreen()
        {
            // Wait(0) lets the player process pending work before the screen is read.
            m_Player.Wait(0);
            var titles = m_Player.Screen().FindAll(line => line.StartsWith("Dialog/Title "));
            // One title line loses its "Dialog/Title [Text] " prefix; none gives the empty string,
            // which the tests use for an empty queue; several are joined with " | " so a failing
            // assertion shows them all.
            return titles.Count == 1 ? titles[0].Substring("Dialog/Title [Text] ".Length) : string.Join(" | ", titles);
        }

        [Fact]
        public void TheHighestPriorityComesUpFirstEqualsInOrderAndAnImmediateOneGoesAheadOfTheOneUp()
        {
            var chosen = new List<string>();
            Titled("first normal", EnumDialogPriorityType.Normal, chosen);
            Titled("important", EnumDialogPriorityType.Important, chosen);
            Titled("second normal", EnumDialogPriorityType.Middle, chosen);
            Titled("low", EnumDialogPriorityType.Low, chosen);
            // Important comes up first even though a Normal dialog was queued before it.
            Assert.Equal("important", TitleOnScreen());

            // Interrupt takes the screen from the dialog shown; the expected order below shows the
            // displaced important dialog coming back right after it.
            Titled("interrupt", EnumDialogPriorityType.Interrupt, chosen);
            Assert.Equal("interrupt", TitleOnScreen());

            var order = new List<string>();
            // One tap per queued dialog; order holds the title seen before each tap, and it equals
            // chosen because each tap runs that dialog's own option.
            for (int i = 0; i < 5; i++)
            {
                order.Add(TitleOnScreen());
                Assert.Equal("ok", m_Player.Click("Dialog/Options/Option0"));
            }

            Assert.Equal(new[] { "interrupt", "important", "first normal", "second normal", "low" }, order);
            Assert.Equal(order, chosen);
            Assert.Equal(string.Empty, TitleOnScreen());
        }

        [Fact]
        public void HideCurrentItemEventClosesTheDialogUpWithoutItsOptionsAndAnAdOptionRunsOnceTheAdIsWatched()
        {
            var chosen = new List<string>();
            Titled("hidden", EnumDialogPriorityType.High, chosen);
            DialogFactory.Dialog()
                .SetTitle("ad")
                .AddAdOption("watch", "test ad", () => chosen.Add("watched"))
                .Show();
            Assert.Equal("hidden", TitleOnScreen());

            // Raising the event removes the shown dialog without running its option, so chosen
            // never gets "hidden" and the ad dialog comes up.
            CatLib.App.Make<CatLib.EventDispatcher.IEventDispatcher>().Raise(DialogObjectExtensions.HideCurrentItemEvent, null, null);
            Assert.Equal("ad", TitleOnScreen());
            // In this run the tap alone is enough for the ad option's callback to run.
            Assert.Equal("ok", m_Player.Click("Dialog/Options/Option0"));

            Assert.Equal(new[] { "watched" }, chosen);
            Assert.Equal(string.Empty, TitleOnScreen());
        }

        [Fact]
        public void TheCountControlMovesByItsStepAndKeepsTypedAmountsWithinItsBounds()
        {
            var heard = new List<long>();
            // Start 0, range −100 to 100, step 60. Add gives 60, Add gives 120 clamped to 100, Add
            // at 100 changes and reports nothing, typed −500 clamps to −100, "abc" keeps −100
            // unreported, Sub at −100 changes nothing, typed 42 gives 42, Sub gives −18.
            DialogFactory.Dialog()
                .AddCountControl(0, -100, 100, heard.Add, out var countControl, 60)
                .Show();
            m_Player.Wait(0);

            m_Player.Click("Dialog/CountControl0/Add");
            Assert.Equal("60", countControl.Value.text);
            m_Player.Click("Dialog/CountControl0/Add");
            Assert.Equal("100", countControl.Value.text);
            m_Player.Click("Dialog/CountControl0/Add");
            m_Player.Type("Dialog/CountControl0/Value", "-500");
            Assert.Equal("-100", countControl.Value.text);
            m_Player.Type("Dialog/CountControl0/Value", "abc");
            Assert.Equal("-100", countControl.Value.text);
            m_Player.Click("Dialog/CountControl0/Sub");
            m_Player.Type("Dialog/CountControl0/Value", "42");
            m_Player.Click("Dialog/CountControl0/Sub");

            Assert.Equal(new long[] { 60, 100, -100, 42, -18 }, heard);
            Assert.Equal(-18, countControl.GetCurValue());
        }

        [Fact]
        public void ADialogWithATimeClosesItselfThroughItsAutoOptionAndOneWithoutOptionsHasACloseButton()
        {
            var log = new List<string>();
            // The last argument gives the dialog a time of 2; when it runs out, the Auto option
            // runs and logs the engine time.
            DialogFactory.Dialog(EnumDialogType.DIALOG, EnumDialogStyle.Iconfy, EnumActivitiesType.Rest, EnumAnimType.NONE, 2)
                .SetTitle("timed")
                .AddOption(Constant.LocStr.OK, () => log.Add("auto " + EngineTime()), EnumEventType.Auto)
                .Show();
            // Text only, no options; its destroy callback logs when the dialog closes.
            DialogFactory.Dialog()
                .SetTitle("notice")
                .AddText("text only")
                .Show()
                .SetCustomAcitonOnDialogDestroy(() => log.Add("destroyed"));
            float shown = EngineTime();

            // The player lets time run on while the timer is pending.
            Assert.Equal("notice", TitleOnScreen());
            // The auto option ran 2 seconds after showing; EngineTime rounds to whole seconds so
            // frame timing does not change the logged string.
            Assert.Equal(new[] { "auto " + (shown + 2) }, log);
            Assert.Contains("Dialog/Close [Button] " + CoreMain.Loc.GS("[Constant.LocStr.Close]"), m_Player.Screen());
            Assert.Equal("ok", m_Player.Click("Dialog/Close"));
            Assert.Equal("destroyed", log[1]);
            Assert.Equal(string.Empty, TitleOnScreen());
        }

        private static float EngineTime()
        {
            return (float)Math.Round(UnityEngine.Time.time);
        }

        /// <summary>An event of the school's store plays in a dialog: the answer tapped has its results.</summary>
        [Fact]
        public void AnEventPlaysItsAnswerTapped()
        {
            CatLib.App.Make<WingjoyEventSource.Runtime.API.IMessageBus>().SendCommand(new SecondLife.Commands.CommandCreateNewLife());
            var self = SecondLife.Data.LifePlayer.SelfPlayer;
            self.MoneyModifyEvent(1000);
            // The first tree under this category of the event tree table; InitDataResult must
            // succeed before its root is played.
            var tree = SecondLife.Game.LifeDatabase.DatabaseSet.EventTree["学校"].Trees[0];
            Assert.True(tree.InitDataResult());
            CatLib.App.Make<SecondLife.Game.LifeEvent.ILifeEventHander>().ProgressEvent(null, tree.Root);
            Assert.Equal("同桌借钱", TitleOnScreen());
            // Execute takes a full command line and returns the player's reply, as Click does.
            Assert.Equal("ok", m_Player.Execute("click Dialog/Options/Option0"));
            // The same title stays up with the answer's text, and the answer's result leaves 900
            // of the 1000 given.
            Assert.Equal("同桌借钱", TitleOnScreen());
            Assert.Contains(m_Player.Screen(), line => line.Contains("同桌很感激你。"));
            Assert.Equal(900, self.Money.Value);
            // A tree with the same root value but one empty child node must fail InitDataResult.
            Assert.False(new SecondLife.Game.LifeEvent.LifeTree { Root = new SecondLife.Game.LifeEvent.LifeEventNode { Value = tree.Root.Value, Children = { new SecondLife.Game.LifeEvent.LifeEventNode() } } }.InitDataResult());
        }
    }
}
