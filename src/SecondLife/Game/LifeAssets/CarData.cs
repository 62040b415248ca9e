namespace SecondLife.Game.LifeAssets
{
    /// <summary>
    /// 持有汽车
    /// A car the player owns: its producer, its plate and its yearly upkeep.
    /// </summary>
    public class CarData : LifeAssetData
    {
        public string CarProducerName;

        public string CarNum;

        public long YearMaintainPrice;
    }
}
