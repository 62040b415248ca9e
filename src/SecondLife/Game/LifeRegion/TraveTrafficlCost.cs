using System.Collections.Generic;
using SecondLife.Game.LifeEvent;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeRegion
{
    /// <summary>
    /// 旅行交通
    /// A way of getting to a sight, and what the journey does.
    /// </summary>
    public class TraveTrafficlCost
    {
        public string Name;

        public AssetReferenceSprite Icon;

        public List<LifeResult> Results = new List<LifeResult>();
    }
}
