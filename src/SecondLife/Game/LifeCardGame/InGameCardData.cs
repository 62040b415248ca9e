namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 对局卡牌
    /// A card in a match: its card, whether it can be played now, and the uses left of an equipment in its slot.
    /// </summary>
    public class InGameCardData
    {
        public InGameCardData(CardData config)
        {
            CardConfig = config;
            LeftCount = config is EquipCardData equip ? equip.Durability : 0;
        }

        public CardData CardConfig { get; }

        public EnumCardState CardState { get; set; }

        public int LeftCount { get; set; }
    }
}
