using System.Collections.Generic;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeRealtionship;
using SecondLife.Helper;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeStarCareer;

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

        public class SchedulePlaceDes
        {
            public EnumSchedulePlace enumSchedulePlace;

            public string des;
        }
    }
}
