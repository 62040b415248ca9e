using System.Collections.Generic;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物比赛赞助广告
    /// A sponsor of the pet contest: its name, its logo and the lines the host reads out for it.
    /// </summary>
    public class PetContestAdvertising
    {
        public string CompanyName;

        public AssetReferenceSprite Icon;

        public List<string> AdvertisingDesc = new List<string>();
    }
}
