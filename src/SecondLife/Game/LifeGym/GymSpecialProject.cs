namespace SecondLife.Game.LifeGym
{
    /// <summary>
    /// 特殊健身项目
    /// A special workout of the gym, free with a lifetime card or a free use of another card left.
    /// </summary>
    public class GymSpecialProject : GymOrdinaryProject
    {
    }
}
