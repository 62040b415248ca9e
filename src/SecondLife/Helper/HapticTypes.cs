namespace SecondLife.Helper
{
    /// <summary>
    /// 震动类型
    /// The kinds of vibration, from the lightest tick to the heaviest impact.
    /// </summary>
    public enum HapticTypes
    {
        Selection,
        Success,
        Warning,
        Failure,
        LightImpact,
        MediumImpact,
        HeavyImpact,
    }
}
