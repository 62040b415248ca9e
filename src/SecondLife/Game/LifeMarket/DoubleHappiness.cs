using System.Collections.Generic;
using SecondLife.Game.LifeEvent;

namespace SecondLife.Game.LifeMarket
{
    /// <summary>
    /// 双喜临门
    /// A snack offered with a film, and what it does.
    /// </summary>
    public class DoubleHappiness
    {
        public string Name;

        public List<LifeResult> Results = new List<LifeResult>();
    }
}
