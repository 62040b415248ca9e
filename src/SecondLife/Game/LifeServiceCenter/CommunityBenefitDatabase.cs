using System.Collections.Generic;
using CatLib;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeServiceCenter
{
    /// <summary>
    /// 社区公益表
    /// The community activities (Data/CommunityBenefitDatabase.json) and how many of them a year offers.
    /// </summary>
    public class CommunityBenefitDatabase
    {
        public List<CommunityBenefitData> BenefitDatas = new List<CommunityBenefitData>();

        public int DrawCount;

        /// <summary>DrawCount different activities drawn at random.</summary>
        public List<CommunityBenefitData> DrawBenefitDatas()
        {
            var pool = new List<CommunityBenefitData>(BenefitDatas);
            var drawn = new List<CommunityBenefitData>();
            var random = App.Make<IFixedRandom>();
            while (drawn.Count < DrawCount && pool.Count > 0)
            {
                int index = random.Range(0, pool.Count);
                drawn.Add(pool[index]);
                pool.RemoveAt(index);
            }
            return drawn;
        }
    }
}
