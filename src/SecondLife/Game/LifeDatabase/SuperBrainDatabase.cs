using System.Collections.Generic;
using SecondLife.Game.LifeSuperBrain;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 超级大脑表
    /// The super brain show's sponsors (one is drawn for each show) and the viewers' comments of any show
    /// (Data/SuperBrainDatabase.json).
    /// </summary>
    public class SuperBrainDatabase
    {
        public List<SuperBrainAdvertising> Advertisings = new List<SuperBrainAdvertising>();

        public List<string> BarrageLibrary = new List<string>();
    }
}
