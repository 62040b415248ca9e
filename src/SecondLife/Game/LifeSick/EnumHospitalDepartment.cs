namespace SecondLife.Game.LifeSick
{
    /// <summary>
    /// 医院科室
    /// The hospital's departments; the first two share their values with EnumSickType's Physical and Spirit.
    /// </summary>
    public enum EnumHospitalDepartment
    {
        Patient = 0,
        Spirit = 1,
        Plastic = 2,
    }
}
