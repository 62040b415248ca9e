using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.Game.LifePet;
using SecondLife.Model3D;
using static SecondLife.Data.LifePlayer;

namespace SecondLife.Game.LifeModel
{
    /// <summary>
    /// 宠物模型工厂
    /// Makes the model of a pet, or of a pet on sale at the market, once, and gives the same one back after.
    /// </summary>
    public static class PetModelFactory
    {
        private static readonly Dictionary<string, PetModelData> s_Models = new Dictionary<string, PetModelData>();

        /// <summary>The model of the pet.</summary>
        public static UniTask<PetModelData> GetUIModel(PetData pet)
        {
            return UniTask.FromResult(GetModel(pet.GetPetModelKey()));
        }

        /// <summary>The model of the pet on sale.</summary>
        public static UniTask<PetModelData> GetMarketModel(MarketPetInfo info)
        {
            return UniTask.FromResult(GetModel("Market_" + info.GUID));
        }

        private static PetModelData GetModel(string key)
        {
            if (!s_Models.TryGetValue(key, out var model) || model.Root == null)
            {
                s_Models[key] = model = new PetModelData(key);
            }
            return model;
        }
    }
}
