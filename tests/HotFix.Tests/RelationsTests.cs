using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CatLib;
using HotFixPlayer;
using HotFixUIForm;
using SecondLife.API;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Game.LifeAssets;
using SecondLife.Game.LifeHobbyKey;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeItem;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Helper;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// Strangers and family, played from their panels: the matchmaking corner, the orphanage and the testament; and
    /// the rules under them.
    /// </summary>
    public class RelationsTests
    {
        private GamePlayer m_Player;

        private static LifePlayer Self => LifePlayer.SelfPlayer;

        private void StartAged(int age, long cash)
        {
            m_Player = GamePlayer.Start(Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid()), entrance: false);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            for (int i = 0; i < age; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Self.MoneyModifyEvent(cash);
        }

        private static int People => CustomHelper.FindPlayers(p => true).Count;

        private static Transform Card(string path) => GameObject.Find("UIRoot").transform.Find("PropertyWindow/" + path);

        private const string CardButton = "RelationshipInteractionPanel/Root/Info/InfoRoot/BtnProperty";

        /// <summary>From the person's interactions: the card, the likings' tip closed.</summary>
        private void OpenCard()
        {
            m_Player.Run("click " + CardButton, "wait 1");
            if (m_Player.Shows("Dialog/Close"))
            {
                m_Player.Run("click Dialog/Close");
            }
        }

        /// <summary>Taps the first shown button of the facility's list whose node is node.</summary>
        private void TapItem(string node)
        {
            var line = m_Player.Screen().First(l => l.StartsWith("GeneralActivityUIForm") && l.Contains("/Content/" + node + " ["));
            m_Player.Run("click " + line.Substring(0, line.IndexOf(" [", StringComparison.Ordinal)), "wait 1");
        }

        private int Items(string node) => m_Player.Screen().Count(l => l.StartsWith("GeneralActivityUIForm") && l.Contains("/Content/" + node));

        /// <summary>A stranger of 25 and the other gender made a friend, liked favor.</summary>
        private static LifePlayer Friend(int favor) => Known(EnumAppellation.Friend, Self.Gender == EnumGender.Male ? EnumGender.Female : EnumGender.Male, favor);

        /// <summary>A stranger of 25 made the self player's appellation, liked favor.</summary>
        private static LifePlayer Known(EnumAppellation appellation, EnumGender gender, int favor)
        {
            var stranger = CustomHelper.GetBlindDataNpcData(Self, gender, 25);
            var other = App.Make<IRepository>().CreateInstance<LifePlayer>();
            other.InitPlayer(appellation, stranger.data.Gender, Self.CurrentRegion, Self.CurrentCityLevel, 0, 0, false, stranger.data, 0, false, true);
            other.Favorability.Value = favor;
            return other;
        }

        /// <summary>A friend of the other gender who, after a refusal while liked 50, says yes to the self player's confession.</summary>
        private LifePlayer Lover()
        {
            var other = Friend(50);
            Assert.Equal(LifePlayer.ConfessionResult.unWilling, LifePlayer.Confession(other));
            do
            {
                other.Favorability.Value = 100;
            }
            while (LifePlayer.Confession(other) != LifePlayer.ConfessionResult.success);
            return other;
        }

        /// <summary>A lover who, asked again while liked 100, has said yes to the self player's proposal.</summary>
        private LifePlayer Fiance()
        {
            var lover = Lover();
            while (!LifePlayer.Propose(lover))
            {
                lover.Favorability.Value = 100;
            }
            return lover;
        }

        /// <summary>From the main screen's Relationship to a parent's interactions.</summary>
        private void ToParent(LifePlayer parent)
        {
            m_Player.Run("click MainCanvasPanel/MainButtons/Relationship", "wait 1");
            m_Player.Tap(parent.FullName + (parent == Self.Mother ? "（母亲）" : "（父亲）"));
        }

        /// <summary>From the main screen's Relationship, the tab listing the person, to the person's interactions.</summary>
        private void ToPerson(LifePlayer person, string tab)
        {
            m_Player.Run("click MainCanvasPanel/MainButtons/Relationship", "wait 1", "click RelationshipPanel/Root/ToggleGroup/" + tab, "wait 1");
            var line = m_Player.Screen().Find(l => l.Contains("[Button] " + person.FullName + "（"));
            m_Player.Run("click " + line.Substring(0, line.IndexOf(" [", StringComparison.Ordinal)), "wait 1");
        }

        /// <summary>
        /// From a friend's card to the wedding: a confession refused while liked 50 and not taken twice a year; a friend
        /// liked 100 says yes (another is asked when one says no), is proposed to and wed: the plan refused without the
        /// cash, then paid; the officiant's music of the player's gender, a yes at the altar.
        /// </summary>
        [Fact]
        public void AFriendIsWonProposedToAndWed()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 25, cash: 5000);
            var friend = Friend(50);
            ToPerson(friend, "Friends");
            m_Player.Tap("表白");
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("表白");
            Assert.Equal($"你今年已经向{friend.FullName}表白过了。", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close", "click RelationshipInteractionPanel/Return");
            Assert.Null(Self.Lover);

            Self.Looks.Value = 100;
            do
            {
                friend = Friend(100);
                ToPerson(friend, "Friends");
                m_Player.Tap("表白");
                m_Player.Run("click Dialog/Close");
            }
            while (Self.Lover != friend);
            m_Player.Tap("求婚");
            Assert.Contains(friend.Appellation, new[] { EnumAppellation.Fiance, EnumAppellation.Fiancee });
            m_Player.Run("click Dialog/Close");

            m_Player.Tap("结婚");
            Assert.Equal("花费：6500元", m_Player.Shown("WeddingPlanPanel/Root/Cost"));
            m_Player.Run("click WeddingPlanPanel/Root/Ready");
            Assert.Equal("你的钱不够办这场婚礼。", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Options/Option0");
            Self.MoneyModifyEvent(5000);
            m_Player.Run("click WeddingPlanPanel/Root/Ready", "wait 8");
            Assert.Equal(3500, Self.Money.Value);
            var music = Self.Gender == EnumGender.Male ? "MaleOfficialWedding" : "FemaleOfficialWedding";
            Assert.Contains(GameObject.Find("AudioManager").GetComponents<AudioSource>(), a => a.clip != null && a.clip.name.EndsWith(music));
            m_Player.Run("click WeddingPanel/Agree", "wait 5", "click Dialog/Options/Option0", "wait 2");
            Assert.Contains(friend.Appellation, new[] { EnumAppellation.Husband, EnumAppellation.Wife });
            Assert.Equal(EnumEmotionalState.Lover, Self.EmotionalState);
        }

        /// <summary>
        /// With the spouse: no baby without a home to raise it; with one, a pregnancy (asked again until it comes), not
        /// two at once; a divorce confirmed hands over half the cash and closes the card.
        /// </summary>
        [Fact]
        public void TheSpouseHasABabyAndIsDivorced()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 25, cash: 10000);
            var spouse = Fiance();
            LifePlayer.Marriage(spouse);
            ToPerson(spouse, "Family");
            m_Player.Tap("生孩子");
            Assert.Equal("现在房屋已经有些拥挤，不适合再要孩子了，去换个大房子吧", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close");

            Self.RealEstates.Add(new RealEstateData { GUID = "home" });
            do
            {
                m_Player.Tap("生孩子");
                m_Player.Run("click Dialog/Close");
            }
            while (!spouse.IsPregnant && !Self.IsPregnant);
            m_Player.Tap("生孩子");
            Assert.NotEqual("好消息，怀上孩子了！", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close");

            spouse.Favorability.Value = 10;
            m_Player.Tap("离婚");
            m_Player.Run("click Dialog/Options/Option0", "wait 1");
            Assert.Equal("你们离婚了。", m_Player.Shown("Dialog/Text0"));
            Assert.Equal((5000L, EnumAppellation.Friend), (Self.Money.Value, spouse.Appellation));
            Assert.Null(m_Player.Shown("RelationshipInteractionPanel/Return"));
        }

        /// <summary>
        /// The lover, listed with the family, left: a cancelled breakup changes nothing, a confirmed one parts them and
        /// closes the card; the ex, now a friend, is broken with for good.
        /// </summary>
        [Fact]
        public void ALoverIsLeftAndThenBrokenWith()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 25);
            var lover = Lover();
            lover.Favorability.Value = 50;
            ToPerson(lover, "Family");
            m_Player.Tap("分手");
            m_Player.Run("click Dialog/Options/Option1");
            Assert.Equal(lover, Self.Lover);
            m_Player.Tap("分手");
            m_Player.Run("click Dialog/Options/Option0", "wait 1");
            Assert.StartsWith($"你和{lover.FullName}分手了", m_Player.Shown("Dialog/Text0"));
            Assert.Null(m_Player.Shown("RelationshipInteractionPanel/Return"));
            Assert.Equal((null, EnumAppellation.Friend), (Self.Lover, lover.Appellation));

            m_Player.Run("click Dialog/Close", "click RelationshipPanel/Return");
            ToPerson(lover, "Friends");
            m_Player.Tap("断绝关系");
            m_Player.Run("click Dialog/Options/Option0", "wait 1");
            Assert.Equal(EnumAppellation.OtherPlayer, lover.Appellation);
            Assert.Null(m_Player.Shown("RelationshipInteractionPanel/Return"));
        }

        /// <summary>With the mother: time together once a year (a second time is refused), money given from the cash.</summary>
        [Fact]
        public void TheMotherIsMetOnceAYearAndGivenMoney()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 25, cash: 5000);
            var mother = Self.Mother;
            mother.Favorability.Value = 50;
            ToParent(mother);
            m_Player.Tap("相处");
            Assert.True(mother.Favorability.Value > 50);
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("相处");
            Assert.Equal($"你今年已经和母亲{mother.FullName}相处过了。", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close");

            long theirs = mother.Money.Value;
            m_Player.Tap("给钱");
            m_Player.Run("type Dialog/CountControl0/Value 1000", "click Dialog/Options/Option0");
            Assert.Equal((4000L, theirs + 1000), (Self.Money.Value, mother.Money.Value));
        }

        /// <summary>A course for a parent (born to a mother young enough for the sports course): refused with none chosen, then chosen and paid.</summary>
        [Fact]
        public void ACourseIsChosenForAParentAndPaid()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 25, cash: 100000, town: p => p.Mother.Age.Value <= 35);
            var parent = Self.Mother;
            ToParent(parent);
            m_Player.Tap("培训班");
            const string train = "RelationshipInteractionPanel/TrainWindow/TrainWindowRoot/";
            m_Player.Run("click " + train + "ConfirmTrain");
            Assert.Equal("请选择一个项目。", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close", "click " + train + "TrainWindowScroll/Viewport/Content/TrainItem(Clone)");
            int cost = int.Parse(m_Player.Shown(train + "TrainWindowScroll/Viewport/Content/TrainItem(Clone)"));
            m_Player.Run("click " + train + "ConfirmTrain");
            Assert.Equal(100000 - cost, Self.Money.Value);
            Assert.Single(parent.DoingFamilyTrainingThings);
        }

        /// <summary>The mother's card: her name, the likings her favorability has found out first and the rest as "?", her gift wishes; a tap closes it.</summary>
        [Fact]
        public void APersonsCardShowsWhatTheFavorabilityFoundOut()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 10);
            var mother = Self.Mother;
            mother.Favorability.Value = 80;
            ToParent(mother);
            OpenCard();
            Assert.Equal(mother.FullName, Card("PropertyRoot/NameBg/NameProperty").GetComponent<TextMeshProUGUI>().text);
            var likings = Self.GetPreferencesList(mother);
            var tags = Card("PropertyRoot/favorTagBg");
            Assert.Equal(likings.Count, tags.childCount);
            var shown = Enumerable.Range(0, tags.childCount).Select(i => tags.GetChild(i).Find("tp").GetComponent<TextMeshProUGUI>().text).ToList();
            Assert.Equal(likings.Where((l, i) => mother.PreferencesIsUnlock[i]), shown.Take(3));
            Assert.All(shown.Skip(3), t => Assert.Equal("?", t));
            Assert.Contains("/", mother.AgestageHobbyKey);
            Assert.InRange(Card("DownBg/ScrollView/Viewport/Content").childCount, 1, 2);

            m_Player.Run("click PropertyWindow");
            Assert.True(GameObject.Find("UIRoot").transform.Find(CardButton).GetComponent<Button>().enabled);
            Assert.False(Card("").gameObject.activeSelf);
        }

        /// <summary>Likings found out by band (25: one, 50: two, 75: three, 100: five), never more on a second look; none on one's own card.</summary>
        [Fact]
        public void TheFavorabilityBandsFindOutLikings()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 10);
            var father = Self.Father;
            ToParent(father);
            foreach (var (favor, found) in new[] { (10, 0), (30, 1), (30, 1), (60, 2), (100, 5) })
            {
                father.Favorability.Value = favor;
                OpenCard();
                m_Player.Run("click PropertyWindow");
                Assert.Equal((favor, Math.Min(found, father.PreferencesIsUnlock.Count)), (favor, father.PreferencesIsUnlock.Count(u => u)));
            }
            CoreHotFix.UI.Open<PropertyWindow>(OpenMode.Cover, new KeyValuePair<LifePlayer, Button>(Self, new GameObject("JobButton").AddComponent<Button>()));
            m_Player.Run("wait 1");
            Assert.DoesNotContain(true, Self.PreferencesIsUnlock);
            Assert.False(Card("DownBg").gameObject.activeSelf);
            Assert.False(Card("PropertyRoot/favorTagBg").gameObject.activeSelf);
        }

        /// <summary>What the cards' play of love doesn't reach: confessing is refused under 20; a baby is born the year after the pregnancy.</summary>
        [Fact]
        public void ConfessingWaitsForTwentyAndABabyIsBornTheYearAfter()
        {
            StartAged(19, 0);
            var friend = CustomHelper.FindPlayer(p => p.Appellation == EnumAppellation.Mother);
            Assert.Equal(LifePlayer.ConfessionResult.self20, LifePlayer.Confession(friend));

            StartAged(25, 10000);
            Self.RealEstates.Add(new RealEstateData { GUID = "home" });
            var other = Lover();
            other.Favorability.Value = 100;
            Assert.True(LifePlayer.Propose(other));
            LifePlayer.Marriage(other);
            while (LifePlayer.GiveBirth(other) != LifePlayer.GiveBirthResult.SuccessStartPregnant)
            {
            }
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            var baby = Assert.Single(Self.Children);
            Assert.Contains(baby.Appellation, new[] { EnumAppellation.Son, EnumAppellation.Daughter });
        }

        /// <summary>
        /// The wedding as its panels play it: a proposal refused while liked too little; the wedding paid from the cash;
        /// both dressed for it and in their own clothes again after; a no at the altar ends the engagement.
        /// </summary>
        [Fact]
        public void AWeddingIsPaidDressedForAndCanBeRefused()
        {
            StartAged(25, 50000);
            var lover = Lover();
            lover.Favorability.Value = 0;
            Assert.False(LifePlayer.Propose(lover));
            do
            {
                lover.Favorability.Value = 100;
            }
            while (!LifePlayer.Propose(lover));
            LifePlayer.WeddingConfirm(Self, 20000, 50);
            Assert.Equal(30000, Self.Money.Value);

            foreach (var person in new[] { Self, lover })
            {
                var model = ModelFactory.GetUIModel(person).GetAwaiter().GetResult();
                model.SetSpecialCloth(EnumAvatarUsage.marry);
                Assert.False(model.Root.Find("Cloth").gameObject.activeSelf);
                Assert.NotNull(model.Root.Find($"marry_{person.Gender}_{person.LifeStage}"));
                model.HideSpecialCloth(EnumAvatarUsage.marry);
                Assert.True(model.Root.Find("Cloth").gameObject.activeSelf);
                Assert.Null(model.Root.Find($"marry_{person.Gender}_{person.LifeStage}"));
            }

            LifePlayer.RefuseMarrige(Self);
            Assert.Null(Self.Lover);
            Assert.Equal(70, lover.Favorability.Value);
        }

        /// <summary>An art class, paid by its panel, runs its years free; a card payment leaves the cash, a transfer moves it.</summary>
        [Fact]
        public void ArtClassesRunTheirYearsAndTheCardPaysFromTheBalance()
        {
            StartAged(6, 10000);
            var sing = DatabaseSet.GetDatabase<FamilyDatabase>().SingTrainingItems[0];
            LifePlayer.ArtCultivate(Self, new List<LifePlayer.DoingFamilyTrainingThing>
            {
                new LifePlayer.DoingFamilyTrainingThing { GUID = sing.TrainGuid, Name = sing.Name, Cost = sing.Cost, NeedYear = sing.NeedYear },
            });
            Assert.Equal(10000, Self.Money.Value);
            Assert.Equal(sing.NeedYear, Self.DoingFamilyTrainingThings.Single(t => t.GUID == sing.TrainGuid).RemainingYears);
            for (int i = 0; i < sing.NeedYear; i++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Assert.DoesNotContain(Self.DoingFamilyTrainingThings, t => t.GUID == sing.TrainGuid);

            var bank = Life.CurrentLife.PlayerBank;
            long cash = Self.Money.Value;
            bank.MoneyInOut(3000, true);
            bank.MoneyInOut(-1000, false);
            Assert.Equal((2000L, cash - 3000), (bank.Money, Self.Money.Value));
        }

        /// <summary>The talents: 有效交道 raises the chance that kin go along (at most 100); 多愁善感 moves the mood after a chat.</summary>
        [Fact]
        public void TalentsSwayKinAndMood()
        {
            StartAged(20, 0);
            var talents = Life.CurrentLife.TalentValue;
            Assert.Equal(45, CustomHelper.YouXiaoJiaoDaoPossibility(45));
            talents.SpecialYouXiaoJiaoDao.AddPercent = 50;
            Assert.Equal(67.5, CustomHelper.YouXiaoJiaoDaoPossibility(45));
            Assert.Equal(100, CustomHelper.YouXiaoJiaoDaoPossibility(80));

            Self.Mood.Value = 50;
            CustomHelper.DouChouShanGanEvent();
            Assert.Equal(50, Self.Mood.Value);
            talents.SpecialDouChouShanGan.Probability = 100;
            talents.SpecialDouChouShanGan.MoodValue = -5;
            CustomHelper.DouChouShanGanEvent();
            Assert.Equal(45, Self.Mood.Value);
        }

        /// <summary>Hello to a stranger of the corner: befriended at once or refused; a refused one is befriended behind the ad.</summary>
        [Fact]
        public void TheMatchmakingCornerMakesAFriendOfAStranger()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 25, town: p => p.CurrentCityDefinition.AviliableActivities.Contains(EnumActivitiesType.Park));
            m_Player.GoTo("公园");
            m_Player.Run("click ParkPanel/Root/Scroll/ConstantBtnRoot/MatchmakingCorner", "wait 1");
            int strangers = Items("NpcButton(Clone)");
            Assert.InRange(strangers, 3, 4);
            TapItem("NpcButton(Clone)");
            m_Player.Run("click Dialog/Options/Option0");
            if (m_Player.Shows("拒绝了你"))
            {
                m_Player.Run("click Dialog/Close");
                TapItem("NpcButton(Clone)");
                m_Player.Run("click Dialog/Options/Option0");
            }
            Assert.Equal(4, People);
            var friend = CustomHelper.FindPlayer(p => p.Appellation == EnumAppellation.Friend);
            Assert.InRange(friend.Favorability.Value, 40, 70);
            Assert.NotEqual(Self.Gender, friend.Gender);
            Assert.Equal(strangers - 1, Items("NpcButton(Clone)"));

            TapItem("SubmissionDataButton(Clone)");
            if (m_Player.Shows("接受"))
            {
                m_Player.Run("click Dialog/Options/Option0");
                Assert.Equal(5, People);
            }
            else
            {
                m_Player.Run("click Dialog/Close");
            }
            TapItem("SubmissionDataButton(Clone)");
            Assert.True(m_Player.Shows("今年已经提交过资料"));
        }

        /// <summary>
        /// The village office's blind-date help: OK waits for a pick; once opened again (after a cancel) a pick and OK
        /// try once: a friend made, or a refusal, after which the same one is befriended behind the ad.
        /// </summary>
        [Fact]
        public void TheVillageOfficeHelpsToABlindDate()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 25, town: p => p.CurrentCityLevel == EnumCityLevel.Village);
            m_Player.GoTo("村委会");
            m_Player.Tap("帮忙找对象");
            const string help = "MatchmakingCornerHelpPanel/Root/";
            Assert.NotEqual("ok", m_Player.Execute("click " + help + "ButtonOk"));
            m_Player.Run("click " + help + "ButtonCanCel", "wait 1");
            m_Player.Tap("帮忙找对象");
            int people = People;
            m_Player.Run("click " + help + "Scroll View/Viewport/Content/BlindDataItem(Clone)", "click " + help + "ButtonOk", "wait 1");
            if (People == people)
            {
                Assert.Contains("拒绝了你", m_Player.Shown("Dialog/Text0"));
                m_Player.Run("click Dialog/Close", "click " + help + "ButtonOk");
                Assert.Equal("你好", m_Player.Shown("Dialog/Options/Option0"));
                m_Player.Run("click Dialog/Options/Option0", "wait 1");
            }
            Assert.False(m_Player.Shows("Dialog/"));
            Assert.Equal(people + 1, People);
            Assert.NotNull(CustomHelper.FindPlayer(p => p.Appellation == EnumAppellation.Friend && p.Gender != Self.Gender));
        }

        /// <summary>A blind date arranged for a grown son: one of five candidates picked; a match, or a refusal after which one more try waits behind the ad.</summary>
        [Fact]
        public void ASonIsArrangedABlindDate()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 30);
            var son = Known(EnumAppellation.Son, EnumGender.Male, 80);
            int people = People;
            ToPerson(son, "Family");
            m_Player.Tap("安排相亲");
            const string help = "MatchmakingCornerHelpPanel/Root/";
            Assert.Equal(5, m_Player.Screen().Count(l => l.StartsWith(help + "Scroll View/Viewport/Content/BlindDataItem(Clone)") && !l.Contains("[Text]")));
            m_Player.Run("click " + help + "Scroll View/Viewport/Content/BlindDataItem(Clone)#2", "click " + help + "ButtonOk", "wait 1");
            if (son.Lover == null)
            {
                Assert.True(m_Player.Shows("仍然没和"));
                while (m_Player.Shows("Dialog/Close"))
                {
                    m_Player.Run("click Dialog/Close");
                }
                m_Player.Tap("安排相亲");
                Assert.True(m_Player.Shows($"是否再次安排{son.FullName}相亲？"));
            }
            else
            {
                Assert.Equal((EnumEmotionalState.Dating, people + 1), (son.EmotionalState, People));
                Assert.Equal(son, son.Lover.Lover);
            }
        }

        /// <summary>The child starts dating a stranger of 25, as the matchmaking corner's match does.</summary>
        private static LifePlayer Dating(LifePlayer child)
        {
            var partner = Known(EnumAppellation.OtherPlayer, child.Gender == EnumGender.Male ? EnumGender.Female : EnumGender.Male, 50);
            var events = WingjoyEventCache.GetEventList();
            events.Add(LifePlayer.CreateChildMarriageEvent(child, false, true, false, partner.ID));
            App.Make<IEventStore>().Save(events);
            return partner;
        }

        /// <summary>Taps label until the child's state is reached, the dialog closed and the year's flag cleared after each miss.</summary>
        private void TapUntil(string label, string flag, Func<bool> reached)
        {
            m_Player.Tap(label);
            for (int tries = 1; !reached(); tries++)
            {
                Assert.True(tries < 100, label + " never took");
                m_Player.Run("click Dialog/Close");
                Life.CurrentLife.ClearTirggerBehavior(flag);
                m_Player.Tap(label);
            }
        }

        /// <summary>
        /// A dating son urged to marry (not twice a year); married, he is urged to a baby (not past 45; else a grandchild
        /// joins the life), then talked into a divorce.
        /// </summary>
        [Fact]
        public void ADatingSonIsUrgedToMarryToABabyAndToADivorce()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 30);
            var son = Known(EnumAppellation.Son, EnumGender.Male, 80);
            var partner = Dating(son);
            ToPerson(son, "Family");
            m_Player.Tap("催婚");
            Assert.Equal($"你催{son.FullName}早点结婚。", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("催婚");
            Assert.Equal($"你今年已经催过{son.FullName}结婚了。", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close");
            while (son.EmotionalState != EnumEmotionalState.Lover)
            {
                Life.CurrentLife.ClearTirggerBehavior("UrgeMarrigeTo_" + son.ID);
                m_Player.Tap("催婚");
                m_Player.Run("click Dialog/Close");
            }
            Assert.Equal((partner, son), (son.Lover, partner.Lover));

            m_Player.Run("click RelationshipInteractionPanel/Return", "click RelationshipPanel/Return");
            ToPerson(son, "Family");
            son.Age.Value = 46;
            m_Player.Tap("催生");
            Assert.Equal($"{son.FullName}暂时不想要孩子。", m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close");
            son.Age.Value = 25;
            int people = People;
            TapUntil("催生", "UrgeHaveBabyTo_" + son.ID, () => People > people);
            Assert.Equal($"在你的催促下，{son.FullName}决定要个孩子。", m_Player.Shown("Dialog/Text0"));
            Assert.Contains(son.Children, c => c.Appellation == EnumAppellation.Grandson || c.Appellation == EnumAppellation.Granddaughter);
            m_Player.Run("click Dialog/Close");

            TapUntil("劝离婚", "PersuadeToDivorceTo_" + son.ID, () => son.EmotionalState == EnumEmotionalState.Single);
            Assert.Equal($"在你的劝说下，{son.FullName}和{partner.FullName}离婚了。", m_Player.Shown("Dialog/Text0"));
            Assert.Equal((null, null), (son.Lover, partner.Lover));
        }

        /// <summary>A dating daughter talked into a breakup (asked again each year until she listens): she and the partner part.</summary>
        [Fact]
        public void ADatingDaughterIsTalkedIntoABreakup()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 30);
            var daughter = Known(EnumAppellation.Daughter, EnumGender.Female, 80);
            var partner = Dating(daughter);
            ToPerson(daughter, "Family");
            TapUntil("劝分手", "PersuadeToLeaveTo_" + daughter.ID, () => daughter.EmotionalState == EnumEmotionalState.Single);
            Assert.Equal($"在你的劝说下，{daughter.FullName}和{partner.FullName}分手了。", m_Player.Shown("Dialog/Text0"));
            Assert.Equal((null, EnumEmotionalState.Single), (partner.Lover, partner.EmotionalState));
        }

        /// <summary>An engagement broken off: a cancelled confirmation changes nothing; a confirmed one parts them and closes the card.</summary>
        [Fact]
        public void AnEngagementIsBrokenOff()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 25);
            var fiance = Fiance();
            fiance.Favorability.Value = 50;
            ToPerson(fiance, "Family");
            m_Player.Tap("解除婚约");
            Assert.Equal($"确定要和{fiance.FullName}解除婚约吗？", m_Player.Shown("Dialog/Options/Option0"));
            m_Player.Run("click Dialog/Options/Option1");
            Assert.Equal(fiance, Self.Lover);
            m_Player.Tap("解除婚约");
            m_Player.Run("click Dialog/Options/Option0", "wait 1");
            Assert.Equal($"你和{fiance.FullName}解除了婚约，{(fiance.Gender == EnumGender.Male ? "他" : "她")}很难过。", m_Player.Shown("Dialog/Text0"));
            Assert.Equal((null, 20), (Self.Lover, fiance.Favorability.Value));
            Assert.Null(m_Player.Shown("RelationshipInteractionPanel/Return"));
        }

        /// <summary>A gift from the bag for the mother: nothing to give until a count is chosen (at most the held ones); given, it is gone and she likes the player more.</summary>
        [Fact]
        public void AGiftFromTheBagIsGivenToTheMother()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 25, cash: 1000);
            var cat = DatabaseSet.GetDatabase<ItemDatabase>().GetItemWithTypeAndID(EnumItemType.Lucky, "lucky_cat");
            Life.CurrentLife.BuyItem(cat.Name, cat, 168, 3, showTips: false);
            var mother = Self.Mother;
            mother.Favorability.Value = 50;
            // Her gift wishes of the year are none, so the cat is a plain gift (one she wished for ends the wish instead).
            Life.CurrentLife.TriggerBehavior("GiftDemand" + mother.FullName, new List<HobbyKeyItem>());
            ToParent(mother);
            m_Player.Tap("送礼物");
            while (m_Player.Shows("Dialog/Close"))
            {
                m_Player.Run("click Dialog/Close");
            }
            const string gift = "GiveGiftPanel/mainBg/";
            Assert.NotEqual("ok", m_Player.Execute("click " + gift + "btnDefine"));
            m_Player.Run("click " + gift + "ScrollBg/Scroll View/Viewport/Content/BagItem(Clone)", "type Dialog/CountControl0/Value 5", "click Dialog/Options/Option0");
            Assert.Equal("已选：3", m_Player.Shown(gift + "ScrollBg/DownBg/tpSelectInfo"));
            m_Player.Run("click " + gift + "ScrollBg/Scroll View/Viewport/Content/BagItem(Clone)", "type Dialog/CountControl0/Value 2", "click Dialog/Options/Option0");
            m_Player.Run("click " + gift + "btnDefine", "click Dialog/Options/Option0", "wait 1");
            Assert.Equal($"你把礼物送给了{mother.FullName}。", m_Player.Shown("Dialog/Text0"));
            Assert.Equal((1, 51), (Life.CurrentLife.HoldItems.Single().HoldCount, mother.Favorability.Value));
        }

        /// <summary>A wish for two lucky cats: one cat given with another gift leaves one cat wished for, the wish not met.</summary>
        [Fact]
        public void OneWishedGiftGivenWithAnotherLeavesTheRestOfTheWish()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 25, cash: 1000);
            var items = DatabaseSet.GetDatabase<ItemDatabase>();
            var cat = items.GetItemWithTypeAndID(EnumItemType.Lucky, "lucky_cat");
            var clover = items.GetItemWithTypeAndID(EnumItemType.Lucky, "lucky_clover");
            Life.CurrentLife.BuyItem(cat.Name, cat, 168, 1, showTips: false);
            Life.CurrentLife.BuyItem(clover.Name, clover, 66, 1, showTips: false);
            var mother = Self.Mother;
            Life.CurrentLife.TriggerBehavior("GiftDemand" + mother.FullName, new List<HobbyKeyItem> { new HobbyKeyItem { item = cat.Name, count = new Vector2Int(0, 2), SelectItemDatabase = EnumItemType.Lucky } });
            ToParent(mother);
            m_Player.Tap("送礼物");
            while (m_Player.Shows("Dialog/Close"))
            {
                m_Player.Run("click Dialog/Close");
            }
            const string bag = "GiveGiftPanel/mainBg/ScrollBg/Scroll View/Viewport/Content/BagItem(Clone)";
            m_Player.Run("click " + bag, "type Dialog/CountControl0/Value 1", "click Dialog/Options/Option0",
                "click " + bag + "#2", "type Dialog/CountControl0/Value 1", "click Dialog/Options/Option0");
            m_Player.Run("click GiveGiftPanel/mainBg/btnDefine", "click Dialog/Options/Option0", "wait 1");
            Assert.Equal($"你把礼物送给了{mother.FullName}。", m_Player.Shown("Dialog/Text0"));
            var wish = Assert.Single((List<HobbyKeyItem>)Life.CurrentLife.GetTriggerBehaviorUserData("GiftDemand" + mother.FullName));
            Assert.Equal((cat.Name, 1), (wish.item, wish.count.y));
        }

        /// <summary>An adoption refused for age; a grown player with a home adopts a child (behind the ad when the child says no) and names it.</summary>
        [Fact]
        public void TheOrphanageGivesAChildToAGrownPlayerWithAHome()
        {
            ToOrphanage(12, 0);
            TapItem("AdoptChildButton(Clone)");
            m_Player.Run("click Dialog/Options/Option1");
            Assert.True(m_Player.Shows("太年轻"));
            m_Player.Run("click Dialog/Close");
            CoreHotFix.UI.CloseAll();

            ToOrphanage(30, 100000);
            TapItem("AdoptChildButton(Clone)");
            m_Player.Run("click Dialog/Options/Option1");
            if (!m_Player.Shows("我们回家吧"))
            {
                m_Player.Run("click Dialog/Close");
                TapItem("AdoptChildButton(Clone)");
                Assert.True(m_Player.Shows("看广告"));
                m_Player.Run("click Dialog/Options/Option1");
            }
            m_Player.Run("type Dialog/Input0 " + Self.LastName + "小宝", "click Dialog/Options/Option0");
            var child = Assert.Single(Self.Children);
            Assert.Equal(Self.LastName + "小宝", child.FullName);
            Assert.Contains(child.Appellation, new[] { EnumAppellation.BabyBoy, EnumAppellation.BabyGirl });
            Assert.True(Life.CurrentLife.IsBehaviorTriggered("AdoptChildThisYear"));
        }

        /// <summary>From the start to the orphanage: the service center's charity window; a grown player owns a home and is good.</summary>
        private void ToOrphanage(int age, long cash)
        {
            m_Player = PlayerSteps.EnterNewLife(age, cash, p => p.CurrentCityDefinition.AviliableActivities.Contains(EnumActivitiesType.ServiceCenter));
            Self.RealEstates.Add(new RealEstateData { GUID = "home" });
            Self.Virtue.Value = 60;
            m_Player.GoTo("服务中心");
            m_Player.Tap("公益窗口");
            m_Player.Tap("儿童福利院");
        }

        /// <summary>The default rule names the father heir; a chosen heir is kept as chosen.</summary>
        [Fact]
        public void TheTestamentNamesAnHeir()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 20);
            m_Player.Run("click MainCanvasPanel/MainButtons/Asset", "wait 1");
            m_Player.Tap("遗嘱");
            Assert.True(m_Player.Shows("还未决定受益人"));
            m_Player.Run("click TestamentPanel/Root/TestamentBg/TestamentBtnArea", "click Dialog/Options/Option0");
            Assert.Equal(Self.Father.ID, Life.CurrentLife.TestamentID);
            Assert.True(Life.CurrentLife.IsTestamentDefaultRule);

            Life.ChangeTestamentPlayer(Life.CurrentLife, false, Self.Mother.ID);
            Assert.Equal(new[] { null, Self.Father, Self.Mother }, Life.GetTestamentList(Self));
            Assert.False(Life.CurrentLife.IsTestamentDefaultRule);
        }

        /// <summary>The parents' blind date at 28: the stranger greeted is the partner, listed in Relationship's family.</summary>
        [Fact]
        public void TheBlindDatesPartnerIsListedInTheFamily()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 28);
            App.Make<CatLib.EventDispatcher.IEventDispatcher>().Raise(SecondLife.Systems.LifeSpecialSystem.ShowMarriage, 1);
            m_Player.Run("wait 1", "click Dialog/Options/Option0", "wait 1", "click Dialog/Options/Option0");
            var partner = Assert.Single(Self.GetPlayers(new List<EnumAppellation> { EnumAppellation.Partner }));
            m_Player.Run("click MainCanvasPanel/MainButtons/Relationship", "wait 1", "click RelationshipPanel/Root/ToggleGroup/Family", "wait 1");
            Assert.True(m_Player.Shows("[Button] " + partner.FullName + "（伴侣）"));
        }

        /// <summary>
        /// The wedding plan's four choices: the dearest place, guests and honeymoon set the cost; it is refused from an
        /// empty bank account and by a loan where the town has no loans, and paid in cash.
        /// </summary>
        [Fact]
        public void TheWeddingPlansChoicesSetTheCostAndTheWayItIsPaid()
        {
            m_Player = PlayerSteps.EnterNewLife(age: 25);
            var lover = Fiance();
            ToPerson(lover, "Family");
            m_Player.Tap("结婚");
            const string Plan = "WeddingPlanPanel/Root/";
            void Choose(string dropdown, int item) => m_Player.Run("click " + Plan + dropdown, "click " + Plan + dropdown + "/DropdownList/Item" + item);
            Choose("DropdownChoosePlace", 3);
            Choose("DropdownChoosePeople", 3);
            Choose("DropdownChooseHoneyMoonPlace", 7);
            Assert.Equal("花费：38万元", m_Player.Shown(Plan + "Cost"));
            Choose("DropdownPayWay", 1);
            m_Player.Run("click " + Plan + "Ready");
            Assert.Equal("银行账号内存款不足以举行婚礼", m_Player.Shown("Dialog/Text0"));
            Choose("DropdownPayWay", 2);
            m_Player.Run("click Dialog/Close", "click " + Plan + "Ready");
            Assert.Equal("当地无银行，无法贷款", m_Player.Shown("Dialog/Text0"));

            Self.MoneyModifyEvent(380000);
            Choose("DropdownPayWay", 0);
            m_Player.Run("click Dialog/Close", "click " + Plan + "Ready", "wait 3");
            Assert.Equal(0, Self.Money.Value);
            Assert.NotNull(m_Player.Shown("WeddingPanel/Agree"));
        }
    }
}
