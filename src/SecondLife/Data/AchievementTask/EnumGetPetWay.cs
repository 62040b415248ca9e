namespace SecondLife.Data.AchievementTask
{
    /// <summary>
    /// 获得宠物方式
    /// How a pet came to the player, told to the GetPet task.
    /// </summary>
    public enum EnumGetPetWay
    {
        Buy,
        Adopt,
    }
}
