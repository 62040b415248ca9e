using System.Collections.Generic;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeAssets
{
    /// <summary>
    /// 汽车厂商
    /// A car producer and the cars it sells.
    /// </summary>
    public class CarProducer
    {
        public string GUID;

        public string Name;

        public AssetReferenceSprite Icon;

        public string Introduction;

        public List<Car> Cars = new List<Car>();
    }
}
