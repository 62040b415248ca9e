using System.Collections.Generic;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 人生大事描述表
    /// The history lines of the great days of a life (Data/BirthDescriptionDatabase.json): a wedding, with {0} the
    /// partner's name, and a wedding the player walked out of, with {0} the partner's name and {1} 他 or 她.
    /// </summary>
    public class BirthDescriptionDatabase
    {
        public List<string> MarriageDescription = new List<string>();

        public List<string> MarriageFailDescription = new List<string>();
    }
}
