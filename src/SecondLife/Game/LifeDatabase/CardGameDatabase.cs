using System.Collections.Generic;
using System.Linq;
using CatLib;
using SecondLife.API;
using SecondLife.Game.LifeCardGame;
using SecondLife.Game.LifeItem;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 卡牌游戏表
    /// The game cards (Data/CardGameDatabase.json): the cards and equipment cards, the rarities with their draw
    /// weights and price rates, and how many cards a pack holds, the store sells and a deck of the card table has.
    /// </summary>
    public class CardGameDatabase
    {
        public int PackCardNum;

        public int StoreCardNum;

        public int DeckCardNum;

        public List<RarityRow> Rarities = new List<RarityRow>();

        public List<CardData> Cards = new List<CardData>();

        public List<EquipCardData> EquipCards = new List<EquipCardData>();

        /// <summary>Every card, the equipment cards last.</summary>
        public IEnumerable<CardData> AllCards => Cards.Concat(EquipCards);

        public static implicit operator bool(CardGameDatabase database)
        {
            return !ReferenceEquals(database, null);
        }

        public CardData GetCard(string id)
        {
            return AllCards.First(o => o.ID == id);
        }

        public RarityRow GetRarity(EnumCardRarity rarity)
        {
            return Rarities.First(o => o.Rarity == rarity);
        }

        /// <summary>The cards of one pack: random cards, each of a rarity drawn by the rarities' weights.</summary>
        public List<GameCardItemData> DrawPackCards()
        {
            return DrawCards(PackCardNum);
        }

        /// <summary>This year's stock of the card store: random single cards of drawn rarities.</summary>
        public List<GameCardItemData> StoreDrawCards()
        {
            return DrawCards(StoreCardNum);
        }

        /// <summary>A deck for one side of the card table: DeckCardNum cards drawn from all the cards.</summary>
        public List<CardData> DrawCardsPool()
        {
            var random = App.Make<IFixedRandom>();
            var all = AllCards.ToList();
            var pool = new List<CardData>();
            for (int i = 0; i < DeckCardNum; i++)
            {
                pool.Add(all.GetRandomElement(random));
            }
            return pool;
        }

        private List<GameCardItemData> DrawCards(int num)
        {
            var random = App.Make<IFixedRandom>();
            var all = AllCards.ToList();
            var cards = new List<GameCardItemData>();
            for (int i = 0; i < num; i++)
            {
                cards.Add(new GameCardItemData(all.GetRandomElement(random).ID, DrawRarity(random)));
            }
            return cards;
        }

        private EnumCardRarity DrawRarity(IFixedRandom random)
        {
            int roll = random.Range(0, Rarities.Sum(o => o.Weight));
            foreach (var row in Rarities)
            {
                if (roll < row.Weight)
                {
                    return row.Rarity;
                }
                roll -= row.Weight;
            }
            return Rarities[0].Rarity;
        }

        public class RarityRow
        {
            public EnumCardRarity Rarity;

            public int Weight;

            public float PriceRate;
        }
    }
}
