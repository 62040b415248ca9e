namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 预兆天赋配置
    /// An omen talent. Its effects run from level 0 to MaxLv + 1: a star body can move the level one below or one
    /// above those it can be raised to.
    /// </summary>
    public class SmallTalentConfig : BaseTalentConfig
    {
        public EnumSmallTalentType SmallTalentType;

        public override int MaxLv => Effects.Count - 2;
    }
}
