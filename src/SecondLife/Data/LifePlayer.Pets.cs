using System.Collections.Generic;
using System.Linq;
using CatLib;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Evnets;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifePet;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;

namespace SecondLife.Data
{
    /// <summary>
    /// The player's pets and the toys and dresses kept for them: getting, feeding, playing, dressing, training,
    /// walking, grooming and doctoring pets, each paid from the cash and saved as an event; and their year.
    /// </summary>
    public partial class LifePlayer
    {
        /// <summary>The most living pets a player keeps.</summary>
        public const int MaxPetNum = 6;

        /// <summary>The chance in percent that a healthy pet falls ill in a year.</summary>
        private const int PetSickChance = 15;

        [JsonProperty]
        private List<PetInteractItem> m_PetInteractItems = new List<PetInteractItem>();

        [JsonProperty]
        private int m_LastPetId;

        /// <summary>The pets of the player, the dead ones too.</summary>
        [JsonProperty]
        public List<PetData> HoldPets { get; private set; } = new List<PetData>();

        /// <summary>How many more living pets the player can keep.</summary>
        public int CalLeftPetLitterNum()
        {
            return MaxPetNum - HoldPets.Count(o => !o.isDead);
        }

        public bool CheckHaveAlivePet()
        {
            return HoldPets.Exists(o => !o.isDead);
        }

        /// <summary>The living dogs of the player: the pets that can be walked.</summary>
        public List<PetData> GetCanWalkPets()
        {
            return HoldPets.FindAll(o => !o.isDead && o.GetSpeciesData().Name == "狗");
        }

        /// <summary>
        /// The player gets a pet (bought, adopted or born at home) for price from the cash; intimacy is added to its
        /// favour. Born pets name their parents by owner and ID.
        /// </summary>
        public static PetData GetPet(LifePlayer player, string speciesId, string breedId, string name, EnumPetGender gender,
            string marketId, int age, int favorbility, int mood, int iq, int health, int looks, int lifetime, int price,
            int intimacy, int fatherOwnerId = 0, int fatherPetId = 0, int motherOwnerId = 0, int motherPetId = 0)
        {
            var pet = new PetData
            {
                Id = ++player.m_LastPetId,
                OwnerId = player.ID,
                MarketId = marketId,
                Name = name,
                Gender = gender,
                SpeciesId = speciesId,
                BreedId = breedId,
                Lifetime = lifetime,
                BuyPrice = price,
                FatherOwnerId = fatherOwnerId,
                FatherPetId = fatherPetId,
                MotherOwnerId = motherOwnerId,
                MotherPetId = motherPetId,
            };
            pet.Age.Value = age;
            pet.Favorbility.Value = favorbility + intimacy;
            pet.Mood.Value = mood;
            pet.IQ.Value = iq;
            pet.Health.Value = health;
            pet.Looks.Value = looks;
            player.HoldPets.Add(pet);
            player.Money.Value -= price;
            SavePetEvent(player.ID, "GetPet", pet.Id, -price);
            RaiseHoldPetsChange(player);
            return pet;
        }

        /// <summary>The pet leaves the player for good.</summary>
        public static void AbandonPet(LifePlayer player, PetData pet)
        {
            player.HoldPets.Remove(pet);
            SavePetEvent(player.ID, "AbandonPet", pet.Id, 0);
            RaiseHoldPetsChange(player);
        }

        /// <summary>The player feeds the pet the food, paying price: the food's favour, mood and health go to the pet.</summary>
        public static void FeedPet(LifePlayer player, PetData pet, PetFood food, int price)
        {
            player.Money.Value -= price;
            pet.Favorbility.Value += food.FavorChange;
            pet.Mood.Value += food.MoodChange;
            pet.Health.Value += food.HealthChange;
            SavePetEvent(player.ID, "FeedPet", pet.Id, -price);
        }

        public static void ChangePetName(LifePlayer player, PetData pet, string name)
        {
            pet.Name = name;
            SavePetEvent(player.ID, "ChangePetName", pet.Id, 0);
            CoreHotFix.UI.SendUIMessage(string.Format(Constant.UIMsg.PetNameChangeFormat, pet.OwnerId, pet.Id), pet);
        }

        /// <summary>
        /// Counts what was done with the pet this year; the first three pats of a year make it like its owner a
        /// little more.
        /// </summary>
        public static void RecordPetBehavior(PetData pet, EnumPetBehavior behavior)
        {
            string key = "PetBehavior_" + pet.GetPetModelKey() + "_" + behavior;
            Life.CurrentLife.TriggerBehavior(key);
            if (behavior == EnumPetBehavior.Click && Life.CurrentLife.GetTriggerBehaviorCount(key) <= 3)
            {
                pet.Favorbility.Value++;
                SavePetEvent(pet.OwnerId, "Click", pet.Id, 0);
            }
        }

        /// <summary>
        /// A lesson of the skill: the chance is half the pet's IQ and 30 more, 20 more again when the skill is of
        /// the pet's talent; a good lesson adds 10 to 20 to the pet's proficiency, a poor one 2 to 5. The outcome is
        /// raised as Constant.UIMsg.PetTrainFailFormat with true for a good lesson.
        /// </summary>
        public static void TrainPet(PetData pet, string trainGuid)
        {
            var data = pet.TrainDatas.Find(o => o.PetTrainConfigGUID == trainGuid);
            var random = App.Make<IFixedRandom>();
            int chance = pet.IQ.Value / 2 + 30 + (data.GetPetTrainConfig().EnumPetCompatibility == pet.GetCompatibility() ? 20 : 0);
            bool success = CustomHelper.SatisfyProbility(chance);
            data.Proficiency = System.Math.Min(100, data.Proficiency + (success ? random.Range(10, 20, true) : random.Range(2, 5, true)));
            pet.Mood.Value -= 2;
            SavePetEvent(pet.OwnerId, "TrainPet", pet.Id, 0);
            string.Format(Constant.UIMsg.PetTrainFailFormat, pet.GetPetModelKey()).LifeEventDispatcherRaiseEvent(success);
        }

        /// <summary>A walk in the park: the pet's mood and health rise and it likes its owner more.</summary>
        public static void WalkPet(LifePlayer owner, PetData pet)
        {
            var random = App.Make<IFixedRandom>();
            pet.Mood.Value += random.Range(3, 6, true);
            pet.Health.Value += random.Range(1, 3, true);
            pet.Favorbility.Value += 2;
            SavePetEvent(owner.ID, "WalkPet", pet.Id, 0);
        }

        /// <summary>Grooms the pet with the project for price; false when the cash is short.</summary>
        public static bool PetHadGrooming(LifePlayer player, int price, int petId, PetGrooming grooming, PetGroomingProject project)
        {
            var pet = player.HoldPets.Find(o => o.Id == petId);
            if (pet == null || player.Money.Value < price)
            {
                return false;
            }
            player.Money.Value -= price;
            pet.Looks.Value += project.LooksChange;
            pet.Mood.Value += project.MoodChange;
            SavePetEvent(player.ID, "Grooming", petId, -price);
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Pet.GroomingFormat]"), pet.Name, grooming.Name, project.Name));
            return true;
        }

        /// <summary>Cures the pet of the illness for price: it is well of it and a third of the way back to full health.</summary>
        public static bool CurePetSick(LifePlayer player, int price, int petId, string sickGuid)
        {
            var pet = player.HoldPets.Find(o => o.Id == petId);
            if (pet == null || !pet.Sicks.Contains(sickGuid) || player.Money.Value < price)
            {
                return false;
            }
            player.Money.Value -= price;
            pet.Sicks.Remove(sickGuid);
            pet.Health.Value += (pet.Health.Max - pet.Health.Value) / 3;
            SavePetEvent(player.ID, "CureSick", petId, -price);
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Pet.CureSickFormat]"), pet.Name,
                DatabaseSet.GetDatabase<PetSickDatabase>().FindSick(sickGuid).Name));
            return true;
        }

        /// <summary>Gives the pet the vaccine for price; false when the cash is short or it had it.</summary>
        public static bool PetInjectVaccine(LifePlayer player, int price, int petId, string vaccineGuid)
        {
            var pet = player.HoldPets.Find(o => o.Id == petId);
            if (pet == null || pet.VaccineDic.ContainsKey(vaccineGuid) || player.Money.Value < price)
            {
                return false;
            }
            player.Money.Value -= price;
            pet.VaccineDic[vaccineGuid] = pet.Age.Value;
            SavePetEvent(player.ID, "Vaccine", petId, -price);
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Pet.VaccineFormat]"), pet.Name,
                DatabaseSet.GetDatabase<PetVaccineDatabase>().FindVaccine(vaccineGuid).Name));
            return true;
        }

        /// <summary>Sterilizes the pet for price; false when the cash is short or it is already.</summary>
        public static bool PetSterilize(LifePlayer player, int price, int petId)
        {
            var pet = player.HoldPets.Find(o => o.Id == petId);
            if (pet == null || pet.Sterilization || player.Money.Value < price)
            {
                return false;
            }
            player.Money.Value -= price;
            pet.Sterilization = true;
            SavePetEvent(player.ID, "Sterilize", petId, -price);
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Pet.SterilizeFormat]"), pet.Name));
            return true;
        }

        /// <summary>The toys or the dresses the player keeps.</summary>
        public List<PetInteractItem> GetMyPetInteractItems(EnumPetItem type)
        {
            return m_PetInteractItems.FindAll(o => o.ItemType == type);
        }

        /// <summary>Buys a toy or a dress for price into the bag; a toy lasts its table's number of games.</summary>
        public void GetPetInteractItem(string guid, EnumPetItem type, int price)
        {
            int durability = type == EnumPetItem.Play ? DatabaseSet.GetDatabase<PetInteractionDatabase>().FindPetInteraction(guid).Durability : 0;
            m_PetInteractItems.Add(new PetInteractItem { ItemGUID = guid, ItemType = type, Durability = durability });
            Money.Value -= price;
            SavePetEvent(ID, "Get" + type, 0, -price);
            RaisePetInteractItemChange(type);
        }

        /// <summary>
        /// Uses a kept toy or dress on the pet. A game with a toy brings the toy's favour and mood and uses it up by
        /// one game: true when it is worn out and gone. A dress is taken off any pet of the family that wears it and
        /// put on this one, which pleases it. A wish for the thing is granted.
        /// </summary>
        public bool UsePetInteractItem(string guid, EnumPetItem type, PetData pet)
        {
            var item = m_PetInteractItems.Find(o => o.ItemGUID == guid && o.ItemType == type);
            if (item == null)
            {
                return false;
            }
            bool destroy = false;
            if (type == EnumPetItem.Play)
            {
                var toy = DatabaseSet.GetDatabase<PetInteractionDatabase>().FindPetInteraction(guid);
                pet.Favorbility.Value += toy.FavorChange;
                pet.Mood.Value += toy.MoodChange;
                pet.FulfilWill(EnumPetWill.PlayInteractItem, guid);
                destroy = --item.Durability <= 0;
                if (destroy)
                {
                    m_PetInteractItems.Remove(item);
                }
            }
            else
            {
                var family = new List<LifePlayer> { this, Father, Mother };
                foreach (var other in family.Where(o => o != null).SelectMany(o => o.HoldPets))
                {
                    if (other.CurDress?.Guid == guid)
                    {
                        other.CurDress = null;
                    }
                }
                pet.CurDress = new PetDress { Guid = guid };
                pet.Mood.Value += 2;
                pet.FulfilWill(EnumPetWill.CanChangeDress, guid);
            }
            SavePetEvent(ID, "Use" + type, pet.Id, 0);
            if (destroy)
            {
                RaisePetInteractItemChange(type);
            }
            return destroy;
        }

        /// <summary>
        /// The pets' year: each living pet is a year older and dies past its years of life or with no health left;
        /// an illness takes its health, a healthy pet may fall ill with one it has no vaccine against, and it wishes
        /// anew for a toy or a dress of its species, or for nothing.
        /// </summary>
        internal void PetsNextYear(IFixedRandom random)
        {
            var sickDatabase = DatabaseSet.GetDatabase<PetSickDatabase>();
            var vaccineDatabase = DatabaseSet.GetDatabase<PetVaccineDatabase>();
            foreach (var pet in HoldPets.Where(o => !o.isDead))
            {
                pet.Age.Value++;
                foreach (var sick in pet.GetIhaveSicks())
                {
                    pet.Health.Value -= sick.HealthChange;
                }
                if (pet.Age.Value > pet.Lifetime || pet.Health.Value <= 0)
                {
                    pet.isDead = true;
                    Constant.UIMsg.PetDeadMsg.LifeEventDispatcherRaiseEvent(pet);
                    continue;
                }
                var prevented = pet.VaccineDic.Keys.Select(o => vaccineDatabase.FindVaccine(o)?.PreventSick).ToList();
                var catchable = sickDatabase.Tables.FindAll(o => o.SuitableSpecies.Contains(pet.SpeciesId) && !prevented.Contains(o.GUID));
                if (pet.Sicks.Count == 0 && catchable.Count > 0 && random.Range(0, 100) < PetSickChance)
                {
                    pet.Sicks.Add(catchable.GetRandomElement(random).GUID);
                    Constant.UIMsg.PetGetSickTip.LifeEventDispatcherRaiseEvent(pet);
                }
                RollPetWill(pet, random);
            }
        }

        private static void RollPetWill(PetData pet, IFixedRandom random)
        {
            int roll = random.Range(0, 100);
            var toys = DatabaseSet.GetDatabase<PetInteractionDatabase>().Tables.FindAll(o => o.SuitableSpecies.Contains(pet.SpeciesId));
            var dresses = DatabaseSet.GetDatabase<PetDressUpDatabase>().Tables.FindAll(o => o.SuitableSpecies.Contains(pet.SpeciesId));
            if (roll < 30 && toys.Count > 0)
            {
                pet.SetWill(EnumPetWill.PlayInteractItem, toys.GetRandomElement(random).GUID);
            }
            else if (roll < 50 && dresses.Count > 0)
            {
                pet.SetWill(EnumPetWill.CanChangeDress, dresses.GetRandomElement(random).GUID);
            }
            else
            {
                pet.SetWill(EnumPetWill.None, null);
            }
        }

        private void RaisePetInteractItemChange(EnumPetItem type)
        {
            string.Format(Constant.UIMsg.PetInteractItemChangeFormat, ID, type).LifeEventDispatcherRaiseEvent(this);
        }

        private static void RaiseHoldPetsChange(LifePlayer player)
        {
            string.Format(Constant.UIMsg.HoldPetsChangeFormat, player.ID).LifeEventDispatcherRaiseEvent(player);
        }

        private static void SavePetEvent(int playerId, string action, int petId, long money)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventPet>(playerId);
            ev.FillData(action, petId, money);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }
    }
}
