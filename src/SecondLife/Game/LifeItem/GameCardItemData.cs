using System;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Game.LifeCardGame;
using SecondLife.Game.LifeDatabase;

namespace SecondLife.Game.LifeItem
{
    /// <summary>
    /// 游戏卡
    /// One copy of a game card that the player holds or the card store sells: which card it is and how rare this
    /// copy is, which set its prices. Each copy has its own ID, so that it is found again after a reload.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GameCardItemData : IComparable<GameCardItemData>
    {
        [JsonConstructor]
        private GameCardItemData()
        {
        }

        public GameCardItemData(string cardID, EnumCardRarity rarity)
        {
            ID = Guid.NewGuid().ToString("N");
            CardID = cardID;
            CardRarity = rarity;
        }

        [JsonProperty]
        public string ID { get; private set; }

        [JsonProperty]
        public string CardID { get; private set; }

        [JsonProperty]
        public EnumCardRarity CardRarity { get; private set; }

        public CardData CardConfig => DatabaseSet.GetDatabase<CardGameDatabase>().GetCard(CardID);

        public string CardName => CardConfig.Name;

        public EnumCardType CardType => CardConfig.CardType;

        /// <summary>What the card store asks for this copy: the card's price times its rarity's rate.</summary>
        public long BuyPrice => (long)Math.Round(CardConfig.Price * DatabaseSet.GetDatabase<CardGameDatabase>().GetRarity(CardRarity).PriceRate);

        /// <summary>What selling this copy brings: half what the store asks.</summary>
        public long SellPrice => BuyPrice / 2;

        /// <summary>A new copy of the same card and rarity (a card bought from the store is a copy of its stock).</summary>
        public GameCardItemData Copy()
        {
            return new GameCardItemData(CardID, CardRarity);
        }

        /// <summary>The rarer first, then by kind of card, then by the card's place in the table.</summary>
        public int CompareTo(GameCardItemData other)
        {
            int result = other.CardRarity.CompareTo(CardRarity);
            if (result == 0)
            {
                result = CardType.CompareTo(other.CardType);
            }
            return result != 0 ? result : string.CompareOrdinal(CardID, other.CardID);
        }
    }
}
