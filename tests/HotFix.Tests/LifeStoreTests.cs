/*
 * Checks what a saved life keeps across a second start on the same save folder. A test makes a
 * first start with an empty save, creates and saves a life, changes it, and then calls Continue.
 * Continue starts the game again and brings its systems up as the entrance does. Checks then read
 * the loaded life through App, LifePlayer.SelfPlayer and Life.CurrentLife, or through the screen
 * when the game was entered through PlayerSteps. Objects kept from before a restart belong to the
 * old start, so each test reads the loaded ones again after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using HotFixPlayer;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.CatlibBridge;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Implement;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The life and its save: a new life and its continuation in a second start on the same save folder, changes
    /// that survive it, the year's behaviours, and the random sequence that goes on where it was saved.
    /// </summary>
    public class LifeStoreTests
    {
        /// <summary>
        /// A folder unique to each test instance, so that every first start finds an empty save.
        /// </summary>
        private readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid());

        /// <summary>A start of the game on the save folder, its systems brought up as the entrance does (a saved life is taken up).</summary>
        private void Continue()
        {
            // The short wait lets InitSystems finish. A restart that fails or is still running
            // fails the test, because later reads would see a half-loaded life.
            var player = GamePlayer.Start(m_SaveDir, entrance: false);
            var init = App.Make<Main>().InitSystems();
            player.Wait(0.1f);
            Assert.Equal(UniTaskStatus.Succeeded, init.Status);
        }

        /// <summary>A first start on an empty save folder, and a new life as the new-life panel starts it.</summary>
        private void StartNewLife()
        {
            GamePlayer.Start(m_SaveDir, entrance: false);
            // A player ID of 0 shows that the folder holds no life yet.
            Assert.Equal(0, App.Make<ILifeDashboard>().PlayerID);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            // The history, then the repository, then the world's restore point: each is written
            // before any restart, so that Continue finds the new life.
            Life.CurrentLife.FlushHistoryRecords();
            App.Make<IRepository>().Flush();
            (App.Make<IEventStore>() as SQLLiteEventStore)?.SaveWorldForRestore();
        }

        private static string Json(object value) => JsonConvert.SerializeObject(value);

        [Fact]
        public void ANewLifeIsSavedAndComesBackTheSameInTheNextStart()
        {
            StartNewLife();
            var self = LifePlayer.SelfPlayer;
            // JSON snapshots taken before the restart, compared below with the loaded objects.
            // Equal JSON for a different instance shows the life was read back from the save and
            // not kept in memory.
            string selfJson = Json(self), fatherJson = Json(self.Father), motherJson = Json(self.Mother), lifeJson = Json(Life.CurrentLife);
            Assert.Equal(0, self.Age.Value);
            Assert.Equal(EnumAppellation.Self, self.Appellation);
            Assert.Equal(self.Father.LastName, self.LastName);
            // The father is the mother's lover, and the new self player is the father's only
            // child.
            Assert.Equal(self.Father.ID, self.Mother.Lover.ID);
            Assert.Equal(new[] { self.ID }, self.Father.Children.Select(c => c.ID));
            Assert.Equal(1, Life.CurrentLife.CurrentWeekOrder);

            Continue();

            Assert.Equal(self.ID, App.Make<ILifeDashboard>().PlayerID);
            Assert.NotSame(self, LifePlayer.SelfPlayer);
            Assert.Equal(selfJson, Json(LifePlayer.SelfPlayer));
            Assert.Equal(fatherJson, Json(LifePlayer.SelfPlayer.Father));
            Assert.Equal(motherJson, Json(LifePlayer.SelfPlayer.Mother));
            Assert.Equal(lifeJson, Json(Life.CurrentLife));

            // A second life is a new world of the same save: the next week order, new people.
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            // The second life moves to week order 2, and the restart keeps it there.
            Assert.Equal(2, Life.CurrentLife.CurrentWeekOrder);
            Continue();
            Assert.Equal(2, Life.CurrentLife.CurrentWeekOrder);
        }

        [Fact]
        public void MoneyAndAttributeChangesSurviveTheNextStartWithinTheirBounds()
        {
            StartNewLife();
            var self = LifePlayer.SelfPlayer;
            long money = self.Father.Money.Value;
            int mood = self.Mood.Value;
            int eq = self.EQ.Value;

            self.Father.MoneyModifyEvent(-500);
            // Mood and Health are lowered with both bounds equal, so each change is exact; the
            // saved values show where they stop.
            LifeEventHelper.ModifyPropertyValueEvent(self, "Mood", -10, -10);
            LifeEventHelper.ModifyPropertyValueEvent(self, "Health", -500, -500);
            // A +50 change with a result capped at eq + 5. For an EQ of 60 the change would give
            // 110, and the cap leaves 65, or EQ.Max if that is lower.
            App.Make<IMessageBus>().SendCommand(new CommandModifyIntProperty
            {
                TargetID = self.ID, ModifyPropertyName = "EQ", ModifyValueMin = 50, ModifyValueMax = 50, ResultValueMin = -1, ResultValueMax = eq + 5,
            });

            Continue();

            var loaded = LifePlayer.SelfPlayer;
            Assert.Equal(money - 500, loaded.Father.Money.Value);
            // Mood does not drop below 0, and Health, lowered by 500, stops at 0.
            Assert.Equal(Math.Max(mood - 10, 0), loaded.Mood.Value);
            Assert.Equal(0, loaded.Health.Value);
            Assert.Equal(Math.Min(eq + 5, loaded.EQ.Max), loaded.EQ.Value);
        }

        [Fact]
        public void ABehaviourHoldsWithItsDataAndCountUntilTheNextYearClearsIt()
        {
            StartNewLife();
            var life = Life.CurrentLife;
            life.TriggerBehavior("AskPromotion");
            // Three triggers leave a count of 2, so the call with false is not counted. The data
            // stays {3, 7} although the third call passes none.
            life.TriggerBehavior("AskPromotion", new List<int> { 3, 7 });
            life.TriggerBehavior("AskPromotion", null, false);
            life.TriggerBehavior("DonationThings");
            // A cleared behaviour is not triggered after the restart.
            life.ClearTirggerBehavior("DonationThings");
            App.Make<IRepository>().Flush();

            Continue();

            life = Life.CurrentLife;
            Assert.True(life.IsBehaviorTriggered("AskPromotion"));
            Assert.Equal(2, life.GetTriggerBehaviorCount("AskPromotion"));
            Assert.Equal(new List<int> { 3, 7 }, life.GetTriggerBehaviorUserData("AskPromotion"));
            Assert.False(life.IsBehaviorTriggered("DonationThings"));
            int gameTime = App.Make<ILifeDashboard>().GameTime;

            // The next year clears the behaviour's flag, data and count, adds one to the game time
            // and makes the self player 1 year old. All of these are still true after a restart.
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());

            Assert.False(life.IsBehaviorTriggered("AskPromotion"));
            Assert.Null(life.GetTriggerBehaviorUserData("AskPromotion"));
            Assert.Equal(0, life.GetTriggerBehaviorCount("AskPromotion"));
            Continue();
            Assert.False(Life.CurrentLife.IsBehaviorTriggered("AskPromotion"));
            Assert.Equal(gameTime + 1, App.Make<ILifeDashboard>().GameTime);
            Assert.Equal(1, LifePlayer.SelfPlayer.Age.Value);
        }

        [Fact]
        public void TheRandomSequenceGoesOnFromWhereTheLifeWasSaved()
        {
            StartNewLife();
            var random = App.Make<IFixedRandom>();
            // One number is drawn before the flush and five integers and five doubles after it.
            // The restart then gives the same ten, so the saved state is the one at the flush.
            random.Range(0, 100);
            App.Make<IRepository>().Flush();
            var drawn = Enumerable.Range(0, 5).Select(_ => (double)random.Range(0, 1000)).Concat(Enumerable.Range(0, 5).Select(_ => random.Value)).ToList();

            Continue();

            random = App.Make<IFixedRandom>();
            var again = Enumerable.Range(0, 5).Select(_ => (double)random.Range(0, 1000)).Concat(Enumerable.Range(0, 5).Select(_ => random.Value)).ToList();
            Assert.Equal(drawn, again);
        }

        [Fact]
        public void ANewLifesFamilyLivesInTheCityTheSelfPlayerIsBornInAndStaysThereAfterTheNextStart()
        {
            StartNewLife();
            var self = LifePlayer.SelfPlayer;
            // The new family shares one city for the birth area, the hukou area and the current
            // area. The area's full name is the localized region, a "·", and the city.
            string city = self.CurrentCityName;
            Assert.Equal(city, self.CurrentCityDefinition.Name);
            Assert.Equal(city, self.BirthArea.CityName);
            Assert.Equal(city, self.HukouArea.CityName);
            Assert.True(self.IsPlayerSameCurrentArea(self.Father));
            Assert.True(self.Mother.IsPlayerSameCurrentArea(self));
            Assert.Equal(CoreMain.Loc.GS("[EnumRegion." + self.CurrentRegion + "]") + "·" + city, self.CurrentArea.FullAreaName);

            Continue();

            self = LifePlayer.SelfPlayer;
            Assert.Equal(city, self.CurrentCityName);
            Assert.Equal(city, self.BirthArea.CityName);
            // After the restart the region still matches the city's definition.
            Assert.Equal(self.CurrentCityDefinition.Region, self.CurrentRegion);
            Assert.True(self.Father.IsPlayerSameCurrentArea(self));
        }

        [Fact]
        public void TheAppellationWordFollowsTheAppellationAndTheGender()
        {
            StartNewLife();
            var father = LifePlayer.SelfPlayer.Father;
            Assert.Equal("父亲", father.GetAppellationName());
            Assert.Equal("父亲" + father.FullName, father.GetAppellationAndName());
            Assert.Equal(father.FullName + "（父亲）", father.GetNameAndAppellation());
            // GenderProxy gives the pronoun for the player's gender.
            Assert.Equal("他", father.GenderProxy);
            Assert.Equal("母亲", LifePlayer.SelfPlayer.Mother.GetAppellationName());
            Assert.Equal("她", LifePlayer.SelfPlayer.Mother.GenderProxy);

            // An appellation that leaves the gender open takes the word of the player's gender.
            Assert.Equal("儿子", Player(EnumAppellation.Child, EnumGender.Male).GetAppellationName());
            Assert.Equal("女儿", Player(EnumAppellation.Child, EnumGender.Female).GetAppellationName());
            Assert.Equal("丈夫", Player(EnumAppellation.Spouse, EnumGender.Male).GetAppellationName());
            Assert.Equal("妻子", Player(EnumAppellation.Spouse, EnumGender.Female).GetAppellationName());
            Assert.Equal("女朋友", Player(EnumAppellation.Lover, EnumGender.Female).GetAppellationName());

            // A parent-in-law is named as the self player's gender calls them.
            LifePlayer.SelfPlayer = Player(EnumAppellation.Self, EnumGender.Male);
            Assert.Equal("岳父", Player(EnumAppellation.FatherInLaw, EnumGender.Male).GetAppellationName());
            LifePlayer.SelfPlayer = Player(EnumAppellation.Self, EnumGender.Female);
            Assert.Equal("公公", Player(EnumAppellation.FatherInLaw, EnumGender.Male).GetAppellationName());

            // The description marks the dead; the name does not.
            var dead = JsonConvert.DeserializeObject<LifePlayer>("{\"Appellation\":\"Father\",\"IsDead\":true}");
            Assert.Equal("已故父亲", dead.GetAppellationDescribe());
            Assert.Equal("父亲", dead.GetAppellationName());
            Assert.Equal("父亲", father.GetAppellationDescribe());

            // Every appellation has a word for either gender.
            foreach (EnumAppellation appellation in Enum.GetValues(typeof(EnumAppellation)))
            {
                foreach (EnumGender gender in Enum.GetValues(typeof(EnumGender)))
                {
                    Assert.DoesNotContain("[", Player(appellation, gender).GetAppellationName());
                }
            }
        }

        /// <summary>A player of this appellation and gender, as the repository reads one back.</summary>
        private static LifePlayer Player(EnumAppellation appellation, EnumGender gender)
        {
            // Serializes an anonymous object that has only these two fields, so every other field
            // of the player keeps the default that deserializing gives it.
            return JsonConvert.DeserializeObject<LifePlayer>(Json(new { Appellation = appellation, Gender = gender }));
        }

        [Fact]
        public void RangeExcludesMaxUnlessAskedToIncludeIt()
        {
            GamePlayer.Start(m_SaveDir, entrance: false);
            var random = App.Make<IFixedRandom>();
            // Two hundred draws cover both values: Range(3, 5) gives only 3 and 4, while Range(2,
            // 3, true) includes its maximum and gives 2 and 3. Equal bounds return the bound, and
            // doubles stay in [0.4, 0.48).
            var exclusive = Enumerable.Range(0, 200).Select(_ => random.Range(3, 5)).Distinct().OrderBy(v => v);
            var inclusive = Enumerable.Range(0, 200).Select(_ => random.Range(2, 3, true)).Distinct().OrderBy(v => v);

            Assert.Equal(new[] { 3, 4 }, exclusive);
            Assert.Equal(new[] { 2, 3 }, inclusive);
            Assert.Equal(7, random.Range(7, 7));
            Assert.All(Enumerable.Range(0, 200).Select(_ => random.Range(0.4, 0.48)), v => Assert.InRange(v, 0.4, 0.48 - 1e-12));
        }

        /// <summary>A second start on the save of the life in play, its dialogs closed.</summary>
        private static GamePlayer NextStart()
        {
            // Starts through the entrance on the save of the life in play, unlike Continue, and
            // closes the dialogs the start shows.
            var player = GamePlayer.Start(UnityEngine.Application.persistentDataPath);
            player.CloseDialogs();
            return player;
        }

        /// <summary>Taps the button of the screen line that holds part.</summary>
        private static void TapLine(GamePlayer player, string part)
        {
            // Clicks the path before " [" on the first line containing part. If no line matches,
            // Find returns null and the Substring call throws, so the test fails.
            var line = player.Screen().Find(l => l.Contains(part));
            player.Run("click " + line.Substring(0, line.IndexOf(" [", StringComparison.Ordinal)), "wait 1");
        }

        [Fact]
        public void WhatAShopHasLeftAfterAPurchaseIsLeftOnTheNextStart()
        {
            var player = PlayerSteps.EnterNewLife(age: 20, cash: 100000, town: p => p.CurrentCityLevel != EnumCityLevel.Village);
            player.GoTo("药店");
            // The second item is bought once. Reopening it then shows the stock left, which must
            // be the same after the restart.
            TapLine(player, "ItemButton(Clone)#2 [Button]");
            player.Run("click Dialog/Options/Option0", "click Dialog/Close");
            TapLine(player, "ItemButton(Clone)#2 [Button]");
            string stock = player.Shown("Dialog/Text2");

            player = NextStart();
            player.GoTo("药店");
            TapLine(player, "ItemButton(Clone)#2 [Button]");
            Assert.Equal(stock, player.Shown("Dialog/Text2"));
        }

        [Fact]
        public void AHomesAdDiscountHoldsOnTheNextStart()
        {
            var player = PlayerSteps.EnterNewLife(age: 20, town: p => p.CurrentCityLevel != EnumCityLevel.Village);
            var developer = DatabaseSet.GetDatabase<RealEstateDatabase>().RealEstateDeveloperses[0];
            // Asset, then real estate, then the estate companies, then the first developer in the
            // database, then the first home on its list. A local function, so the same route is
            // taken before and after the restart.
            void OpenHome()
            {
                player.Run("click MainCanvasPanel/MainButtons/Asset", "wait 1");
                TapLine(player, "[Button] 房产");
                TapLine(player, "[Button] " + CoreMain.Loc.GS("[OwnRealEstatePanel.EstateCompany]"));
                TapLine(player, "[Button] " + developer.Name);
                player.Run("click RealEstateCompanyPanel/Root/Scroll/Viewport/Content/AssetButton(Clone)");
            }
            OpenHome();
            // The ad discount is taken and the home opened again. The dialog's lines now carry the
            // discount, and they must be the same after the restart.
            player.Tap(Constant.LocStr.AdBuyAssetDisCount);
            player.CloseDialogs();
            player.Run("click RealEstateCompanyPanel/Root/Scroll/Viewport/Content/AssetButton(Clone)");
            var dialog = player.Screen().FindAll(l => l.StartsWith("Dialog/"));

            player = NextStart();
            OpenHome();
            Assert.Equal(dialog, player.Screen().FindAll(l => l.StartsWith("Dialog/")));
        }

        [Fact]
        public void ARefusalAtTheTalentMarketReachesTheHistoryAfterTheNextStart()
        {
            var player = PlayerSteps.EnterNewLife(age: 22);
            // With IQ and EQ at 0, the job applied for is refused.
            LifePlayer.SelfPlayer.IQ.Value = LifePlayer.SelfPlayer.EQ.Value = 0;
            player.Run("click MainCanvasPanel/MainButtons/Job", "wait 1");
            player.Tap("找工作");
            player.CloseDialogs();
            // If the market opens on a list of companies rather than jobs, the first company is
            // opened first.
            if (!player.Shows("TalentMarketJobItem(Clone) ["))
            {
                TapLine(player, "TalentMarketCompanyItem(Clone) [");
            }
            TapLine(player, "TalentMarketJobItem(Clone) [");
            Assert.StartsWith("很遗憾", player.Shown("Dialog/Text0"));

            player = NextStart();
            player.Run("click MainCanvasPanel/MainButtons/NextYear", "wait 3");
            // The refusal enters the history only after a restart and a year's end.
            Assert.Contains(Life.CurrentLife.HistorysInfo, record => record.Content.EndsWith("职位，没有被录用。"));
        }

        [Fact]
        public void TheMiddleExamNotTakenComesAgainOnTheNextStartOnly()
        {
            const string exam = "中考就要开始了，准备好了吗？";
            var player = PlayerSteps.EnterNewLife(age: 13);
            player.Run("click MainCanvasPanel/MainButtons/NextYear", "wait 3");
            // The year's dialogs are closed one by one until the exam's question shows or no
            // dialog can be closed.
            while (!player.Shows(exam) && player.Shows("Dialog/Close "))
            {
                player.Run("click Dialog/Close");
            }
            Assert.True(player.Shows(exam));

            // Started without NextStart, so the dialogs are left open and the exam question shown
            // on the start can be checked. Answering it with Option0 removes it.
            player = GamePlayer.Start(UnityEngine.Application.persistentDataPath);
            Assert.True(player.Shows(exam));
            player.Run("click Dialog/Options/Option0", "wait 1");
            Assert.False(player.Shows(exam));
        }

        /// <summary>The art exam left on the school choice comes again on every start until a school is chosen.</summary>
        [Fact]
        public void TheArtExamLeftWithNoSchoolComesAgainOnEveryStart()
        {
            const string exam = "即将开始音乐考试";
            var player = PlayerSteps.EnterNewLife(age: 16);
            LifePlayer.SelfPlayer.ChooseArt(LifePlayer.SelfPlayer, ArtType.Sing);
            player.Run("click MainCanvasPanel/MainButtons/NextYear", "wait 3");
            player.CloseDialogs();
            // Three starts in a row: each one shows the exam again, and answering leads to school
            // selection, which is left without a choice.
            for (int start = 0; start < 3; start++)
            {
                Assert.True(player.Shows(exam));
                player.Run("click Dialog/Options/Option0", "wait 1");
                Assert.True(player.Shows("SelectSchoolPanel/"));
                player = NextStart();
            }
        }

        [Fact]
        public void TheLuckyShopsSpecialsAreTheSameGoodsOnTheNextStart()
        {
            var player = PlayerSteps.EnterNewLife(age: 20, town: p => p.CurrentCityLevel != EnumCityLevel.Village);
            player.GoTo("商场");
            player.Tap("幸运商店");
            // The lucky shop's item lines before the restart must equal those after it: the same
            // goods, in the same order, with the same text.
            var goods = player.Screen().FindAll(l => l.Contains("ItemButton(Clone)"));

            player = NextStart();
            player.GoTo("商场");
            player.Tap("幸运商店");
            Assert.Equal(goods, player.Screen().FindAll(l => l.Contains("ItemButton(Clone)")));
        }
    }
}
