namespace SecondLife.API
{
    /// <summary>
    /// 性格ID
    /// The IDs of the personalities of the personality table that the game names.
    /// </summary>
    public enum EnumPersonalityID
    {
        /// <summary>爱打扮: the model of the clothes shop's dressing room.</summary>
        IsDresser = 19,
    }
}
