namespace SecondLife.Game.LifeAssets
{
    /// <summary>
    /// 持有资产
    /// A home or car the player owns: which (GUID), what was paid for it, the most it may come to be worth, and,
    /// for one bought with the lover (IsFamilyAsset), the player's share in percent (InvestmentRate, else 100).
    /// </summary>
    public class LifeAssetData
    {
        public string GUID;

        public string Name;

        public long Price;

        public long MaxPrice;

        public bool IsFamilyAsset;

        public int InvestmentRate = 100;
    }
}
