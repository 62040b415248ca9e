using System.Collections.Generic;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeRealtionship;
using SecondLife.Helper;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeStarCareer;
using UnityEngine;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 描述数据库
    /// The game's descriptive texts (table Data/DescriptionDatabase.json).
    /// </summary>
    public class DescriptionDatabase
    {
        /// <summary>The lines of which one is shown while a new life begins.</summary>
        public List<string> StartNewLifeDescList = new List<string>();

        /// <summary>The unit each type of item is counted in (个, 本, 盒 …).</summary>
        public Dictionary<EnumItemType, string> ItemUnit = new Dictionary<EnumItemType, string>();

        /// <summary>The texts of the star's schedule board's places; a text may take the company's name as {0}.</summary>
        public List<SchedulePlaceDes> schedulePlaceDes = new List<SchedulePlaceDes>();

        /// <summary>The texts that explain the working screens.</summary>
        public CareerDesc CareerDescConfig = new CareerDesc();

        /// <summary>The texts of the interactions with a relative not tied to an appellation.</summary>
        public RelationshipInteractionDescription RelationshipInteraction = new RelationshipInteractionDescription();

        /// <summary>The texts of getting closer (联系感情), of playing together and of chatting, by appellation and age.</summary>
        public List<RelationshipActionDescription> CloseDescList = new List<RelationshipActionDescription>();

        public List<RelationshipActionDescription> PlayDescList = new List<RelationshipActionDescription>();

        public List<RelationshipActionDescription> ChatDescList = new List<RelationshipActionDescription>();

        /// <summary>The words of mourning a dead relative ({0} their appellation).</summary>
        public List<string> MournDescList = new List<string>();

        /// <summary>The words of a relative who gives no money.</summary>
        public List<RequestMoneyFailedDescription> RequestMoneyFailed = new List<RequestMoneyFailedDescription>();

        /// <summary>The quarrels of a chat under the talent 针锋相对.</summary>
        public List<string> ZhenFengArgueDescList = new List<string>();

        /// <summary>How a child flatters a parent of the gender when asking for pocket money.</summary>
        public Dictionary<EnumGender, List<string>> GiveMoneyDes = new Dictionary<EnumGender, List<string>>();

        /// <summary>The texts of the pets' doings.</summary>
        public PetDesc PetDescConfig = new PetDesc();

        /// <summary>The chats with a stranger in the park, by the stranger's age ({0} the stranger's name, {1} he or she).</summary>
        public List<AgeRangeDesc> ParkChatDescList = new List<AgeRangeDesc>();

        /// <summary>How a rise (or a fall) of an attribute feels, by the attribute's name.</summary>
        public List<PropertyChangeDesc> PropertyChangeDescList = new List<PropertyChangeDesc>();

        /// <summary>A chat in the park with a stranger of this age, drawn at random.</summary>
        public string GetParkRandomChatDesc(int age)
        {
            return ParkChatDescList.Find(o => o.AgeRange.IsInRange(age)).Descs.GetRandomElement();
        }

        /// <summary>A text of the attribute's rise (positiveDesc) or fall, drawn at random.</summary>
        public string GetPropertyChangeDesc(string propertyName, bool positiveDesc)
        {
            var desc = PropertyChangeDescList.Find(o => o.Property == propertyName);
            return (positiveDesc ? desc.PositiveDescs : desc.NegativeDescs).GetRandomElement();
        }

        public RelationshipActionDescription GetCloseDesc(LifePlayer player)
        {
            return PickDesc(CloseDescList, player);
        }

        public RelationshipActionDescription GetPlayDesc(LifePlayer player)
        {
            return PickDesc(PlayDescList, player);
        }

        public RelationshipActionDescription GetChatDesc(LifePlayer player)
        {
            return PickDesc(ChatDescList, player);
        }

        public string GetMournDesc(LifePlayer player)
        {
            return MournDescList.GetRandomElement();
        }

        public string GetGiveMoneyDes(EnumGender gender)
        {
            return GiveMoneyDes[gender].GetRandomElement();
        }

        /// <summary>A text of the list for the player's appellation and the self player's age, drawn at random; null for none.</summary>
        private static RelationshipActionDescription PickDesc(List<RelationshipActionDescription> list, LifePlayer player)
        {
            var fit = list.FindAll(d => (d.Appellations.Count == 0 || d.Appellations.Contains(player.Appellation))
                                        && d.SelfAgeRange.IsInRange(LifePlayer.SelfPlayer.Age.Value));
            return fit.Count > 0 ? fit.GetRandomElement() : null;
        }

        public class CareerDesc
        {
            public JobDesc JobDescription = new JobDesc();

            public StudyDescription StudyDescription = new StudyDescription();
        }

        /// <summary>What a project-based job's core value is, and how a project's steps are worked.</summary>
        public class JobDesc
        {
            public string CareerCoreValueDesc;

            public string ProjectStageDesc;
        }

        public class PetDesc
        {
            /// <summary>A walk in the park ({0} the pet's name).</summary>
            public List<string> WalkPetDescription = new List<string>();

            /// <summary>A game with a toy ({0} the pet's name).</summary>
            public List<string> PlayWithPetDescription = new List<string>();

            /// <summary>A new dress ({0} the pet's name, {1} the dress).</summary>
            public List<string> DressUpPetDescription = new List<string>();

            /// <summary>A rival of the pet contest tells of the pet ({0} he or she, {1} the pet's age, {2} its breed and name).</summary>
            public List<string> NPCInfoDescription = new List<string>();
        }

        public class AgeRangeDesc
        {
            public Vector2Int AgeRange;

            public List<string> Descs = new List<string>();
        }

        public class PropertyChangeDesc
        {
            public string Property;

            public List<string> PositiveDescs = new List<string>();

            public List<string> NegativeDescs = new List<string>();
        }

        public class SchedulePlaceDes
        {
            public EnumSchedulePlace enumSchedulePlace;

            public string des;
        }
    }
}
