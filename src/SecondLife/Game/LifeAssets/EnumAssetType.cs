namespace SecondLife.Game.LifeAssets
{
    /// <summary>
    /// 资产类型
    /// </summary>
    public enum EnumAssetType
    {
        RealEstate,
        Car,
    }
}
