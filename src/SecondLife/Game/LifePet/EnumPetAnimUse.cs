namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物动画用途
    /// What the animation a pet's model plays is for.
    /// </summary>
    public enum EnumPetAnimUse
    {
        Idle,
        Once,
        Interact,
        Attack,
        Sleep,
    }
}
