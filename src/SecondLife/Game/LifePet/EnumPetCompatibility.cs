namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物契合度
    /// The kind of talent a breed has and a training asks for; a training of the pet's own kind suits it best.
    /// </summary>
    public enum EnumPetCompatibility
    {
        Skill,
        Same,
        Diffrent,
    }
}
