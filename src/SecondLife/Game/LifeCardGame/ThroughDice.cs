namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 骰子
    /// One die of a player: whether it was thrown this turn and the number it shows (1 to 6).
    /// </summary>
    public class ThroughDice
    {
        public EnumDiceState DiceState;

        public int DiceNumber;
    }
}
