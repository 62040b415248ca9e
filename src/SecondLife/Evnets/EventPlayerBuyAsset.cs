using SecondLife.Game.LifeAssets;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 购买资产事件
    /// The player bought the home or car (AssetType, GUID) for Price, paid as PayWay says; MaxPrice is the most it
    /// may come to be worth; CustomParas hold its place and seller (LifePlayer.BuyAsset).
    /// </summary>
    public class EventPlayerBuyAsset : IEvent
    {
        public int AggregateID { get; set; }

        public EnumAssetType AssetType { get; set; }

        public string GUID { get; set; }

        public long Price { get; set; }

        public long MaxPrice { get; set; }

        public EnumPayWay PayWay { get; set; }

        public string[] CustomParas { get; set; }

        public void FillData(EnumAssetType assetType, string guid, long price, long maxPrice, EnumPayWay payWay, params string[] customParas)
        {
            AssetType = assetType;
            GUID = guid;
            Price = price;
            MaxPrice = maxPrice;
            PayWay = payWay;
            CustomParas = customParas;
        }
    }
}
