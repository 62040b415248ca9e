using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 卡册
    /// The self player's game cards: the cards held, newest last (the packs not opened yet wait in the bag).
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GameCardCollection
    {
        [JsonProperty]
        public List<GameCardItemData> Cards { get; private set; } = new List<GameCardItemData>();

        /// <summary>Opens num packs: their cards, now held.</summary>
        public List<GameCardItemData> OpenPacks(int num, CardGameDatabase database)
        {
            var cards = new List<GameCardItemData>();
            for (int i = 0; i < num; i++)
            {
                cards.AddRange(database.DrawPackCards());
            }
            Cards.AddRange(cards);
            return cards;
        }

        /// <summary>Takes the held copies among these cards out of the collection: the copies taken.</summary>
        public List<GameCardItemData> Remove(IEnumerable<GameCardItemData> cards)
        {
            var ids = new HashSet<string>(cards.Select(o => o.ID));
            var removed = Cards.FindAll(o => ids.Contains(o.ID));
            Cards.RemoveAll(o => ids.Contains(o.ID));
            return removed;
        }

        /// <summary>
        /// The collection's progress among the cards of the type (all cards without one): its text, how many different
        /// cards of them are held and how many there are.
        /// </summary>
        public (string, int, int) GetCollectDesc(CardGameDatabase database, EnumCardType? cardType)
        {
            var kinds = database.AllCards.Where(o => cardType == null || o.CardType == cardType).Select(o => o.ID).ToList();
            int held = Cards.Select(o => o.CardID).Distinct().Count(kinds.Contains);
            string name = cardType == null ? "全部" : Helper.CustomHelper.GetEnumTextName(cardType.Value);
            return ($"{name}卡牌收集进度", held, kinds.Count);
        }
    }
}
