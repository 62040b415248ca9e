using System;
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.UI;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Object = UnityEngine.Object;

namespace SecondLife.Helper
{
    /// <summary>
    /// 转场助手
    /// The full-screen transitions between scenes: the effect (prefab Transition_{effect} under the UI effect root)
    /// covers the screen, onAnimationLoop swaps what is behind it, then it uncovers the screen and onAnimationExit
    /// runs.
    /// </summary>
    public static class TransitonHelper
    {
        /// <summary>The seconds the effect takes to cover the screen, and to uncover it.</summary>
        private const float CoverSeconds = 0.5f;

        public enum EnumTransitonEffect
        {
            FADE,
            Fade1,
            Toast1,
            Toast3,
            烟雾5,
        }

        /// <summary>Makes the effect ready (hidden) under the UI effect root, to be played later.</summary>
        public static async UniTask<GameObject> PreLoadEffectInstance(EnumTransitonEffect effect)
        {
            var instance = await Addressables.InstantiateAsync("Transition_" + effect, App.Make<MonoBridge>().UIEffectRoot).ToUniTask();
            instance.SetActive(false);
            return instance;
        }

        /// <summary>Plays the effect (the one made ready, or a new one); it is gone once played.</summary>
        public static async UniTask PlayTransition(EnumTransitonEffect effect, GameObject effectInstance = null,
            Action<GameObject> onAnimationLoop = null, Action<GameObject> onAnimationExit = null)
        {
            var instance = effectInstance != null ? effectInstance : await PreLoadEffectInstance(effect);
            instance.SetActive(true);
            await UniTask.Delay(TimeSpan.FromSeconds(CoverSeconds));
            onAnimationLoop?.Invoke(instance);
            await UniTask.Delay(TimeSpan.FromSeconds(CoverSeconds));
            instance.SetActive(false);
            onAnimationExit?.Invoke(instance);
            Object.Destroy(instance);
        }
    }
}
