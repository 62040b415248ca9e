namespace SecondLife.Helper
{
    /// <summary>
    /// 证件照类型
    /// The pose and dress the self player is photographed in for an ID photo (SchoolUniform: a student's card).
    /// </summary>
    public enum EnumIDPhotoType
    {
        Idle,
        Custom,
        Professional,
        ProfessionBusinessCard,
        PrisonPhoto,
        Tomb,
        InLifeWeekOrder,
        SchoolUniform,
    }
}
