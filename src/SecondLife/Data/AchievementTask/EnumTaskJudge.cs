namespace SecondLife.Data.AchievementTask
{
    /// <summary>
    /// 任务判定
    /// What happened in the game that tasks count: AchivementTaskCenter.TaskCheck is called with one of these.
    /// </summary>
    public enum EnumTaskJudge
    {
        EnterMainGameMenu,
        OpenTaskPanel,
        ChangeFirstName,
        AdoptChild,
        GetPet,
        PetFreestyle,
        EnterTimeCourseIPEra,
        BuyItem,
        BuyItemsInFunctionList,
        CheckSupermarketFunction,
        Market,
        MarketEvent,
        TypeNum,
        WatchMovieEvent,
        TravelKindDiff,
        MarraigeEnrolTime,
        DriveTestTime,
        JoinSuperbrainTime,
        SuperbrainAndStageTimes,
        EnterUniversityScore,
        CareerProjectFinish,
        CareerProjectDifficult,
    }
}
