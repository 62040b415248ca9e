using System.Collections.Generic;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 职业玩法模板
    /// How a project-based career is played: its GUID and career, the module its cards come from, the name of its
    /// core value and of the project's two values, the words shown while the team works, its projects and cards, and
    /// the names of the project managers.
    /// </summary>
    public class CareerPlayTemplate
    {
        public string GUID;

        public string CareerId;

        public string ModuleName;

        public string CoreValueName;

        public string ProjectValueName1;

        public string ProjectValueName2;

        public List<string> ProgressTipWords = new List<string>();

        public List<CareerProjectTemplate> Projects = new List<CareerProjectTemplate>();

        public List<CareerCard> Cards = new List<CareerCard>();

        public List<string> ManagerNames = new List<string>();
    }
}
