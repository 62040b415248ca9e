namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物模型部位
    /// The part of the pet's model that was touched.
    /// </summary>
    public enum EnumPetModelPart
    {
        Head,
        Body,
    }
}
