using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 天气
    /// The farm's weather of a year (a row of the farming table): its name, its words, and the factor it puts on the
    /// year's yield.
    /// </summary>
    public class Weather
    {
        public string WeatherName;

        public string weatherDes;

        public AssetReferenceSprite Icon;

        public float YieldRate = 1;
    }
}
