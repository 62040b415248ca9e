using SecondLife.Data;

namespace SecondLife.Game.LifeEvent
{
    /// <summary>
    /// 人生条件
    /// The player that conditions are judged on and that Influence changes: the self player until InitCurrentPlayer
    /// points it at another.
    /// </summary>
    public class LifeCondition
    {
        private LifePlayer m_CurrentPlayer;

        /// <summary>The player conditions and results apply to.</summary>
        public LifePlayer CurrentPlayer => m_CurrentPlayer ?? LifePlayer.SelfPlayer;

        public void InitCurrentPlayer(LifePlayer player)
        {
            m_CurrentPlayer = player;
        }
    }
}
