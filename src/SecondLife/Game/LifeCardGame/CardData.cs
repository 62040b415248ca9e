using System.Collections.Generic;
using SecondLife.API;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 卡牌配置
    /// A game card of the card table (Data/CardGameDatabase.json): its name, text, art and kind, what it costs in the
    /// card store, what the dice must show and the coins it takes to play it, and what it does when it is played.
    /// </summary>
    public class CardData
    {
        public string ID;

        public string Name;

        public string Description;

        public AssetReferenceSprite Icon;

        public EnumCardType CardType;

        /// <summary>The price of a common copy in the card store; rarer copies cost more.</summary>
        public long Price;

        /// <summary>What must hold before the card can be played: all of them.</summary>
        public List<CardUseRequirement> UseRequirement = new List<CardUseRequirement>();

        /// <summary>What the card does when it is played (for a hero: at the start of each of its owner's turns).</summary>
        public List<CardEffect> Effects = new List<CardEffect>();

        /// <summary>A counter card is only played in answer to the opponent's card, which it cancels.</summary>
        public bool IsCounter;

        /// <summary>The card's effects as one text, a line each.</summary>
        public string GetEffectDesc()
        {
            var lines = new List<string>();
            if (IsCounter)
            {
                lines.Add("应急响应：抵消对手打出的一张卡牌");
            }
            foreach (var effect in Effects)
            {
                lines.Add(effect.GetDesc());
            }
            return lines.Count == 0 ? Description : string.Join("\n", lines);
        }
    }
}
