using System.Collections.Generic;
using SecondLife.Game.LifeCareer;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 职业玩法表
    /// How the project-based careers are played (Data/CareerPlayDatabase.json): one play a career.
    /// </summary>
    public class CareerPlayDatabase
    {
        public List<CareerPlayTemplate> Tables = new List<CareerPlayTemplate>();

        /// <summary>The play of the career; null for a career without projects.</summary>
        public CareerPlayTemplate FindPlayByCareer(string careerId)
        {
            return careerId == null ? null : Tables.Find(play => play.CareerId == careerId);
        }

        public CareerPlayTemplate FindPlayByModule(string moduleName)
        {
            return Tables.Find(play => play.ModuleName == moduleName);
        }

        /// <summary>The project template of the play.</summary>
        public CareerProjectTemplate FindProjectTemplate(string careerPlayId, string careerProjectId)
        {
            return Tables.Find(play => play.GUID == careerPlayId)?.Projects.Find(project => project.GUID == careerProjectId);
        }
    }
}
