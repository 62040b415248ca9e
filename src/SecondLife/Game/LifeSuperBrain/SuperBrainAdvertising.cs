using System.Collections.Generic;

namespace SecondLife.Game.LifeSuperBrain
{
    /// <summary>
    /// 超级大脑广告
    /// A sponsor of a super brain show: the words it is endorsed with, its lines read between the titles, and the
    /// viewers' comments about it.
    /// </summary>
    public class SuperBrainAdvertising
    {
        public string Endorsements;

        public List<string> AdvertisingDesc = new List<string>();

        public List<string> AdvertisingBarrageDesc = new List<string>();
    }
}
