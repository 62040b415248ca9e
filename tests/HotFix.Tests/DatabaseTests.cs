/*
 * Tests the game's data tables and the services made from the container by driving a real game
 * through GamePlayer. The constructor starts the player on its own temporary directory and clears
 * the static current life and self player, so any test that needs a life sends
 * CommandCreateNewLife itself. Restart tests call GamePlayer.Start again on the same directory and
 * resolve the services again, so they check what was saved and not what was held in memory. Run
 * and Wait advance the player's loop so asynchronous handlers can finish before the assertions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatLib;
using CatLib.EventDispatcher;
using Cysharp.Threading.Tasks;
using HotFixPlayer;
using Newtonsoft.Json.Linq;
using SecondLife.CatlibBridge;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Data.DailySign;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeWeekOrder;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Systems;
using SecondLife.UI;
using SecondLife.API;
using UnityEngine;
using WingjoyEventSource.Runtime.API;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The data tables read through DatabaseSet, and the services the panels make from the container: the start
    /// (Main.InitSystems), the daily sign-in, the diamonds, the results applied by Influence.
    /// Each test starts a fresh game through the player, as the program does.
    /// </summary>
    public class DatabaseTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own GUID directory; the
        /// restart tests pass this same directory again so the first start's saves are read back.
        /// </summary>
        private readonly string m_DataDir = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid());

        private GamePlayer m_Player;

        public DatabaseTests()
        {
            m_Player = GamePlayer.Start(m_DataDir, entrance: false);
            // These are static, so they are cleared here; otherwise a life made by an earlier test
            // in the same process would be visible before this test creates its own.
            Life.CurrentLife = null;
            LifePlayer.SelfPlayer = null;
        }

        /// <summary>Runs the task on the player's loop until it is done.</summary>
        private void Run(UniTask task)
        {
            // Advances the player by 0.1 seconds and then requires success; a task still waiting,
            // for example on a dialog answer, fails here instead of being waited on further.
            m_Player.Wait(0.1f);
            Assert.Equal(UniTaskStatus.Succeeded, task.Status);
        }

        private static JObject TableFile(string table)
        {
            return JObject.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", table + ".json")));
        }

        [Fact]
        public void RandomPersonalitiesAreDifferentAndLeaveOutTheExceptedOnes()
        {
            var all = DatabaseSet.GetDatabase<PersonalityDatabase>().Personalities;
            var excepted = all[0];

            // Asks for as many as the table holds while one ID is excluded, so at most the others
            // can come back. With N rows, N are asked for and the N − 1 other names are expected,
            // each exactly once, as the sorted comparison checks.
            var drawn = DatabaseSet.GetDatabase<PersonalityDatabase>().GetRandomPersonality(all.Count, new List<int> { excepted.ID });

            Assert.Equal(all.Where(p => p != excepted).Select(p => p.Name).OrderBy(n => n), drawn.OrderBy(n => n));
        }

        [Fact]
        public void TheSignInShowsOnceADayEvenAfterARestart()
        {
            // The second check is in the same session, and the third comes after a restart on the
            // same directory, so a false there shows the day's showing was saved.
            var first = App.Make<DailySignCenter>().CheckShowSign();
            var second = App.Make<DailySignCenter>().CheckShowSign();
            m_Player = GamePlayer.Start(m_DataDir, entrance: false);
            var afterRestart = App.Make<DailySignCenter>().CheckShowSign();

            Assert.True(first.GetAwaiter().GetResult());
            Assert.False(second.GetAwaiter().GetResult());
            Assert.False(afterRestart.GetAwaiter().GetResult());
            Assert.Equal(new Dictionary<int, bool> { [1] = false }, App.Make<DailySignCenter>().DayRewardGetStateDic);
        }

        [Fact]
        public void ANewDayAfterTheSeventhStartsANewWeek()
        {
            var yesterday = DateTime.Now.AddDays(-1).ToString("yyyy-MM-dd");
            // Written straight into PlayerPrefs before the center is used: last signed yesterday,
            // days 1 to 6 claimed and day 7 not, so the check must show the sign-in and reset the
            // week to a single unclaimed day 1.
            PlayerPrefs.SetString("DailySign", "{\"LastSignDate\":\"" + yesterday + "\",\"Days\":{\"1\":true,\"2\":true,\"3\":true,\"4\":true,\"5\":true,\"6\":true,\"7\":false}}");

            var shown = App.Make<DailySignCenter>().CheckShowSign().GetAwaiter().GetResult();

            Assert.True(shown);
            Assert.Equal(new Dictionary<int, bool> { [1] = false }, App.Make<DailySignCenter>().DayRewardGetStateDic);
        }

        [Fact]
        public void DiamondsGainedAndSpentAreKeptAcrossARestart()
        {
            // 30 − 12 = 18, and the restart on the same directory must read that total back.
            App.Make<AchivementTaskCenter>().ChangeDiamondNum(30);
            App.Make<AchivementTaskCenter>().ChangeDiamondNum(-12);

            m_Player = GamePlayer.Start(m_DataDir, entrance: false);

            Assert.Equal(18, App.Make<AchivementTaskCenter>().DiamondNum);
        }

        [Fact]
        public void ResultsApplyToTheConditionsCurrentPlayerOnly()
        {
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            var self = LifePlayer.SelfPlayer;
            var father = self.Father;
            int fatherHealth = father.Health.Value;
            long fatherMoney = father.Money.Value;
            int selfHealth = self.Health.Value;

            // Influence applies results to LifeCondition's current player, so the father changes
            // and the self player's health must not.
            App.Make<LifeCondition>().InitCurrentPlayer(father);
            // Min equals Max in each result, so the change is fixed and the assertions can use
            // exact amounts.
            App.Make<Influence>().GetResult(new List<LifeResult>
            {
                new LifeResult { Property = "Health", Min = -5, Max = -5 },
                new LifeResult { Property = "Money", Min = 100, Max = 100 },
            });

            Assert.Equal(fatherHealth - 5, father.Health.Value);
            Assert.Equal(fatherMoney + 100, father.Money.Value);
            Assert.Equal(selfHealth, self.Health.Value);
        }

        [Fact]
        public void RewardsUnlockOnceTheWeekOrderReachesTheirNeed()
        {
            var needs = TableFile("WeekOrderUnlockDatabase")["UnlockInfos"].ToDictionary(r => (string)r["Unlock"], r => (int)r["WeekOrderNeed"]);
            var unlockData = App.Make<UnlockData>();
            var talent = new List<bool>();
            var tombStone = new List<bool>();

            // Each new life raises CurrentWeekOrder by one from 1, so the loop records both flags
            // at every week order up to the TombStoneChange need.
            for (int life = 1; life <= needs["TombStoneChange"]; life++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
                Assert.Equal(life, Life.CurrentLife.CurrentWeekOrder);
                talent.Add(unlockData.UnLockTalent);
                tombStone.Add(unlockData.UnLockTombStoneChange);
            }

            // A flag is expected off before its need and on from it: if Talent needed 3 and the
            // loop ran to 5, the expected list would be false, false, true, true, true.
            Assert.Equal(Enumerable.Range(1, talent.Count).Select(w => w >= needs["Talent"]), talent);
            Assert.Equal(Enumerable.Range(1, tombStone.Count).Select(w => w >= needs["TombStoneChange"]), tombStone);
        }

        [Fact]
        public void OnEnteringTheBehavioursWaitingForAnAnswerAreRaisedAgain()
        {
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            // Triggered before any listener is added, so only the re-raise by
            // CheckUnHandledBehavior can be counted.
            Life.CurrentLife.TriggerBehavior(Constant.LocStr.BigCompanyParty, "{}");
            var raised = new List<string>();
            var dispatcher = App.Make<IEventDispatcher>();
            dispatcher.AddListener(Constant.LocStr.BigCompanyParty, (sender, e) => raised.Add(Constant.LocStr.BigCompanyParty));
            // A listener on a behaviour never triggered shows that only behaviours still waiting
            // are raised again.
            dispatcher.AddListener(Constant.LocStr.BigCompanyCoStage, (sender, e) => raised.Add(Constant.LocStr.BigCompanyCoStage));

            Run(App.Make<Main>().CheckUnHandledBehavior(true));

            Assert.Equal(new[] { Constant.LocStr.BigCompanyParty }, raised);
        }

        [Fact]
        public void APlacesEventThatHappensIsToldAndItsResultsApplyWhenAnswered()
        {
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            long money = LifePlayer.SelfPlayer.Money.Value;
            var events = DatabaseSet.GetDatabase<ActivityEventDatabase>().Events;
            var bankEvent = new ActivityEventDatabase.ActivityEvent
            {
                Activity = EnumActivitiesType.Bank,
                Probability = 100,
                Title = "银行",
                Text = "你在银行门口捡到了钱。",
                Option = "收下",
                Results = new List<LifeResult> { new LifeResult { Property = "Money", Min = 500, Max = 500 } },
            };
            // Probability 100 makes the event happen whenever its place is handled; finally takes
            // it out of the table's list again.
            events.Add(bankEvent);
            try
            {
                // A different place must not play the bank event.
                Run(App.Make<UIActivityEventHelper>().HandleActivityEvents(EnumActivitiesType.BookStore));
                Assert.DoesNotContain(m_Player.Screen(), line => line.Contains(bankEvent.Text));

                // Not run to completion: the handling waits for the dialog answer, so money is
                // checked unchanged before the tap and the task and the +500 are checked after it.
                var handling = App.Make<UIActivityEventHelper>().HandleActivityEvents(EnumActivitiesType.Bank);
                m_Player.Wait(0.1f);
                Assert.Contains(m_Player.Screen(), line => line.Contains(bankEvent.Text));
                Assert.Equal(money, LifePlayer.SelfPlayer.Money.Value);

                Assert.Equal("ok", m_Player.Click("Dialog/Options/Option0"));
                Assert.Equal(UniTaskStatus.Succeeded, handling.Status);
                Assert.Equal(money + 500, LifePlayer.SelfPlayer.Money.Value);
            }
            finally
            {
                events.Remove(bankEvent);
            }
        }
    }
}
