namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 装备卡配置
    /// An equipment card: a weapon adds one to each hit its owner deals, a military gear takes one off each hit its
    /// owner gets; either lasts Durability uses.
    /// </summary>
    public class EquipCardData : CardData
    {
        public EnumEquipType EquipType;

        public int Durability;
    }
}
