using System.Collections.Generic;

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

        /// <summary>The texts of the school and working life.</summary>
        public CareerDescription CareerDescConfig = new CareerDescription();
    }
}
