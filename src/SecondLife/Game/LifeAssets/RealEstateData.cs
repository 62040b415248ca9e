namespace SecondLife.Game.LifeAssets
{
    /// <summary>
    /// 持有房产
    /// A home the player owns, in CityName, built by DeveloperName.
    /// </summary>
    public class RealEstateData : LifeAssetData
    {
        public string CityName;

        public string DeveloperName;
    }
}
