namespace SecondLife.API
{
    /// <summary>
    /// 性别
    /// Man, Boy and MALE name Male; Woman, Women, Girl and FEMALE name Female.
    /// </summary>
    public enum EnumGender
    {
        Male = 0,
        Female = 1,

        Man = Male,
        Boy = Male,
        MALE = Male,
        Woman = Female,
        Women = Female,
        Girl = Female,
        FEMALE = Female,
    }
}
