namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物体型
    /// A breed's size; it picks the grooming price of a dog (small, medium, large).
    /// </summary>
    public enum EnumPetSize
    {
        Small,
        Middle,
        Large,
    }
}
