using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Model3D;
using UnityEngine;

namespace SecondLife.Game.LifeModel
{
    /// <summary>
    /// 角色模型工厂
    /// Makes the model of a person of the life, of a stranger or of a child of the orphanage once, and gives the same
    /// one back after until it is removed.
    /// </summary>
    public static class ModelFactory
    {
        private static readonly Dictionary<string, ModelData> s_Models = new Dictionary<string, ModelData>();

        /// <summary>The model of the player (under parent when given).</summary>
        public static UniTask<ModelData> GetUIModel(LifePlayer player, Transform parent = null)
        {
            return UniTask.FromResult(GetModel("Player_" + player.ID, parent));
        }

        /// <summary>The model of the stranger.</summary>
        public static UniTask<ModelData> GetStrangerUIModel(SpecificStrangerData stranger)
        {
            return UniTask.FromResult(GetModel("Stranger_" + stranger.GUID, null));
        }

        /// <summary>The model of the child of the orphanage.</summary>
        public static UniTask<ModelData> GetAdoptUIModel(AdoptChildData child)
        {
            return UniTask.FromResult(GetModel("Adopt_" + child.GUID, null));
        }

        public static void RemoveStrangerModel(SpecificStrangerData stranger)
        {
            Remove("Stranger_" + stranger.GUID);
        }

        public static void RemoveAdoptModel(AdoptChildData child)
        {
            Remove("Adopt_" + child.GUID);
        }

        /// <summary>Removes the model of the player of this ID.</summary>
        public static void DeletePlayerModel(int playerId)
        {
            Remove("Player_" + playerId);
        }

        private static ModelData GetModel(string key, Transform parent)
        {
            if (!s_Models.TryGetValue(key, out var model) || model.Root == null)
            {
                s_Models[key] = model = new ModelData(key, parent);
            }
            return model;
        }

        private static void Remove(string key)
        {
            if (s_Models.TryGetValue(key, out var model))
            {
                model.Destroy();
                s_Models.Remove(key);
            }
        }
    }
}
