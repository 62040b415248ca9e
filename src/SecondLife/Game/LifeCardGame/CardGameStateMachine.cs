namespace SecondLife.Game.LifeCardGame
{
    /// <summary>
    /// 对局状态机
    /// The period of the turn a match is in, and the game time spent in it.
    /// </summary>
    public class CardGameStateMachine
    {
        public CardGameProcedure.EnumGamePeriod CurStateID { get; private set; }

        public float StateTime { get; set; }

        public void ChangeState(CardGameProcedure.EnumGamePeriod period)
        {
            CurStateID = period;
            StateTime = 0;
        }
    }
}
