using System.Collections.Generic;
using SecondLife.Data.LifeCity;
using SecondLife.Game.LifeEvent;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeRegion
{
    /// <summary>
    /// 景区
    /// A sight to travel to: the city and region it lies in, its picture, the ticket each traveller pays and what
    /// seeing it does.
    /// </summary>
    public class ScenicArea
    {
        public string Name;

        public string CityName;

        public EnumRegion Region;

        public AssetReferenceSprite Icon;

        public int Cost;

        public List<LifeResult> Results = new List<LifeResult>();
    }
}
