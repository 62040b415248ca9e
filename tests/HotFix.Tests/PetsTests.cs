/*
 * Drives the pet features with GamePlayer's scripted clicks on UI object paths, then checks both
 * the dialog text and the LifePlayer and PetData state behind it. StartWithPet, and OpenPetHome on
 * top of it, give Self a two-year-old corgi named 旺财 with a cold. With rules set, StartWithPet
 * instead makes a screenless life, and those tests turn years by sending CommandNextYear on the
 * message bus. The path constants prefix the paths given to Run, and a "#n" suffix names the nth
 * item of the same name, as Item builds it. Most expected texts come from CoreMain.Loc.GS, so they
 * follow the localization table.
 */
using System;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using HotFixPlayer;
using HotFixUIForm;
using SecondLife.API;
using SecondLife.CatlibBridge;
using SecondLife.Commands;
using SecondLife.Data;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using WingjoyEventSource.Runtime.API;
using Xunit;
using System.Collections.Generic;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifePet;
using UnityEngine;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFix.Tests
{
    /// <summary>
    /// The pets, played from the start: the market and the pet's home from Relationship, the hospital, the grooming
    /// shop and the contest from Activity's pets' place, the park; and the rules they rest on (the pets' year, the save).
    /// </summary>
    public class PetsTests
    {
        private const string Market = "PetMarketPanel/Root/";

        private const string Hospital = "PetHospitalPanel/CheckHealth/Bottom/Btns/";

        private const string Grooming = "PetGroomingPanel/ChooseProject/";

        /// <summary>
        /// Set by each test's start helper; every click, tap and read of the screen goes through
        /// it.
        /// </summary>
        private GamePlayer m_Player;

        private static LifePlayer Self => LifePlayer.SelfPlayer;

        /// <summary>
        /// A grown-up new life in a town, from the start, with cash and a two-year-old corgi that has a cold; for the
        /// rules, a newborn's life with no screen (Start with no entrance).
        /// </summary>
        private LifePlayer.PetData StartWithPet(long cash, bool rules = false)
        {
            if (rules)
            {
                // A fresh GUID folder per call, so this life's save starts empty.
                m_Player = GamePlayer.Start(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid()), entrance: false);
                // With no screen driven, the life is created by sending the command directly.
                App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            }
            else
            {
                // EnterNewLife makes an 18-year-old with this cash in a town that is not a
                // village.
                m_Player = PlayerSteps.EnterNewLife(18, cash, p => p.CurrentCityLevel != EnumCityLevel.Village);
            }
            // Later checks rely on the name 旺财 and the age of 2: the pet is 10 after eight years,
            // and the contest offers only pets of two.
            var pet = LifePlayer.GetPet(Self, "dog", "dog-corgi", "旺财", EnumPetGender.Male, "", 2, 50, 50, 50, 50, 50, 12, 0, 0);
            // The hospital test cures this cold; the interaction tests clear it first.
            pet.Sicks.Add("sick-cold");
            return pet;
        }

        /// <summary>Activity, the pets' place, then its service whose button reads label.</summary>
        private void GoToPets(string label)
        {
            // The current life's PetMarketName is the destination's label under Activity.
            m_Player.GoTo(Life.CurrentLife.PetMarketName);
            m_Player.Tap(label);
        }

        /// <summary>The main screen's Relationship, the pets' tab, then the row (a pet, or AddPetItem for the market).</summary>
        private void GoToPetList(string row)
        {
            // Opens the pets' tab of Relationship, then the given row; each wait lets the panel
            // finish opening before the next click.
            m_Player.Run("click MainCanvasPanel/MainButtons/Relationship", "wait 1", "click RelationshipPanel/Root/ToggleGroup/Pets", "wait 1",
                "click RelationshipPanel/Root/PetsScroll/Viewport/Content/" + row, "wait 1");
        }

        [Fact]
        public void AMarketDogIsBoughtForItsPriceAndRefusedWithoutTheCash()
        {
            // No cash is given, so the first purchase is refused. The check 20000 - BuyPrice below
            // holds only if the life started with no cash.
            m_Player = PlayerSteps.EnterNewLife(18);
            GoToPetList("AddPetItem(Clone)");
            // Picks the fourth dog of the market and tries to take it.
            m_Player.Run("click " + Market + "ToggleGroup/Dogs", "click " + Market + "PetsScroll/Viewport/Content/RelaPetItem(Clone)#4",
                "click " + Market + "PetsScroll/PetInfoRoot/GetPet");
            Assert.Equal(CoreMain.Loc.GS("[PetInteractionPanel.MoneyNotEnough]"), m_Player.Shown("Dialog/Text0"));
            Assert.Empty(Self.HoldPets);

            // Adds 20000 to the cash held, then retries the same dog.
            Self.MoneyModifyEvent(20000);
            m_Player.Run("click Dialog/Close", "click " + Market + "PetsScroll/PetInfoRoot/GetPet");
            var pet = Assert.Single(Self.HoldPets);
            Assert.Equal(20000 - pet.BuyPrice, Self.Money.Value);
            Assert.True(pet.BuyPrice >= 3000);
            // A successful purchase closes the market panel.
            Assert.False(CoreHotFix.UI.Has<PetMarketPanel>());

            // The pet bought is gone from this year's market.
            m_Player.Run("click Dialog/Close");
            // Reopening the market and toggling Cats, then Dogs, redraws the dog list for the
            // check that follows.
            GoToPetList("AddPetItem(Clone)");
            m_Player.Run("click " + Market + "ToggleGroup/Cats", "click " + Market + "ToggleGroup/Dogs");
            // With the bought dog gone, no sixth dog row is shown.
            Assert.Null(m_Player.Shown(Market + "PetsScroll/Viewport/Content/RelaPetItem(Clone)#6"));
        }

        [Fact]
        public void TheHospitalCuresVaccinatesAndSterilizesForTheYearsPrices()
        {
            // 100 in cash is too little for the diagnosis, so the cold stays.
            var pet = StartWithPet(100);
            GoToPets("宠物医院");
            m_Player.Run("click PetHospitalPanel/Root/PetsScroll/Viewport/Content/ChoosePetItem(Clone)", "click " + Hospital + "Diagnosis",
                "click Dialog/Options/Option0");
            Assert.Equal(CoreMain.Loc.GS("[Pet.PetLackOfMoney]"), m_Player.Shown("Dialog/Text0"));
            Assert.Single(pet.Sicks);

            // With 10000 more, the same diagnosis cures the pet.
            Self.MoneyModifyEvent(10000);
            m_Player.Run("click Dialog/Close", "click " + Hospital + "Diagnosis", "click Dialog/Options/Option0");
            Assert.Empty(pet.Sicks);
            // The panel shows health 66 after the cure.
            Assert.Equal("66", m_Player.Shown("PetHospitalPanel/CheckHealth/Bottom/Property/PetHealth"));
            // Diagnosing a pet with no illness gives the NoSick text filled with its name.
            m_Player.Run("click " + Hospital + "Diagnosis");
            Assert.Equal(string.Format(CoreMain.Loc.GS("[Pet.NoSick]"), "旺财"), m_Player.Shown("Dialog/Text0"));

            // Cash is taken before vaccinating and sterilizing, both confirmed with the first
            // option.
            long cash = Self.Money.Value;
            m_Player.Run("click Dialog/Close", "click " + Hospital + "Vaccination", "click Dialog/Options/Option0",
                "click " + Hospital + "Sterilization", "click Dialog/Options/Option0");
            Assert.Single(pet.VaccineDic);
            Assert.True(pet.Sterilization);
            // Together the two treatments cost more than 550.
            Assert.True(Self.Money.Value < cash - 550);
            // A second sterilization is refused with the PetSterilization text.
            m_Player.Run("click " + Hospital + "Sterilization");
            Assert.Equal(CoreMain.Loc.GS("[Pet.PetSterilization]"), m_Player.Shown("Dialog/Text0"));
        }

        [Fact]
        public void GroomingIsPaidOnceAYearAndBeautifiesThePet()
        {
            var pet = StartWithPet(10000);
            GoToPets("宠物美容");
            m_Player.Run("click PetGroomingPanel/Root/PetsScroll/Viewport/Content/ChoosePetItem(Clone)");
            // Click returns this text when the button is disabled; confirm stays disabled until a
            // project is picked.
            Assert.Equal("not interactable: " + Grooming + "btnDefine", m_Player.Click(Grooming + "btnDefine"));
            // The second grooming project, confirmed with the first option.
            m_Player.Run("click " + Grooming + "ProjectRoot/ProjectScroll/Viewport/Content/PetGroomingItem(Clone)#2", "click " + Grooming + "btnDefine",
                "click Dialog/Options/Option0");
            // Looks goes from the 50 the pet was made with to 58.
            Assert.Equal(58, pet.Looks.Value);
            // The project costs between 150 and 300.
            Assert.InRange(10000 - Self.Money.Value, 150, 300);

            // Choosing the same pet again in the same year gives AlreadyGroming.
            m_Player.Run("click PetGroomingPanel/Root/PetsScroll/Viewport/Content/ChoosePetItem(Clone)");
            Assert.Equal(CoreMain.Loc.GS("[Pet.AlreadyGroming]"), m_Player.Shown("Dialog/Text0"));
        }

        [Fact]
        public void PetsAgeFallIllAndDieWithTheYearsAndAllOfItSurvivesTheSave()
        {
            // A screenless life, so the years turn by command alone.
            var pet = StartWithPet(0, true);
            // The dog gets the vaccine-dog entry with value 2 before the years turn; no sick-parvo
            // is expected afterwards.
            pet.VaccineDic["vaccine-dog"] = 2;
            // Eight years take the pet from age 2 to 10.
            for (int year = 0; year < 8; year++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Assert.Equal(10, pet.Age.Value);
            // Health drops by at least 5 a year from 50 over the eight years.
            Assert.True(pet.Health.Value <= 50 - 8 * 5);
            Assert.DoesNotContain("sick-parvo", pet.Sicks);
            // With one pet held, the litter count left is one below MaxPetNum.
            Assert.Equal(LifePlayer.MaxPetNum - 1, Self.CalLeftPetLitterNum());

            // Three more years, to age 13, and the pet is dead.
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            Assert.True(pet.isDead);
            Assert.False(Self.CheckHaveAlivePet());

            // The pets' JSON from before the flush must match the JSON after the reload, field for
            // field.
            string json = Newtonsoft.Json.JsonConvert.SerializeObject(Self.HoldPets);
            App.Make<IRepository>().Flush();
            // A second Start reloads from the flushed save. Its player is not kept; the wait goes
            // through m_Player.
            GamePlayer.Start(null, entrance: false);
            // InitSystems returns a UniTask that must have succeeded after the short wait.
            var init = App.Make<Main>().InitSystems();
            m_Player?.Wait(0.1f);
            Assert.Equal(UniTaskStatus.Succeeded, init.Status);
            Assert.Equal(json, Newtonsoft.Json.JsonConvert.SerializeObject(Self.HoldPets));
        }

        private const string Home = "PetInteractionPanel/Root/ScrollBg/";

        private const string Park = "ParkPanel/Root/Scroll/";

        /// <summary>A grown-up life with cash and the corgi, at home in the pet's own panel.</summary>
        private LifePlayer.PetData OpenPetHome(long cash)
        {
            var pet = StartWithPet(cash);
            // The cold is cleared before the pet's own row opens PetInteractionPanel.
            pet.Sicks.Clear();
            GoToPetList("RelaPetItem(Clone)");
            return pet;
        }

        /// <summary>
        /// Train windows list PetTrainItem and the others PetInteractGennericItem. An n of 1 clicks
        /// the bare clone name; n = 3 appends "#3".
        /// </summary>
        private void Item(string window, int n)
        {
            m_Player.Run("click PetInteractionPanel/" + window + "/Viewport/Content/" + (window.StartsWith("Train") ? "PetTrainItem" : "PetInteractGennericItem")
                + "(Clone)" + (n > 1 ? "#" + n : ""));
        }

        [Fact]
        public void FeedingPaysForTheFoodAndIsRefusedWithoutCashOrASecondTimeAYear()
        {
            // With 10 in cash, the third food is too dear.
            var pet = OpenPetHome(10);
            m_Player.Run("click " + Home + "PetModelArea/Feed");
            Item("FeedWindow/FeedRoot/PetFoodRoot", 3);
            // The expected text fills {0} with that food's name through Replace.
            Assert.Equal(CoreMain.Loc.GS("[PetInteraction.NotEnoughMoneyBuyFormat]").Replace("{0}", "罐头"), m_Player.Shown("Dialog/Text0"));

            Self.MoneyModifyEvent(1000);
            m_Player.Run("click Dialog/Close");
            // With 1010 in cash, the second food is bought and fed after the confirmation.
            Item("FeedWindow/FeedRoot/PetFoodRoot", 2);
            m_Player.Run("click Dialog/Options/Option0", "wait 3");
            // The food costs between 80 and 150.
            Assert.InRange(1010 - Self.Money.Value, 80, 150);
            // Mood goes from 50 to 53, in the data and on the panel.
            Assert.Equal(53, pet.Mood.Value);
            Assert.Equal("53", m_Player.Shown(Home + "PetInfo/PetMood"));
            m_Player.Run("click " + Home + "PetModelArea/Feed");
            // A second feeding in the same year is refused with the HadBreedingThisYearFormat
            // text.
            Assert.Equal(string.Format(CoreMain.Loc.GS("[Pet.HadBreedingThisYearFormat]"), "旺财"), m_Player.Shown("Dialog/Text0"));
        }

        [Fact]
        public void AToyIsBoughtInTheShopAndPlayedWithFromTheBag()
        {
            var pet = OpenPetHome(1000);
            // The toy is bought from the Shop tab.
            m_Player.Run("click " + Home + "PetModelArea/Play", "click PetInteractionPanel/PlayWindow/PlayRoot/PlayToggleRoot/Shop");
            Item("PlayWindow/PlayRoot/PetPlayRoot", 1);
            m_Player.Run("click Dialog/Options/Option0");
            Assert.True(Self.Money.Value < 1000);
            // It is then used from the Bag tab, which raises both favour and mood above 50.
            m_Player.Run("click PetInteractionPanel/PlayWindow/PlayRoot/PlayToggleRoot/Bag");
            Item("PlayWindow/PlayRoot/PetPlayRoot", 1);
            Assert.True(pet.Favorbility.Value > 50 && pet.Mood.Value > 50);
            Assert.Contains("旺财", m_Player.Shown("Dialog/Text0"));
        }

        [Fact]
        public void ABoughtDressIsWornByThePet()
        {
            var pet = OpenPetHome(1000);
            m_Player.Run("click " + Home + "PetModelArea/DressUp", "click PetInteractionPanel/DressUpWindow/DressUpRoot/DressUpToggleRoot/DressUpShop");
            // A dress bought in the shop is then put on from the bag.
            Item("DressUpWindow/DressUpRoot/PetDressUpRoot", 1);
            m_Player.Run("click Dialog/Options/Option0", "click PetInteractionPanel/DressUpWindow/DressUpRoot/DressUpToggleRoot/DressUpBag");
            Item("DressUpWindow/DressUpRoot/PetDressUpRoot", 1);
            // The first dress of the shop is dress-scarf.
            Assert.Equal("dress-scarf", pet.CurDress.Guid);
            Assert.Contains("小围巾", m_Player.Shown("Dialog/Text0"));
        }

        [Fact]
        public void ASkillIsLearntOnceAYearAndPractisedOnceMoreAfterAnAd()
        {
            var pet = OpenPetHome(0);
            m_Player.Run("click " + Home + "PetModelArea/Train", "click PetInteractionPanel/TrainWindow/TrainRoot/TrainToggleRoot/Study");
            // The first click learns the skill; the second, in the same year, is refused with
            // StudySkillOut.
            Item("TrainWindow/TrainRoot/PetTrainRoot", 1);
            m_Player.Run("click Dialog/Close");
            Item("TrainWindow/TrainRoot/PetTrainRoot", 1);
            Assert.Equal(CoreMain.Loc.GS("[PetInteractionPanel.StudySkillOut]"), m_Player.Shown("Dialog/Text0"));
            var skill = Assert.Single(pet.TrainDatas);

            // The Had tab practises skills already learnt; one practice leaves proficiency of at
            // least 2.
            m_Player.Run("click Dialog/Close", "click PetInteractionPanel/TrainWindow/TrainRoot/TrainToggleRoot/Had");
            Item("TrainWindow/TrainRoot/PetTrainRoot", 1);
            Assert.Contains("你试图教旺财", m_Player.Shown("Dialog/Text0"));
            int once = skill.Proficiency;
            Assert.True(once >= 2);
            m_Player.Run("click Dialog/Close", "click " + Home + "PetModelArea/Train");
            // A second practice offers the first option, and taking it practises once more.
            Item("TrainWindow/TrainRoot/PetTrainRoot", 1);
            m_Player.Run("click Dialog/Options/Option0", "click Dialog/Close", "click " + Home + "PetModelArea/Train");
            // Proficiency is higher than after the first practice.
            Assert.True(skill.Proficiency > once);
            Item("TrainWindow/TrainRoot/PetTrainRoot", 1);
            // A third practice is refused with TrainOut and offers no option.
            Assert.Equal(CoreMain.Loc.GS("[PetInteractionPanel.TrainOut]"), m_Player.Shown("Dialog/Text0"));
            Assert.Null(m_Player.Shown("Dialog/Options/Option0"));
        }

        [Fact]
        public void APetIsRenamedOnceAYearWithinFiveCharacters()
        {
            var pet = OpenPetHome(0);
            // Seven characters are refused with the five-character message.
            m_Player.Run("click " + Home + "PetInfo/TopInfo/ChangeName", "type Dialog/Input0 abcdefg", "click Dialog/Options/Option0");
            Assert.Equal("名字最多五个字符", m_Player.Shown("Dialog/Text0"));
            // A valid name needs two confirmations.
            m_Player.Run("click Dialog/Close", "click " + Home + "PetInfo/TopInfo/ChangeName", "type Dialog/Input0 小黑", "click Dialog/Options/Option0",
                "click Dialog/Options/Option0");
            Assert.Equal("小黑", pet.Name);
            Assert.Equal("小黑", m_Player.Shown(Home + "PetInfo/TopInfo/PetNameLabel"));
            // A second rename in the same year is refused with HadChangeName.
            m_Player.Run("click " + Home + "PetInfo/TopInfo/ChangeName");
            Assert.Equal(CoreMain.Loc.GS("[Pet.HadChangeName]"), m_Player.Shown("Dialog/Text0"));
        }

        [Fact]
        public void TwoOwnPetsThatLikeTheOwnerAlikeAlwaysHaveYoung()
        {
            var pet = StartWithPet(0);
            pet.Sicks.Clear();
            // A three-year-old female shiba joins the male corgi.
            LifePlayer.GetPet(Self, "dog", "dog-shiba", "花花", EnumPetGender.Female, "", 3, 50, 50, 50, 50, 50, 12, 0, 0);
            GoToPetList("RelaPetItem(Clone)");
            // Opens breeding from More, picks the other pet, confirms the pair, then confirms the
            // dialog.
            m_Player.Run("click " + Home + "PetModelArea/More", "click PetInteractionPanel/MoreWindow/MoreRoot/FunctionRoot/PetBreeding",
                "click PetInteractionPanel/MoreWindow/MoreRoot/ChooseBreedingRoot/ChoosePet",
                "click PetInteractionPanel/ChoosePetWindow/ChoosePetRoot/PetScroll/Viewport/Content/RelaPetItem(Clone)",
                "click PetInteractionPanel/ChoosePetWindow/ChoosePetRoot/ConfirmChoosePet",
                "click PetInteractionPanel/MoreWindow/MoreRoot/ChooseBreedingRoot/ConfirmChoose", "click Dialog/Options/Option0");
            Assert.True(Self.HoldPets.Count > 2);
            // The young one is the third pet held.
            var young = Self.HoldPets[2];
            // It is newborn, its father is the corgi, and the cash stays at 0.
            Assert.Equal((0, pet.Id, 0), (young.Age.Value, young.FatherPetId, (int)Self.Money.Value));
        }

        [Fact]
        public void AnAbandonedPetLeavesItsOwner()
        {
            OpenPetHome(0);
            // Abandoning is confirmed with the first option.
            m_Player.Run("click " + Home + "PetModelArea/More", "click PetInteractionPanel/MoreWindow/MoreRoot/FunctionRoot/PetAbandon",
                "click Dialog/Options/Option0");
            Assert.Empty(Self.HoldPets);
            // With no pet left, the pet panel closes.
            Assert.False(CoreHotFix.UI.Has<PetInteractionPanel>());
        }

        [Fact]
        public void TheDogIsWalkedInTheParkOnceAYear()
        {
            var pet = OpenPetHome(0);
            // Walk leads to the park's pet square, where the corgi is chosen.
            m_Player.Run("click " + Home + "PetModelArea/PetRaw/Walk", "click " + Park + "ConstantBtnRoot/PetsSquare",
                "click ParkPanel/ChoosePetWindow/ChoosePetRoot/PetScroll/Viewport/Content/RelaPetItem(Clone)",
                "click ParkPanel/ChoosePetWindow/ChoosePetRoot/ConfirmChoosePet");
            Assert.Contains("旺财", m_Player.Shown("Dialog/Text0"));
            // Favour goes from 50 to 52.
            Assert.Equal(52, pet.Favorbility.Value);
            m_Player.Run("click Dialog/Close", "click " + Park + "ConstantBtnRoot/PetsSquare");
            // A second walk in the same year gives AllPetsWalked.
            Assert.Equal(CoreMain.Loc.GS("[ParkPanel.AllPetsWalked]"), m_Player.Shown("Dialog/Text0"));
        }

        [Fact]
        public void TheParkOffersAChatAFriendAndExerciseOnceAYear()
        {
            // Picks a life in a city whose activities include the park.
            m_Player = PlayerSteps.EnterNewLife(18, 0, p => p.CurrentCityDefinition.AviliableActivities.Contains(EnumActivitiesType.Park));
            m_Player.GoTo("公园");
            // The second exercise in the same year is refused with ExeOut.
            m_Player.Run("click " + Park + "ConstantBtnRoot/ExerciseRoad", "click Dialog/Close", "click " + Park + "ConstantBtnRoot/ExerciseRoad");
            Assert.Equal(CoreMain.Loc.GS("[ParkPanel.ExeOut]"), m_Player.Shown("Dialog/Text0"));

            string npc = Park + "Viewport/Content/NpcButton(Clone)";
            // The first NPC button's text is the name the messages are filled with.
            string name = m_Player.Shown(npc);
            m_Player.Run("click Dialog/Close", "click " + npc, "click Dialog/Options/Option0", "click Dialog/Close", "click " + npc, "click Dialog/Options/Option0");
            // A second chat with the same NPC in the same year is refused with the
            // HadCommunicateWithForamt text.
            Assert.Equal(string.Format(CoreMain.Loc.GS("[ParkPanel.HadCommunicateWithForamt]"), name), m_Player.Shown("Dialog/Text0"));

            // The count of all players, taken before befriending.
            int friends = SecondLife.Helper.CustomHelper.FindPlayers(p => true).Count;
            m_Player.Run("click Dialog/Close", "click " + npc, "click Dialog/Options/Option1");
            if (m_Player.Shown(npc) == name)
            {
                // Refused: the ad befriends for sure.
                m_Player.Run("click Dialog/Close", "click " + npc, "click Dialog/Options/Option1");
            }
            // A befriended NPC leaves the first slot, so the button shows another name, and one
            // more player is counted.
            Assert.NotEqual(name, m_Player.Shown(npc));
            Assert.Equal(friends + 1, SecondLife.Helper.CustomHelper.FindPlayers(p => true).Count);
        }

        private const string Entry = "PetCompetitionEntrantsPanel/";

        /// <summary>
        /// The pet contest from the pets' place: refused with no pet; a pet of two that knows a move entered in the
        /// training contest for its fee (a younger one is not offered), the move performed, the intermission, the
        /// ranks applauded: a medal pays its prize, and the contest is over for the year.
        /// </summary>
        [Fact]
        public void APetIsEnteredInTheContestForItsFee()
        {
            m_Player = PlayerSteps.EnterNewLife(18, 1000, p => p.CurrentCityLevel != EnumCityLevel.Village);
            GoToPets("宠物大赛");
            // With no pet, the contest is refused.
            Assert.Equal("你还没有宠物，暂时不能去宠物大赛。", m_Player.Shown("Dialog/Text0"));
            var pet = LifePlayer.GetPet(Self, "dog", "dog-corgi", "旺财", EnumPetGender.Male, "", 2, 50, 50, 50, 50, 50, 12, 0, 0);
            // The corgi, aged two, learns train-sit; the one-year-old shiba is not offered.
            pet.PetLearnTrain("train-sit");
            LifePlayer.GetPet(Self, "dog", "dog-shiba", "花花", EnumPetGender.Female, "", 1, 50, 50, 50, 50, 50, 12, 0, 0);
            m_Player.Run("click Dialog/Close");
            m_Player.Tap("宠物大赛");
            m_Player.Run("click PetCompetitionPanel/Root/Scroll/Entrants", "wait 1", "click " + Entry + "Root/Board/Excel/PhotoRoot/ChoosePet");
            // No second row in the choice list: only the corgi can enter.
            Assert.Null(m_Player.Shown(Entry + "ChoosePetWindow/ChoosePetRoot/PetScroll/Viewport/Content/RelaPetItem(Clone)#2"));
            m_Player.Run("click " + Entry + "ChoosePetWindow/ChoosePetRoot/PetScroll/Viewport/Content/RelaPetItem(Clone)",
                "click " + Entry + "ChoosePetWindow/ChoosePetRoot/ConfirmChoosePet");
            // Confirm stays disabled until a project toggle is chosen.
            Assert.Equal("not interactable: " + Entry + "Root/Board/Confirm", m_Player.Click(Entry + "Root/Board/Confirm"));
            m_Player.Run("click " + Entry + "Root/Board/Excel/ToggleGroup/TrainProj", "wait 2", "click " + Entry + "Root/Board/Confirm", "wait 2");
            // The 500 fee is taken from 1000.
            Assert.Equal(500, Self.Money.Value);

            // Continue, perform the move, wait out the performance, take the intermission, then
            // continue to the ranks.
            m_Player.Run("click PetCompetitionProcedurePanel/TapContinue", "wait 1",
                "click PetCompetitionProcedurePanel/Game/ChooseMoveRoot/MoveAnimRoot/PetMoveRoot/Viewport/Content/PetSkillItem(Clone)/Bg", "wait 15",
                "click PetCompetitionProcedurePanel/MidRest/DialogRoot/ConfirmRest", "wait 2", "click PetCompetitionProcedurePanel/TapContinue", "wait 2");
            // Applauds at most 10 rank cards, until a dialog appears.
            for (int card = 0; card < 10 && m_Player.Shown("Dialog/Text0") == null; card++)
            {
                m_Player.Run("click PetCompetitionProcedurePanel/PublishRank/OtherRankUIRoot/Pink", "wait 2");
            }
            // The prize is whatever the cash gained above the 500 left after the fee.
            long prize = Self.Money.Value - 500;
            Assert.Contains(prize, new long[] { 0, 1000, 3000, 5000 });
            // The no-prize message appears exactly when the prize is 0.
            Assert.Equal(prize == 0, m_Player.Shown("Dialog/Text0") == "很遗憾，这次没有获奖。");
            m_Player.CloseDialogs();
            // The main screen's NextYear button shows again after the dialogs close.
            Assert.NotNull(m_Player.Shown("MainCanvasPanel/MainButtons/NextYear"));
            GoToPets("宠物大赛");
            m_Player.Run("click PetCompetitionPanel/Root/Scroll/Entrants");
            // Entering again in the same year gives HadJoinGame, filled with the contest's name.
            Assert.Equal(string.Format(CoreMain.Loc.GS("[Pet.HadJoinGame]"), CoreMain.Loc.GS("[Constant.LocStr.PetCompetition]")), m_Player.Shown("Dialog/Text0"));
        }

        [Fact]
        public void ContestEntriesRankByScoreAndTheMedalPaysTheOwner()
        {
            var pet = StartWithPet(0, true);
            // The entry built with the initializer is the one expected as IsSelf after sorting.
            var ranks = new List<PetCompetitionRankData> { new PetCompetitionRankData(70, 1, "打滚"), new PetCompetitionRankData { Score = 95 },
                new PetCompetitionRankData(80, 2, "跳圈") };
            // Loads the resources of the 70-score entry, so its Cam is expected to be set after
            // sorting.
            ranks[0].LoadResources(Vector3.zero, pet.PetSpecies);
            // Sorting orders the entries by score, highest first: 95, 80, 70.
            ranks.Sort();
            Assert.Equal(new[] { 95, 80, 70 }, ranks.ConvertAll(o => o.Score));
            Assert.True(ranks[0].IsSelf && !ranks[2].IsSelf && ranks[2].Cam != null);
            // Medal value 3 is Copper.
            Assert.Equal(EnumGameMedal.Copper, (EnumGameMedal)3);

            // A silver medal with 5 pays 3000, taking the cash from 0 to 3000 and mood from 50 to
            // 61.
            Assert.Equal(3000, pet.PetGetMedal(EnumGameMedal.Silver, 5));
            Assert.Equal((3000L, 61), (Self.Money.Value, pet.Mood.Value));

            var chat = DatabaseSet.GetDatabase<PetDatabase>().GetRandomChatList(pet);
            var right = DatabaseSet.GetDatabase<PetDatabase>().FindSpecies("dog").ChatTopics.ConvertAll(o => string.Format(o.RightAnswer, "旺财"));
            // chat.Value indexes the right answer among the three topics, matching one of the
            // species' answers filled with 旺财.
            Assert.Contains(chat.Key[chat.Value], right);
            Assert.Equal(3, chat.Key.Count);
        }

        [Fact]
        public void ADressIsBoughtOnceAndItsDialogCloses()
        {
            OpenPetHome(1000);
            m_Player.Run("click " + Home + "PetModelArea/DressUp", "click PetInteractionPanel/DressUpWindow/DressUpRoot/DressUpToggleRoot/DressUpShop");
            Item("DressUpWindow/DressUpRoot/PetDressUpRoot", 1);
            m_Player.Run("click Dialog/Options/Option0");
            // After buying, no dialog is left on screen.
            Assert.False(m_Player.Shows("Dialog/"));
            // Exactly one dress is held.
            Assert.Single(Self.GetMyPetInteractItems(EnumPetItem.PetDressUp));
        }

        [Fact]
        public void TheDogBoughtIsToldAsBought()
        {
            m_Player = PlayerSteps.EnterNewLife(18, 20000);
            GoToPetList("AddPetItem(Clone)");
            m_Player.Run("click " + Market + "ToggleGroup/Dogs", "click " + Market + "PetsScroll/Viewport/Content/RelaPetItem(Clone)#4",
                "click " + Market + "PetsScroll/PetInfoRoot/GetPet");
            var pet = Assert.Single(Self.HoldPets);
            // The message gives the price through MoneyFormat and the breed's name.
            Assert.Equal($"我花费{SecondLife.Helper.CustomHelper.MoneyFormat(pet.BuyPrice)}元买了一只{pet.GetBreedData().Name}。", m_Player.Shown("Dialog/Text0"));
        }

        [Fact]
        public void TwoOwnPetsOfBreedingAgeHaveTheirOwnLitterWithTheYear()
        {
            StartWithPet(0);
            // Both have a cold: a pet already ill falls ill with nothing else this year.
            LifePlayer.GetPet(Self, "dog", "dog-shiba", "花花", EnumPetGender.Female, "", 3, 50, 50, 50, 50, 50, 12, 0, 0).Sicks.Add("sick-cold");
            // The new year tells its events one dialog at a time.
            m_Player.Run("click MainCanvasPanel/MainButtons/NextYear", "wait 3");
            bool told = false;
            // Closes each dialog, noting whether any of them tells of the litter.
            while (m_Player.Shown("Dialog/Close") != null)
            {
                told |= m_Player.Shows("花花和旺财生下了");
                m_Player.Run("click Dialog/Close", "wait 1");
            }
            Assert.True(told);
            m_Player.Run("click MainCanvasPanel/MainButtons/Relationship", "wait 1", "click RelationshipPanel/Root/ToggleGroup/Pets", "wait 1");
            // The young one's name shows on the third pet row.
            Assert.Contains(Self.HoldPets[2].Name, m_Player.Shown("RelationshipPanel/Root/PetsScroll/Viewport/Content/RelaPetItem(Clone)#3"));
        }

        /// <summary>A healthy pet falls ill in one of the years turned from the main screen: the illness is told, and the year turns whole.</summary>
        [Fact]
        public void APetThatFallsIllIsToldOfAndTheYearTurnsWhole()
        {
            var pet = StartWithPet(0);
            pet.Sicks.Clear();
            string told = null;
            // Turns years until an illness appears, failing after 60.
            for (int year = 0; pet.Sicks.Count == 0; year++)
            {
                Assert.True(year < 60, "never fell ill");
                // Resets both ages each year, so neither the pet nor the owner ages out of the
                // conditions.
                pet.Age.Value = 2;
                Self.Age.Value = 30;
                m_Player.Run("click MainCanvasPanel/MainButtons/NextYear", "wait 2");
                while (m_Player.Shown("Dialog/Close") != null)
                {
                    // Keeps the last dialog that tells of the pet's illness, closing every dialog.
                    told = m_Player.Shown("Dialog/Text0").StartsWith("旺财生病了") ? m_Player.Shown("Dialog/Text0") : told;
                    m_Player.Run("click Dialog/Close");
                }
            }
            Assert.Equal($"旺财生病了，得了{pet.GetIhaveSicks()[0].Name}。", told);
            // Relationship answers "ok": the year turned whole and the main screen is back.
            Assert.Equal("ok", m_Player.Click("MainCanvasPanel/MainButtons/Relationship"));
        }
    }
}
