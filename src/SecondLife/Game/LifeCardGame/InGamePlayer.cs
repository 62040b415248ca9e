using System.Collections.Generic;
using SecondLife.Data;

namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 对局玩家
    /// One side of a match: the draw pile, the hand and the discard heap, coins, HP and prestige, three dice, and
    /// the hero, weapon and military gear in play.
    /// </summary>
    public class InGamePlayer
    {
        public const int StartHP = 10;

        public const int PrestigeToWin = 20;

        public InGamePlayer(bool isPlayerSelf, List<CardData> deck)
        {
            IsPlayerSelf = isPlayerSelf;
            deck.ForEach(o => DrawnCards.Add(new InGameCardData(o)));
            for (int i = 0; i < 3; i++)
            {
                ThroughDices[i] = new ThroughDice();
            }
        }

        public bool IsPlayerSelf { get; }

        /// <summary>The draw pile, the top card first.</summary>
        public List<InGameCardData> DrawnCards { get; } = new List<InGameCardData>();

        public List<InGameCardData> HoldCards { get; } = new List<InGameCardData>();

        /// <summary>The discard heap, the last card discarded last.</summary>
        public List<InGameCardData> LeaveCards { get; } = new List<InGameCardData>();

        public IntField Money { get; } = new IntField(0, 0, int.MaxValue);

        public IntField HP { get; } = new IntField(StartHP, 0, StartHP);

        public IntField Prestige { get; } = new IntField(0, 0, PrestigeToWin);

        public Dictionary<int, ThroughDice> ThroughDices { get; } = new Dictionary<int, ThroughDice>();

        public InGameCardData HeroCardInfo { get; set; }

        public InGameCardData WeaponCardInfo { get; set; }

        public InGameCardData BardeCardInfo { get; set; }

        /// <summary>Dice thrown each turn: two, three with a hero in play.</summary>
        public int DiceNum => HeroCardInfo == null ? 2 : 3;

        public bool IsDefeated => HP.Value <= 0;
    }
}
