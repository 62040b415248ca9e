using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.Data.DailySign;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 签到日
    /// A day of the sign-in week (ID 1 to 7): its text, its picture and its rewards.
    /// </summary>
    public class SignDayUnion
    {
        public int ID;

        public string Desc;

        public AssetReferenceSprite Icon;

        public List<SignEffectValue> SignEffectValues = new List<SignEffectValue>();

        /// <summary>Loads the day's picture.</summary>
        public async UniTask<Sprite> GetSprite()
        {
            return await Addressables.LoadAssetAsync<Sprite>(Icon).ToUniTask();
        }
    }
}
