using System.Collections.Generic;
using System.Runtime.Serialization;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifePet;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime;

namespace SecondLife.Data
{
    public partial class LifePlayer
    {
        /// <summary>
        /// 宠物数据
        /// A pet of a player: its species and breed, name, sex, age and years of life, attributes (favour towards its
        /// owner, mood, health, IQ, looks), illnesses, vaccines, sterilization, the dress it wears, the skills it has
        /// learnt, its parents and what it wishes for this year. Each attribute's change is raised on the event
        /// dispatcher as Constant.UIMsg.Pet…ChangeFormat (owner's ID, pet's ID) with the pet as sender.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class PetData
        {
            private const int AttributeMax = 100;

            private const int AgeMax = 100;

            /// <summary>The pet's number among its owner's pets.</summary>
            [JsonProperty]
            public int Id { get; internal set; }

            [JsonProperty]
            public int OwnerId { get; internal set; }

            /// <summary>The GUID of the market pet it was bought or adopted as; empty for one born at home.</summary>
            [JsonProperty]
            public string MarketId { get; internal set; }

            [JsonProperty]
            public string Name { get; internal set; }

            [JsonProperty]
            public EnumPetGender Gender { get; internal set; }

            [JsonProperty]
            public string SpeciesId { get; internal set; }

            [JsonProperty]
            public string BreedId { get; internal set; }

            [JsonProperty]
            public IntField Age { get; private set; } = new IntField(0, 0, AgeMax);

            [JsonProperty]
            public IntField Favorbility { get; private set; } = new IntField(0, 0, AttributeMax);

            [JsonProperty]
            public IntField Mood { get; private set; } = new IntField(0, 0, AttributeMax);

            [JsonProperty]
            public IntField Health { get; private set; } = new IntField(0, 0, AttributeMax);

            [JsonProperty]
            public IntField IQ { get; private set; } = new IntField(0, 0, AttributeMax);

            [JsonProperty]
            public IntField Looks { get; private set; } = new IntField(0, 0, AttributeMax);

            /// <summary>The age the pet dies at.</summary>
            [JsonProperty]
            public int Lifetime { get; internal set; }

            /// <summary>What the pet cost its owner.</summary>
            [JsonProperty]
            public int BuyPrice { get; internal set; }

            [JsonProperty]
            public bool isDead { get; internal set; }

            [JsonProperty]
            public bool Sterilization { get; internal set; }

            /// <summary>The vaccines the pet has had, by the vaccine's GUID, with its age then.</summary>
            [JsonProperty]
            public Dictionary<string, int> VaccineDic { get; private set; } = new Dictionary<string, int>();

            /// <summary>The GUIDs of the illnesses the pet has.</summary>
            [JsonProperty]
            public List<string> Sicks { get; private set; } = new List<string>();

            /// <summary>The dress the pet wears; null for none.</summary>
            [JsonProperty]
            public PetDress CurDress { get; internal set; }

            [JsonProperty]
            public List<PetTrainData> TrainDatas { get; private set; } = new List<PetTrainData>();

            [JsonProperty]
            public int FatherOwnerId { get; internal set; }

            [JsonProperty]
            public int FatherPetId { get; internal set; }

            [JsonProperty]
            public int MotherOwnerId { get; internal set; }

            [JsonProperty]
            public int MotherPetId { get; internal set; }

            [JsonProperty]
            private EnumPetWill m_Will;

            [JsonProperty]
            private string m_WillItemGuid;

            public PetData()
            {
                BindFieldMessages();
            }

            /// <summary>The key of the pet's model and of its yearly behaviours: owner's ID and pet's ID.</summary>
            public string GetPetModelKey()
            {
                return OwnerId + "_" + Id;
            }

            /// <summary>The name with the owner's family name before it.</summary>
            public string GetFullName()
            {
                var owner = Find(OwnerId);
                return owner == null ? Name : owner.LastName + Name;
            }

            public PetSpecies GetSpeciesData()
            {
                return DatabaseSet.GetDatabase<PetDatabase>().FindSpecies(SpeciesId);
            }

            public PetBreed GetBreedData()
            {
                return DatabaseSet.GetDatabase<PetDatabase>().FindPetBreed(SpeciesId, BreedId);
            }

            /// <summary>The name with the breed and age, for lists.</summary>
            public string GetDesc()
            {
                return string.Format(CoreMain.Loc.GS("[Pet.DescFormat]"), Name, GetBreedData().Name, Age.Value);
            }

            /// <summary>The age and the breed.</summary>
            public string GetAgeBreedDesc()
            {
                return string.Format(CoreMain.Loc.GS("[Pet.AgeBreedFormat]"), Age.Value, GetBreedData().Name);
            }

            /// <summary>The talent kind of the pet's breed.</summary>
            public EnumPetCompatibility GetCompatibility()
            {
                return GetBreedData().Compatibility;
            }

            public List<PetSick> GetIhaveSicks()
            {
                var database = DatabaseSet.GetDatabase<PetSickDatabase>();
                return Sicks.ConvertAll(database.FindSick);
            }

            /// <summary>True when the pet wishes for something this year.</summary>
            public bool CheckWill()
            {
                return !isDead && m_Will != EnumPetWill.None;
            }

            public EnumPetWill GetWillType()
            {
                return m_Will;
            }

            /// <summary>The GUID of the toy or dress the pet wishes for.</summary>
            public string GetWillItemGuid()
            {
                return m_WillItemGuid;
            }

            /// <summary>The pet learns the skill, with no practice yet; saved as an event.</summary>
            public void PetLearnTrain(string trainGuid)
            {
                if (TrainDatas.Exists(o => o.PetTrainConfigGUID == trainGuid))
                {
                    return;
                }
                TrainDatas.Add(new PetTrainData { PetTrainConfigGUID = trainGuid });
                SavePetEvent(OwnerId, "LearnTrain", Id, 0);
            }

            public List<PetTrainData> GetAllTrainData()
            {
                return TrainDatas;
            }

            /// <summary>The attribute of this name (Age, Favorbility, Mood, Health, IQ, Looks); null for none.</summary>
            internal IntField GetIntField(string name)
            {
                var property = typeof(PetData).GetProperty(name);
                return property?.PropertyType == typeof(IntField) ? (IntField)property.GetValue(this) : null;
            }

            /// <summary>Sets what the pet wishes for: a toy or dress of this GUID, or nothing.</summary>
            internal void SetWill(EnumPetWill will, string itemGuid)
            {
                m_Will = will;
                m_WillItemGuid = itemGuid;
            }

            /// <summary>A wish is granted: the pet likes its owner more and wishes for nothing more this year.</summary>
            internal void FulfilWill(EnumPetWill will, string itemGuid)
            {
                if (m_Will == will && m_WillItemGuid == itemGuid)
                {
                    Favorbility.Value += 5;
                    Mood.Value += 5;
                    SetWill(EnumPetWill.None, null);
                }
            }

            private void BindFieldMessages()
            {
                Bind(Age, Constant.UIMsg.PetAgeChangeFormat);
                Bind(Favorbility, Constant.UIMsg.PetFavorbilityChangeFormat);
                Bind(Mood, Constant.UIMsg.PetMoodChangeFormat);
                Bind(Health, Constant.UIMsg.PetHealthChangeFormat);
                Bind(IQ, Constant.UIMsg.PetIQChangeFormat);
                Bind(Looks, Constant.UIMsg.PetLooksChangeFormat);
            }

            private void Bind(IntField field, string format)
            {
                field.UIMsgAction = change => string.Format(format, OwnerId, Id).LifeEventDispatcherRaiseEvent(this);
            }

            [OnDeserialized]
            private void OnDeserialized(StreamingContext context)
            {
                BindFieldMessages();
            }
        }
    }
}
