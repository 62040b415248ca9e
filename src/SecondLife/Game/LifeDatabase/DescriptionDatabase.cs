using System.Collections.Generic;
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

        public class CareerDesc
        {
            public JobDesc JobDescription = new JobDesc();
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
