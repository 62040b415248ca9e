using System.Collections.Generic;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Model3D;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 婚礼数据库
    /// The wedding table (Data/WeddingDatabase.json): the model scene the close-up panels (the wedding, the barber's,
    /// the dressing room) film people in, and where a person of each life stage stands in it.
    /// </summary>
    public class WeddingDatabase
    {
        /// <summary>The scene: a prefab with its camera (Camera).</summary>
        public AssetReferenceGameObject Prefab;

        /// <summary>Where a person of the stage stands in the scene and how they turn (x, y, z, then the turn about y).</summary>
        public Dictionary<EnumLifeStage, List<float>> StagePositions = new Dictionary<EnumLifeStage, List<float>>();

        /// <summary>Puts the player's model in its place in the scene.</summary>
        public void SetPosRotation(LifePlayer player, ref ModelData model)
        {
            Place(player.LifeStage, model);
        }

        /// <summary>Puts a model wearing clothes of the stage in its place in the scene.</summary>
        public void SetClothModelPosRotation(EnumLifeStage stage, EnumGender gender, ref ModelData model)
        {
            Place(stage, model);
        }

        private void Place(EnumLifeStage stage, ModelData model)
        {
            var p = StagePositions[stage];
            model.SetModelTrans(new Vector3(p[0], p[1], p[2]), null, new Vector3(0, p[3], 0));
        }
    }
}
