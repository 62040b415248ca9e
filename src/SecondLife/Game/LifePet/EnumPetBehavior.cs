namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物行为
    /// What was done with a pet, counted for the year by LifePlayer.RecordPetBehavior.
    /// </summary>
    public enum EnumPetBehavior
    {
        Click,
        GetGrooming,
        就诊,
    }
}
