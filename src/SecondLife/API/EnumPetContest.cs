namespace SecondLife.API
{
    /// <summary>
    /// 宠物比赛项目
    /// The projects of the pet contest: skill (训练赛) or beauty (选美赛).
    /// </summary>
    public enum EnumPetContest
    {
        None,
        PetTrain,
        PetBeauty,

        Train = PetTrain,
        Beauty = PetBeauty,
    }
}
