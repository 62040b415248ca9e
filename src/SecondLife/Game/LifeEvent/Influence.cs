using System.Collections.Generic;
using SecondLife.Data;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeEvent
{
    /// <summary>
    /// 影响
    /// Applies results to the current player of LifeCondition, each as a saved event.
    /// </summary>
    public class Influence
    {
        private const string MoneyProperty = "Money";

        private readonly LifeCondition m_Condition;

        private readonly IFixedRandom m_Random;

        public Influence(LifeCondition condition, IFixedRandom random)
        {
            m_Condition = condition;
            m_Random = random;
        }

        /// <summary>Applies each result in order: its property changes by a number rolled from its Min to its Max.</summary>
        public void GetResult(List<LifeResult> results)
        {
            var player = m_Condition.CurrentPlayer;
            foreach (var result in results)
            {
                if (result.Property == MoneyProperty)
                {
                    player.MoneyModifyEvent(m_Random.Range(result.Min, result.Max, true));
                }
                else
                {
                    LifeEventHelper.ModifyPropertyValueEvent(player, result.Property, result.Min, result.Max);
                }
            }
        }
    }
}
