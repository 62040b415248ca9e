namespace SecondLife.API
{
    /// <summary>
    /// 宠物性别
    /// A pet's sex; the market's boy and girl name Male and Female.
    /// </summary>
    public enum EnumPetGender
    {
        Male = 0,
        Female = 1,

        boy = Male,
        girl = Female,
    }
}
