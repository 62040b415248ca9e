using System.Collections.Generic;
using CatLib;
using SecondLife.API;
using SecondLife.Game.LifeFacial;
using UnityEngine;
using UnityEngine.AddressableAssets;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 外貌数据库
    /// The looks table (Data/AvatarDatabase.json): the hairstyles of each life stage, and the picture shown for the
    /// dead. Avatars are drawn with the world's fixed random.
    /// </summary>
    public class AvatarDatabase
    {
        /// <summary>The faces there are; the better the looks, the finer the face.</summary>
        public const int FaceCount = 3;

        public Dictionary<EnumLifeStage, List<HairAvatar>> HairConfig = new Dictionary<EnumLifeStage, List<HairAvatar>>();

        /// <summary>The picture shown in place of a dead person's model.</summary>
        public AssetReferenceTexture2D Death;

        /// <summary>The hairstyles of the stage for the gender, in the order HairID counts them.</summary>
        public List<HairAvatar> GetHairs(EnumGender gender, EnumLifeStage stage)
        {
            return HairConfig[stage].FindAll(h => h.Gender == gender);
        }

        /// <summary>Looks for someone of this gender and stage: a face after their looks (0-100), a random hairstyle in a random colour.</summary>
        public LifeAvatar GetRandomAvatar(EnumGender gender, EnumLifeStage stage, int looks)
        {
            var random = App.Make<IFixedRandom>();
            var hairs = GetHairs(gender, stage);
            int hair = random.Range(0, hairs.Count);
            return new LifeAvatar
            {
                Gender = gender,
                LifeStage = stage,
                FaceID = Mathf.Clamp(looks * FaceCount / 100, 0, FaceCount - 1),
                HairID = hair,
                HairTexID = random.Range(0, hairs[hair].HairTextures.Count),
            };
        }

        /// <summary>
        /// The looks grown into the new stage: the face stays, the hairstyle becomes the one at the same place among the
        /// new stage's (counted round), in the same colour where it has it.
        /// </summary>
        public void GrowAvatar(LifeAvatar avatar, EnumLifeStage stage)
        {
            var hairs = GetHairs(avatar.Gender, stage);
            avatar.LifeStage = stage;
            avatar.HairID %= hairs.Count;
            avatar.HairTexID %= hairs[avatar.HairID].HairTextures.Count;
        }
    }
}
