using System.Collections.Generic;
using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 卡牌商店库存
    /// The single cards the card store sells this year, one unit each, and which of them are sold; kept as JSON in the
    /// life's behaviour "GameCardStoreDataDic".
    /// </summary>
    public class GameCardStore
    {
        public List<GameCardItemData> Cards = new List<GameCardItemData>();

        public List<string> SoldIDs = new List<string>();

        public GameCardStore()
        {
        }

        public GameCardStore(List<GameCardItemData> cards)
        {
            Cards = cards;
        }

        public void RecordSell(GameCardItemData card)
        {
            if (!SoldIDs.Contains(card.ID))
            {
                SoldIDs.Add(card.ID);
            }
        }

        public bool CheckSold(GameCardItemData card)
        {
            return SoldIDs.Contains(card.ID);
        }
    }
}
