using System.Collections.Generic;

namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 天赋效果
    /// What a talent does at one level: its text, and for an omen the property of the newborn it changes (an
    /// attribute of LifePlayer, or Money) by Value; for a star body the levels it adds to each kind of omen.
    /// </summary>
    public class TalentEffect
    {
        public string Desc;

        public string Property;

        public int Value;

        public List<KeyValuePair<EnumSmallTalentType, int>> AdJust = new List<KeyValuePair<EnumSmallTalentType, int>>();
    }
}
