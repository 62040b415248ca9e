namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 装备类型
    /// The slot an equipment card takes: the weapon or the military gear (防具).
    /// </summary>
    public enum EnumEquipType
    {
        Weapon,
        MilitaryGear,
    }
}
