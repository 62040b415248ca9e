using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifePet;
using SecondLife.Model3D;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Implement;

namespace SecondLife.Helper
{
    /// <summary>
    /// The pets' share of the common helpers: a pet's model filmed into a panel's raw image, the family checks of
    /// breeding, the players of the life, and the life events taken off at once.
    /// </summary>
    public static partial class CustomHelper
    {
        /// <summary>
        /// Loads the pet's model and films it with the camera of this kind into raw (the whole model when expand, its
        /// upper half else); the model goes into recyclePets so the panel can let its camera go, and act gets it.
        /// </summary>
        public static async UniTask AsyncLoadPet(LifePlayer.PetData pet, RawImage raw, List<PetModelData> recyclePets,
            EnumPetModelCamera camera = EnumPetModelCamera.Default, bool expand = false, Action<PetModelData> act = null)
        {
            var model = await PetModelFactory.GetUIModel(pet);
            ShowPetModel(model, camera, raw, recyclePets, expand, act);
        }

        /// <summary>Loads the model of a pet on sale and films it into raw, as AsyncLoadPet does.</summary>
        public static async UniTask AsyncLoadMarketPet(MarketPetInfo info, RawImage raw, List<PetModelData> recyclePets,
            Action<PetModelData> act = null)
        {
            var model = await PetModelFactory.GetMarketModel(info);
            ShowPetModel(model, EnumPetModelCamera.Default, raw, recyclePets, false, act);
        }

        /// <summary>Shows what the model's camera of this kind films in raw.</summary>
        public static void SetCameraRT(PetModelData model, EnumPetModelCamera camera, RawImage raw)
        {
            raw.texture = model.GetCamera(camera).targetTexture;
        }

        /// <summary>
        /// True when the two pets may have young together: neither is the other's parent and they have no parent in
        /// common.
        /// </summary>
        public static bool PetHaveBabaEthicalCheck(LifePlayer.PetData mother, LifePlayer.PetData father)
        {
            bool IsParent(LifePlayer.PetData child, LifePlayer.PetData parent)
            {
                return (child.FatherOwnerId == parent.OwnerId && child.FatherPetId == parent.Id)
                       || (child.MotherOwnerId == parent.OwnerId && child.MotherPetId == parent.Id);
            }

            bool sameFather = mother.FatherPetId != 0 && mother.FatherOwnerId == father.FatherOwnerId && mother.FatherPetId == father.FatherPetId;
            bool sameMother = mother.MotherPetId != 0 && mother.MotherOwnerId == father.MotherOwnerId && mother.MotherPetId == father.MotherPetId;
            return !IsParent(mother, father) && !IsParent(father, mother) && !sameFather && !sameMother;
        }

        /// <summary>The players of the life that match, the dead ones too.</summary>
        public static List<LifePlayer> FindPlayers(Func<LifePlayer, bool> match)
        {
            return ((Repository)App.Make<IRepository>()).GetAll<LifePlayer>().Where(match).ToList();
        }

        /// <summary>The value, or min when it is lower.</summary>
        public static int SetMinLimit(int value, int min)
        {
            return Math.Max(value, min);
        }

        /// <summary>The conditions as the player reads them, one a line.</summary>
        public static string GetConditionDesc(List<LifeConditionData> conditions)
        {
            return string.Join("\n", conditions.Select(o => string.Format(CoreMain.Loc.GS("[LifeCondition." + o.Property + "Format]"), o.Min)));
        }

        /// <summary>Takes every handler off the life event.</summary>
        public static void LifeEventRemoveAllListeners(string eventName)
        {
            Dispatcher.RemoveListener(eventName);
        }

        private static void ShowPetModel(PetModelData model, EnumPetModelCamera camera, RawImage raw, List<PetModelData> recyclePets,
            bool expand, Action<PetModelData> act)
        {
            var cam = model.GetCamera(camera);
            cam.rect = expand ? new Rect(0f, 0f, 1f, 1f) : new Rect(0f, 0.5f, 1f, 0.5f);
            raw.texture = cam.targetTexture;
            if (!recyclePets.Contains(model))
            {
                recyclePets.Add(model);
            }
            act?.Invoke(model);
        }
    }
}
