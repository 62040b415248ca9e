namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 日程地点
    /// A place of the star's schedule board, and the places a company's requirement or a custom face card may name.
    /// </summary>
    public enum EnumSchedulePlace
    {
        NULL,
        Company,
        Spoke,
        Danger,
        PracticeRoom,
        Chance,
        CommunicationOrder,
        ExhibitionOrder,
        InterviewOrder,
        ProGuide,
        NightParty,
        TelevisionObtain,
        City,
        CustomBigScreen,
        HomeField,
        MovieScreen,
        NightVenue,
        RecordingStudio,
        RehearsalRoom,
        Sreach,
        TourStage,
        VarietyShow,
    }
}
