/*
 * Drives the game as a player would, through a GamePlayer that starts from a save directory, runs
 * text commands such as "click path" and "wait n", and reads what the screen shows at a path. Each
 * test enters a life either with GamePlayer.Start on an empty directory or through
 * PlayerSteps.EnterNewLife. It then sets game state directly through LifePlayer, the message bus
 * or the event dispatcher, advances years with the NextYear click, and answers dialogs with
 * DialogUntil and Dismiss. Assertions read both the screen and the live objects behind it. A
 * second GamePlayer.Start checks what a later start shows.
 */
using System;
using System.IO;
using System.Linq;
using CatLib;
using CatLib.EventDispatcher;
using HotFixPlayer;
using SecondLife.API;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeStarCareer;
using SecondLife.Helper;
using SecondLife.Systems;
using UnityEngine;
using WingjoyEventSource.Runtime.API;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The start through the boot, as a player has it: the new life's screen of an empty save, the main screen after
    /// a tap, the next year, a second start that continues the life; the year's events and their dialogs, the main
    /// buttons' refusals, and a new life started from the menu.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// The command that advances the current life by one year; clicking it leaves the year's
        /// dialogs in front.
        /// </summary>
        private const string NextYear = "click MainCanvasPanel/MainButtons/NextYear";

        /// <summary>
        /// A fresh directory for each test instance (xUnit makes one per test), so the first start
        /// finds no save.
        /// </summary>
        private readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid());

        /// <summary>
        /// Read at each use rather than captured, so after a restart or a new life it gives the
        /// current player; tests keep the earlier one in a local (self, old) to compare against.
        /// </summary>
        private static LifePlayer Self => LifePlayer.SelfPlayer;

        /// <summary>Answers the dialogs in front until one titled title shows (closed, or its last option taken); false when none does.</summary>
        private static bool DialogUntil(GamePlayer player, string title)
        {
            // Passing null as title answers every dialog until none shows, since no shown title
            // equals null; callers that do this ignore the result.
            while (player.Shows("Dialog/Title") && player.Shown("Dialog/Title") != title)
            {
                Dismiss(player);
            }
            // After the loop either no dialog shows or the one in front has the wanted title.
            return player.Shown("Dialog/Title") == title;
        }

        /// <summary>Closes the dialog in front, or takes its last option.</summary>
        private static void Dismiss(GamePlayer player)
        {
            // Close is preferred. Otherwise it takes the last screen line starting with
            // "Dialog/Options/" and clicks its first space-separated token, e.g.
            // "Dialog/Options/Option1 [Button] ..." gives "click Dialog/Options/Option1". With
            // neither present, Last throws InvalidOperationException.
            player.Run(player.Shows("Dialog/Close") ? "click Dialog/Close" : "click " + player.Screen().Last(l => l.StartsWith("Dialog/Options/")).Split(' ')[0]);
        }

        [Fact]
        public void ANewLifeOpensTheMainScreenAndASecondStartContinuesIt()
        {
            var player = GamePlayer.Start(m_SaveDir);
            // With an empty save directory the first screen is the new life's panel.
            Assert.True(player.Shows("NewLifePanel [Button]"));
            // Taps the panel, waits 8 s, then leaves the sign panel to reach the main screen.
            player.Run("click NewLifePanel", "wait 8", "click SignPanel/Return");
            var self = Self;
            Assert.Equal(self.FullName, player.Shown("MainCanvasPanel/MainButtons/PlayerNameBg/NameLabel"));
            Assert.Equal("0", player.Shown("TopInfoPanel/Money/MoneyLabel"));
            // The 1 s cooldown ends and the year's end gives the button back: a second year at once.
            player.Run(NextYear, NextYear);
            // Two year clicks from a new life give age 2.
            Assert.Equal(2, self.Age.Value);
            // Kept to check that the restart below neither adds nor loses history records.
            int history = Life.CurrentLife.HistorysInfo.Count;
            self.MoneyModifyEvent(5000);
            // The money label is checked only after a 1 s wait, in the MoneyFormat form.
            player.Wait(1);
            Assert.Equal(CustomHelper.MoneyFormat(5000), player.Shown("TopInfoPanel/Money/MoneyLabel"));

            // Restarts on the same directory; the checks compare the values held before the
            // restart with the reloaded player.
            player = GamePlayer.Start(m_SaveDir);
            Assert.Equal(self.FullName, Self.FullName);
            Assert.Equal(2, Self.Age.Value);
            Assert.Equal(history, Life.CurrentLife.HistorysInfo.Count);
            Assert.Equal(self.FullName, player.Shown("MainCanvasPanel/MainButtons/PlayerNameBg/NameLabel"));
            Assert.Equal(CustomHelper.MoneyFormat(5000), player.Shown("TopInfoPanel/Money/MoneyLabel"));
        }

        [Fact]
        public void TheActivitiesOpenFromThreeAndEndingTheLifeWaitsForThirty()
        {
            var player = PlayerSteps.EnterNewLife();
            player.Run("click MainCanvasPanel/MainButtons/Activity");
            Assert.True(player.Shows("Dialog/Text0"));
            player.Run("click Dialog/Close");
            // Three years pass through CommandNextYear on the message bus rather than the button,
            // then the dialogs they raised are cleared.
            for (int i = 0; i < 3; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            player.Wait(2);
            DialogUntil(player, null);
            player.Run("click MainCanvasPanel/MainButtons/Activity", "wait 2");
            // Finds the screen line of the button labelled 结束人生 and keeps its path, the line's
            // first token.
            var endLife = player.Screen().First(line => line.Contains("[Button] 结束人生")).Split(' ')[0];
            // Execute returns the outcome as text; a refused click starts with "not interactable",
            // and the life stays alive.
            Assert.StartsWith("not interactable", player.Execute("click " + endLife));
            Assert.False(Self.IsDead);
        }

        [Fact]
        public void TheParentsUrgeASingleOfTwentyEightToABlindDate()
        {
            // From 27, one year brings the single self to 28, when the blind-date dialog is
            // expected.
            var player = PlayerSteps.EnterNewLife(age: 27);
            player.Run(NextYear);
            Assert.True(DialogUntil(player, "相亲"));
            player.Run("click Dialog/Options/Option0");
            Assert.Contains("相亲对象", player.Shown("Dialog/Text0"));
            // The second first-option click, on the dialog naming the match, leaves the self no
            // longer single.
            player.Run("click Dialog/Options/Option0");
            Assert.False(Self.IsSingle());
        }

        [Fact]
        public void TheParentsArtOfferOpensTheArtTraining()
        {
            var player = PlayerSteps.EnterNewLife(age: 15);
            // Offered as the middle exam went, and then by chance: asked again until it comes.
            for (int i = 0; i < 20 && !player.Shows("Dialog/Title"); i++)
            {
                App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.AnotherWayBecomeArt, 200);
                player.Wait(1);
            }
            Assert.Equal("另一条路", player.Shown("Dialog/Title"));
            player.Run("click Dialog/Options/Option0");
            Assert.True(player.Shows("ArtTrainPanel/TrainWindowRoot/ConfirmTrain"));
        }

        [Fact]
        public void APetsDeathAndAnIllnessAreTold()
        {
            var player = PlayerSteps.EnterNewLife();
            // Gives the self a named pet so that the next year's dialogs and the history can be
            // searched for that name.
            LifePlayer.GetPet(Self, "dog", "dog-corgi", "旺财", EnumPetGender.Male, "", 2, 50, 50, 50, 50, 50, 2, 0, 0);
            player.Run(NextYear);
            bool petDeath = false;
            // Every dialog is checked for the pet's name while being dismissed, since its place
            // among the year's dialogs is not fixed.
            while (player.Shows("Dialog/Title"))
            {
                petDeath |= player.Shown("Dialog/Text0").Contains("旺财");
                Dismiss(player);
            }
            Assert.True(petDeath);
            Assert.Contains(Life.CurrentLife.HistorysInfo, record => record.Content.Contains("旺财"));

            // Picks the first sickness the self does not already have, so GetSick adds a new one;
            // First throws if the self has them all.
            var sick = DatabaseSet.GetDatabase<SickDatabase>().Sicks.First(s => !Self.Sicks.Exists(o => o.Name == s.Name));
            Self.GetSick(sick.GUID);
            player.Wait(1);
            Assert.Equal("坏消息", player.Shown("Dialog/Title"));
            // The text is the sickness name plus the localized hospital hint, looked up through
            // CoreMainLoc.
            Assert.Equal("我得了" + sick.Name + "。" + CoreMainLoc("[History.GoHospital]"), player.Shown("Dialog/Text0"));
        }

        /// <summary>
        /// Looks up the localized text for a bracketed key through the framework's Loc.GS.
        /// </summary>
        private static string CoreMainLoc(string key) => Wingjoy.Framework.Runtime.CoreMain.Loc.GS(key);

        [Fact]
        public void TheRatingPromptAtEighteenIsThankedWithDiamondsOnTheNextStart()
        {
            var player = PlayerSteps.EnterNewLife(age: 17);
            player.Wait(1);
            // From 17 one year reaches 18, the age of the rating prompt.
            player.Run(NextYear);
            Assert.True(DialogUntil(player, "给个好评！"));
            player.Run("click Dialog/Options/Option0");

            // The second start reads Application.persistentDataPath, not m_SaveDir; the thanks
            // dialog shows on it.
            player = GamePlayer.Start(Application.persistentDataPath);
            Assert.True(DialogUntil(player, "感谢"));
            Assert.Equal("获得200钻石，抽取更多天赋吧", player.Shown("Dialog/Text0"));
            player.Run("click Dialog/Options/Option0");
            // The diamonds granted match the 200 in the thanks text.
            Assert.Equal(200, App.Make<AchivementTaskCenter>().DiamondNum);
        }

        [Fact]
        public void AStudentAwayFromTheUniversityCannotStudyAndTheGraduateIsAskedToFindAJob()
        {
            var player = PlayerSteps.EnterNewLife(age: 18);
            // The first university outside the self's current city, so the self is enrolled but
            // away from it.
            var university = DatabaseSet.GetDatabase<UniversityDatabase>().UniversitiesCollection.First(u => u.City != Self.CurrentCityName);
            Self.EnterUniversity(university, university.SchoolMajors[0], EnumUniversityFeePayway.FULLPAY, 0, true, false);
            player.Run(NextYear);
            DialogUntil(player, null);
            player.Run("click MainCanvasPanel/MainButtons/Job");
            Assert.Equal("你当前不在学校所在城市，无法进行学业！", player.Shown("Dialog/Text0"));
            player.Run("click Dialog/Close");
            // Three more years, each answered up to a 提示 dialog; after the last one the dialog in
            // front must carry the find-a-job text.
            for (int year = 0; year < 3; year++)
            {
                player.Run(NextYear);
                DialogUntil(player, "提示");
            }
            Assert.Equal(CoreMainLoc("[Career.FindJobNow]"), player.Shown("Dialog/Text0"));
            player.Run("click Dialog/Options/Option0");
            // Taking the first option opens the activity form titled 人才市场.
            Assert.Equal("人才市场", player.Shown("GeneralActivityUIForm/Root/Title/TitleLabel"));
        }

        [Fact]
        public void AStarsCompanyMakesItsOffersAsTheYearsGo()
        {
            var player = PlayerSteps.EnterNewLife(age: 20);
            // Sets the self directly as an employee under a normal contract, so the company's
            // yearly offers can come.
            Self.StarCore.StarState = EnumStarState.Employee;
            Self.StarCore.Contract = new StarCareer { CompanyName = "星光娱乐", ContractLv = EnumContractLv.Normal, Salary = 100000 };
            string[] offers = { "公司内部资源", "公司培养", "内部合作", "周年晚会" };
            int answered = 0;
            // Over twenty years each offer whose title is in the list is taken with its first
            // option and every other dialog dismissed; at least one offer must have come.
            for (int year = 0; year < 20; year++)
            {
                player.Run(NextYear);
                while (player.Shows("Dialog/Title"))
                {
                    if (offers.Contains(player.Shown("Dialog/Title")))
                    {
                        answered++;
                        player.Run("click Dialog/Options/Option0");
                    }
                    else
                    {
                        Dismiss(player);
                    }
                }
            }
            Assert.True(answered > 0);
            // None of the four company behavior keys may count as triggered on the life
            // afterwards.
            Assert.DoesNotContain(new[] { Constant.LocStr.BigCompanyOrderContractData, Constant.LocStr.BigCompanyGrowArrange, Constant.LocStr.BigCompanyCoStage, Constant.LocStr.BigCompanyParty },
                key => Life.CurrentLife.IsBehaviorTriggered(key));
        }

        [Fact]
        public void ARelativesDeathAsksToTheFuneral()
        {
            var player = PlayerSteps.EnterNewLife();
            // The father's health at 0 makes the next year end in his death; virtue is kept to
            // check the funeral option raises it.
            Self.Father.Health.Value = 0;
            int virtue = Self.Virtue.Value;
            player.Run(NextYear);
            Assert.True(DialogUntil(player, "因病离世"));
            Assert.Contains(Self.Father.FullName, player.Shown("Dialog/Text0"));
            player.Run("click Dialog/Options/Option0");
            Assert.True(Self.Father.IsDead);
            Assert.True(Self.Virtue.Value > virtue);
        }

        [Fact]
        public void AJobElsewhereOffersResigningAndPrisonLocksAssetAndActivity()
        {
            var player = PlayerSteps.EnterNewLife(age: 22);
            LifePlayer.PlayerGetJobEvent(Self, "career_accountant", 0, "信达会计师事务所", 70000);
            // Picks whichever of two cities the self is not in, so the move below always changes
            // city.
            string elsewhere = Self.CurrentCityName == "洛阳" ? "温州" : "洛阳";
            // Moves the self while the accountant job stays where it was, which makes the Job
            // button offer resigning.
            LifePlayer.ChangeRegion(Self, DatabaseSet.GetDatabase<CityDatabase>().FindCityDefinitionByName(elsewhere).Region, elsewhere);
            player.Run(NextYear);
            DialogUntil(player, null);
            player.Run("click MainCanvasPanel/MainButtons/Job");
            Assert.Equal("申请辞职", player.Shown("Dialog/Options/Option0"));
            player.Run("click Dialog/Options/Option0");
            Assert.Equal(EnumLifeStatus.NoJob, Self.LifeStatus);
            player.Run("click Dialog/Close");

            // Sends the self to prison for a four-year term, after which Activity and Asset must
            // refuse clicks while Relationship still opens through Run.
            App.Make<IMessageBus>().SendCommand(new CommandPlayerInPrison { TargetID = Self.ID, Title = "盗窃罪", PrisonTerm = 4, Fine = 0 });
            player.Run(NextYear);
            DialogUntil(player, null);
            Assert.StartsWith("not interactable", player.Execute("click MainCanvasPanel/MainButtons/Activity"));
            Assert.StartsWith("not interactable", player.Execute("click MainCanvasPanel/MainButtons/Asset"));
            player.Run("click MainCanvasPanel/MainButtons/Relationship");
        }

        [Fact]
        public void ANewLifeFromTheMenuOpensItsPanelsOnceAndItsDeathIsToldOnce()
        {
            var player = PlayerSteps.EnterNewLife(age: 30);
            var old = Self;
            player.Run("click TopInfoPanel/Menu");
            player.Tap("开始新人生");
            player.Run("click Dialog/Options/Option0", "wait 3");
            // Self now refers to a different LifePlayer, starting at age 0.
            Assert.NotSame(old, Self);
            Assert.Equal(0, Self.Age.Value);
            player.Run(NextYear);
            DialogUntil(player, null);

            // Kills the current self through the message bus; the death dialog then shows after a
            // 1 s wait and the backpack refuses clicks.
            App.Make<IMessageBus>().SendCommand(new CommandPlayerDeath { TargetID = Self.ID, Title = "意外", Content = "你走了。", DeathReason = "意外" });
            player.Wait(1);
            Assert.StartsWith("not interactable", player.Execute("click TopInfoPanel/BackPack"));
            Assert.Equal("意外", player.Shown("Dialog/Title"));
            player.Run("click Dialog/Options/Option0");
            // The panels of the life given up were released: their handlers no longer tell the death a second time.
            Assert.False(player.Shows("Dialog/Title"));
            // Taking the death dialog's option leads to the death review panel.
            Assert.True(player.Shows("DeathReviewPanel/Close"));
        }

        [Fact]
        public void TheSixStatBarsShowTheLifesValuesAfterTheTapANewLifeFromTheMenuAndALaterStart()
        {
            var player = PlayerSteps.EnterNewLife();
            // Compares the six values, in order, as strings with the six bars' percent labels,
            // after a 3 s wait.
            void BarsShowTheLife()
            {
                player.Wait(3);
                Assert.Equal(new[] { Self.Mood, Self.Health, Self.Looks, Self.IQ, Self.EQ, Self.Virtue }.Select(o => o.Value.ToString()),
                    new[] { "Mood", "Health", "Looks", "IQ", "EQ", "Virtue" }.Select(o => player.Shown($"MainCanvasPanel/Property/{o}/Progress/PercentText")));
            }
            BarsShowTheLife();
            player.Run("click TopInfoPanel/Menu");
            // Reaches the new-life button by its label's screen line and clicks its path, then
            // confirms with the first option.
            player.Run("click " + player.Screen().First(l => l.Contains("[Button] 开始新人生")).Split(' ')[0], "click Dialog/Options/Option0");
            BarsShowTheLife();
            // A later start from Application.persistentDataPath must show the same values as the
            // life it loads.
            player = GamePlayer.Start(Application.persistentDataPath);
            BarsShowTheLife();
        }
    }
}
