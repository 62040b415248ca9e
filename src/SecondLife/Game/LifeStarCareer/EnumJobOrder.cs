namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 通告类型
    /// The kinds of work order a star takes on the schedule board.
    /// </summary>
    public enum EnumJobOrder
    {
        CommunicationOrder,
        ExhibitionOrder,
        InterviewOrder,
    }
}
