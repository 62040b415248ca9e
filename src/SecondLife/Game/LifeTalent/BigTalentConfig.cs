namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 星体天赋配置
    /// A star-body talent: one level for each effect.
    /// </summary>
    public class BigTalentConfig : BaseTalentConfig
    {
        public EnumTalentStarType TalentStarType;

        public EnumBigTalentEffectType BigTalentEffectType;

        public override int MaxLv => Effects.Count;
    }
}
