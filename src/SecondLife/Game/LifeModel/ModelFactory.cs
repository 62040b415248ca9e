using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Model3D;
using UnityEngine;

namespace SecondLife.Game.LifeModel
{
    /// <summary>
    /// 角色模型工厂
    /// Makes the model of a player, of a stranger or of a child of the orphanage once and gives the same one back
    /// after, until it is removed. A player's model, whenever a panel asks for it, shows the player's looks and clothes
    /// as they are now.
    /// </summary>
    public static class ModelFactory
    {
        private static readonly Dictionary<string, ModelData> s_Models = new Dictionary<string, ModelData>();

        /// <summary>The player's model as it stands (with any look being tried on), made on first need.</summary>
        public static ModelData GetPlayerModel(LifePlayer player)
        {
            return GetModel(PlayerKey(player.ID), () => new ModelData(PlayerKey(player.ID), player.Avatar.Clone(), player.CurrentCloth.Clone()));
        }

        /// <summary>The player's model dressed as the player is now, put under parent when one is given.</summary>
        public static UniTask<ModelData> GetUIModel(LifePlayer player, Transform parent = null)
        {
            var model = GetPlayerModel(player);
            model.Dress(player.Avatar.Clone(), player.CurrentCloth.Clone());
            if (parent != null)
            {
                model.SetParent(parent);
            }
            return UniTask.FromResult(model);
        }

        /// <summary>Makes the player's model anew.</summary>
        public static UniTask LoadPlayerModel(LifePlayer player)
        {
            DeletePlayerModel(player.ID);
            GetPlayerModel(player);
            return UniTask.CompletedTask;
        }

        public static void DeletePlayerModel(int id)
        {
            Remove(PlayerKey(id));
        }

        /// <summary>The stranger's model, put under parent when one is given.</summary>
        public static UniTask<ModelData> GetStrangerUIModel(SpecificStrangerData npc, Transform parent = null)
        {
            var model = GetModel(StrangerKey(npc), () => new ModelData(StrangerKey(npc), npc.data.Avatar.Clone(), npc.data.ClothData.Clone()));
            if (parent != null)
            {
                model.SetParent(parent);
            }
            return UniTask.FromResult(model);
        }

        /// <summary>Makes the stranger's model ahead of its being shown.</summary>
        public static UniTask LoadStrangerModel(SpecificStrangerData npc)
        {
            return GetStrangerUIModel(npc);
        }

        public static void RemoveStrangerModel(SpecificStrangerData npc)
        {
            Remove(StrangerKey(npc));
        }

        /// <summary>The model of the child of the orphanage.</summary>
        public static UniTask<ModelData> GetAdoptUIModel(AdoptChildData child)
        {
            return UniTask.FromResult(GetModel(AdoptKey(child), () => new ModelData(AdoptKey(child), child.Avatar.Clone(), child.ClothData.Clone())));
        }

        public static void RemoveAdoptModel(AdoptChildData child)
        {
            Remove(AdoptKey(child));
        }

        /// <summary>Removes every model, as when another life is taken up.</summary>
        public static void ClearAllModels()
        {
            foreach (var key in new List<string>(s_Models.Keys))
            {
                Remove(key);
            }
        }

        private static string PlayerKey(int id)
        {
            return "Player_" + id;
        }

        private static string StrangerKey(SpecificStrangerData npc)
        {
            return "Stranger_" + npc.GUID;
        }

        private static string AdoptKey(AdoptChildData child)
        {
            return "Adopt_" + child.GUID;
        }

        private static ModelData GetModel(string key, System.Func<ModelData> make)
        {
            if (!s_Models.TryGetValue(key, out var model) || model.Root == null)
            {
                s_Models[key] = model = make();
            }
            return model;
        }

        private static void Remove(string key)
        {
            if (s_Models.TryGetValue(key, out var model))
            {
                model.RecycleCamera();
                if (model.Root != null)
                {
                    Object.Destroy(model.Root.gameObject);
                }
                s_Models.Remove(key);
            }
        }
    }
}
