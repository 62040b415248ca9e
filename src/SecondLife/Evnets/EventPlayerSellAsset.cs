using SecondLife.Game.LifeAssets;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 出售资产事件
    /// The player sold the home or car (AssetType, GUID) for Money.
    /// </summary>
    public class EventPlayerSellAsset : IEvent
    {
        public int AggregateID { get; set; }

        public EnumAssetType AssetType { get; set; }

        public string GUID { get; set; }

        public long Money { get; set; }

        public void FillData(EnumAssetType assetType, string guid, long money)
        {
            AssetType = assetType;
            GUID = guid;
            Money = money;
        }
    }
}
