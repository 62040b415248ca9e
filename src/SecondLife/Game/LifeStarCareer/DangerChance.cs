using System.Collections.Generic;
using CatLib;
using SecondLife.Data;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 机会与危机
    /// A chance (or, IsDanger, a danger) met on the star's schedule board: its name, what happens, and its effects on
    /// the player's attributes (Money for the cash) and the star's heat.
    /// </summary>
    public class DangerChance
    {
        public string Name;

        public string Desc;

        public bool IsDanger;

        public List<LifeResult> Results = new List<LifeResult>();

        public int Heat;

        /// <summary>Applies the effects to the player, each saved.</summary>
        public void InvokeEffect(LifePlayer player)
        {
            foreach (var result in Results)
            {
                if (result.Property == "Money")
                {
                    player.MoneyModifyEvent(App.Make<IFixedRandom>().Range(result.Min, result.Max, true));
                }
                else
                {
                    LifeEventHelper.ModifyPropertyValueEvent(player, result.Property, result.Min, result.Max);
                }
            }
            if (Heat != 0)
            {
                player.StarCore.AddHeat(player, Heat, Name);
            }
        }
    }
}
