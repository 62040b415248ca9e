using System;
using System.IO;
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

namespace HotFix.Tests
{
    /// <summary>
    /// The pets, played from their panels: the market, the hospital and the grooming shop; and the rules they rest
    /// on (the pets' year, the save).
    /// </summary>
    public class PetsTests
    {
        private const string Market = "PetMarketPanel/Root/";

        private const string Hospital = "PetHospitalPanel/CheckHealth/Bottom/Btns/";

        private const string Grooming = "PetGroomingPanel/ChooseProject/";

        private readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid());

        private GamePlayer m_Player;

        private static LifePlayer Self => LifePlayer.SelfPlayer;

        /// <summary>A new life with cash and a two-year-old corgi that has a cold.</summary>
        private LifePlayer.PetData StartWithPet(long cash)
        {
            m_Player = GamePlayer.Start(m_SaveDir);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            Self.MoneyModifyEvent(cash);
            var pet = LifePlayer.GetPet(Self, "dog", "dog-corgi", "旺财", EnumPetGender.Male, "", 2, 50, 50, 50, 50, 50, 12, 0, 0);
            pet.Sicks.Add("sick-cold");
            return pet;
        }

        private void Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                Assert.Equal("ok", m_Player.Execute(line));
            }
        }

        private string Shown(string path)
        {
            var line = m_Player.Screen().Find(l => l.StartsWith(path + " ["));
            return line?.Substring(line.IndexOf("] ", StringComparison.Ordinal) + 2);
        }

        [Fact]
        public void AMarketDogIsBoughtForItsPriceAndRefusedWithoutTheCash()
        {
            m_Player = GamePlayer.Start(m_SaveDir);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            CoreHotFix.UI.Open<PetMarketPanel>();
            Run("click " + Market + "ToggleGroup/Dogs", "click " + Market + "PetsScroll/Viewport/Content/RelaPetItem(Clone)#4",
                "click " + Market + "PetsScroll/PetInfoRoot/GetPet");
            Assert.Equal(CoreMain.Loc.GS("[PetInteractionPanel.MoneyNotEnough]"), Shown("Dialog/Text0"));
            Assert.Empty(Self.HoldPets);

            Self.MoneyModifyEvent(20000);
            Run("click Dialog/Close", "click " + Market + "PetsScroll/PetInfoRoot/GetPet");
            var pet = Assert.Single(Self.HoldPets);
            Assert.Equal(20000 - pet.BuyPrice, Self.Money.Value);
            Assert.True(pet.BuyPrice >= 3000);
            Assert.Contains(pet.GetBreedData().Name, Shown("Dialog/Text0"));
            Assert.False(CoreHotFix.UI.Has<PetMarketPanel>());

            // The pet bought is gone from this year's market.
            CoreHotFix.UI.Open<PetMarketPanel>();
            Run("wait 1", "click " + Market + "ToggleGroup/Cats", "click " + Market + "ToggleGroup/Dogs");
            Assert.Null(Shown(Market + "PetsScroll/Viewport/Content/RelaPetItem(Clone)#6"));
        }

        [Fact]
        public void TheHospitalCuresVaccinatesAndSterilizesForTheYearsPrices()
        {
            var pet = StartWithPet(100);
            CoreHotFix.UI.Open<PetHospitalPanel>();
            Run("click PetHospitalPanel/Root/PetsScroll/Viewport/Content/ChoosePetItem(Clone)", "click " + Hospital + "Diagnosis",
                "click Dialog/Options/Option0");
            Assert.Equal(CoreMain.Loc.GS("[Pet.PetLackOfMoney]"), Shown("Dialog/Text0"));
            Assert.Single(pet.Sicks);

            Self.MoneyModifyEvent(10000);
            Run("click Dialog/Close", "click " + Hospital + "Diagnosis", "click Dialog/Options/Option0");
            Assert.Empty(pet.Sicks);
            Assert.Equal("66", Shown("PetHospitalPanel/CheckHealth/Bottom/Property/PetHealth"));
            Run("click " + Hospital + "Diagnosis");
            Assert.Equal(string.Format(CoreMain.Loc.GS("[Pet.NoSick]"), "旺财"), Shown("Dialog/Text0"));

            long cash = Self.Money.Value;
            Run("click Dialog/Close", "click " + Hospital + "Vaccination", "click Dialog/Options/Option0",
                "click " + Hospital + "Sterilization", "click Dialog/Options/Option0");
            Assert.Single(pet.VaccineDic);
            Assert.True(pet.Sterilization);
            Assert.True(Self.Money.Value < cash - 550);
            Run("click " + Hospital + "Sterilization");
            Assert.Equal(CoreMain.Loc.GS("[Pet.PetSterilization]"), Shown("Dialog/Text0"));
        }

        [Fact]
        public void GroomingIsPaidOnceAYearAndBeautifiesThePet()
        {
            var pet = StartWithPet(10000);
            CoreHotFix.UI.Open<PetGroomingPanel>();
            Run("click PetGroomingPanel/Root/PetsScroll/Viewport/Content/ChoosePetItem(Clone)");
            Assert.Equal("not interactable: " + Grooming + "btnDefine", m_Player.Click(Grooming + "btnDefine"));
            Run("click " + Grooming + "ProjectRoot/ProjectScroll/Viewport/Content/PetGroomingItem(Clone)#2", "click " + Grooming + "btnDefine",
                "click Dialog/Options/Option0");
            Assert.Equal(58, pet.Looks.Value);
            Assert.InRange(10000 - Self.Money.Value, 150, 300);

            Run("click PetGroomingPanel/Root/PetsScroll/Viewport/Content/ChoosePetItem(Clone)");
            Assert.Equal(CoreMain.Loc.GS("[Pet.AlreadyGroming]"), Shown("Dialog/Text0"));
        }

        [Fact]
        public void PetsAgeFallIllAndDieWithTheYearsAndAllOfItSurvivesTheSave()
        {
            var pet = StartWithPet(0);
            pet.VaccineDic["vaccine-dog"] = 2;
            for (int year = 0; year < 8; year++)
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            }
            Assert.Equal(10, pet.Age.Value);
            Assert.True(pet.Health.Value <= 50 - 8 * 5);
            Assert.DoesNotContain("sick-parvo", pet.Sicks);
            Assert.Equal(LifePlayer.MaxPetNum - 1, Self.CalLeftPetLitterNum());

            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            Assert.True(pet.isDead);
            Assert.False(Self.CheckHaveAlivePet());

            string json = Newtonsoft.Json.JsonConvert.SerializeObject(Self.HoldPets);
            App.Make<IRepository>().Flush();
            GamePlayer.Start(m_SaveDir);
            var init = App.Make<Main>().InitSystems();
            m_Player?.Wait(0.1f);
            Assert.Equal(UniTaskStatus.Succeeded, init.Status);
            Assert.Equal(json, Newtonsoft.Json.JsonConvert.SerializeObject(Self.HoldPets));
        }
    }
}
