using System.Collections.Generic;
using SecondLife.Game.LifeEvent;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeRegion
{
    /// <summary>
    /// 旅行住宿
    /// A kind of lodging on a trip: the least and most a night costs, and what staying there does.
    /// </summary>
    public class TraveAccommodationCost
    {
        public string Name;

        public AssetReferenceSprite Icon;

        public Vector2Int cost;

        public List<LifeResult> Results = new List<LifeResult>();
    }
}
