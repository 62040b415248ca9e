using System.Collections.Generic;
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

        private LifePlayer.PetData m_CurrentPet;

        /// <summary>Points the conditions at a pet: CheckConditions then judges the pet's attributes.</summary>
        public void InitCurrentPet(LifePlayer.PetData pet)
        {
            m_CurrentPet = pet;
        }

        /// <summary>True when every condition holds for the current pet (or, with none, the current player).</summary>
        public bool CheckConditions(List<LifeConditionData> conditions)
        {
            foreach (var condition in conditions)
            {
                var field = m_CurrentPet != null ? m_CurrentPet.GetIntField(condition.Property) : CurrentPlayer.GetIntField(condition.Property);
                if (field == null || field.Value < condition.Min)
                {
                    return false;
                }
            }
            return true;
        }
    }
}
