namespace SecondLife.API
{
    /// <summary>
    /// 人生阶段
    /// The five stages of a life by age (婴儿 0-2, 幼年 3-11, 青年 12-35, 中年 36-59, 老年 60 on). The stages are
    /// also named by number (One to Five), by the clothes shop (Childhood, Youth, MiddleAge, OldAge) and by the
    /// dressing room (Teenager to Elderly); None is no stage.
    /// </summary>
    public enum EnumLifeStage
    {
        None = -1,
        NONE = None,
        Baby = 0,
        Child = 1,
        Young = 2,
        Middle = 3,
        Old = 4,

        One = Baby,
        Two = Child,
        Three = Young,
        Four = Middle,
        Five = Old,

        Childhood = Child,
        Youth = Young,
        MiddleAge = Middle,
        OldAge = Old,

        Teenager = Baby,
        YoungAdult = Child,
        Adult = Young,
        MiddleAgedAdult = Middle,
        Elderly = Old,
    }
}
