/*
 * Describes one play condition of a card and tests it against the player: GetRequireDesc gives its
 * shown text, and IsMet checks either the dice thrown this turn or the player's coins.
 */
using System.Linq;

namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 出牌条件项
    /// One condition of playing a card, checked against the player's thrown dice and coins.
    /// </summary>
    public class CardUseRequirement
    {
        public EnumCardRequire RequireType;

        public int Value;

        public string GetRequireDesc()
        {
            switch (RequireType)
            {
                case EnumCardRequire.DiceSum:
                    return $"骰子点数和≥{Value}";
                case EnumCardRequire.DiceSame:
                    return $"{Value}个骰子点数相同";
                case EnumCardRequire.DiceHas:
                    return $"有一个骰子为{Value}点";
                default:
                    return $"支付{Value}枚金币";
            }
        }

        public bool IsMet(InGamePlayer player)
        {
            // Dice still NotSet are left out, so with none thrown the sum is 0 and DiceHas finds
            // nothing.
            var numbers = player.ThroughDices.Values.Where(o => o.DiceState != EnumDiceState.NotSet).Select(o => o.DiceNumber).ToList();
            switch (RequireType)
            {
                case EnumCardRequire.DiceSum:
                    return numbers.Sum() >= Value;
                case EnumCardRequire.DiceSame:
                    // Takes the biggest group of equal numbers; thrown 4, 4 and 2 give 2, which
                    // meets a Value of 2. The Count check guards Max, which would throw on an
                    // empty list.
                    return numbers.Count > 0 && numbers.GroupBy(o => o).Max(g => g.Count()) >= Value;
                case EnumCardRequire.DiceHas:
                    return numbers.Contains(Value);
                default:
                    // Any other type, Coin among them, compares the player's coins with Value.
                    return player.Money.Value >= Value;
            }
        }
    }
}
