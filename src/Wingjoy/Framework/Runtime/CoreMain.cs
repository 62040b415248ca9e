using System;
using CatLib;
using CatLib.EventDispatcher;
using UnityEngine;
using Wingjoy.Framework.Runtime.HotFix;

namespace Wingjoy.Framework.Runtime
{
    /// <summary>
    /// 框架启动
    /// The framework's boot object in the scene: it registers the game's services in the container, makes
    /// the hot-fix entrance (the class UIEntrance of the hot-fix assembly), calls its Launcher once and its
    /// Update every frame.
    /// </summary>
    public class CoreMain : MonoBehaviour
    {
        private const string EntranceTypeName = "UIEntrance";

        private WingjoyFrameworkHotFixComponent m_HotFixEntrance;

        private void Awake()
        {
            CoreHotFix.UI.Reset();
            RegisterServices();
            var entranceType = typeof(CoreMain).Assembly.GetType(EntranceTypeName);
            if (entranceType == null)
            {
                Debug.LogWarning("The hot-fix entrance " + EntranceTypeName + " is not in this build.");
                return;
            }
            m_HotFixEntrance = (WingjoyFrameworkHotFixComponent)Activator.CreateInstance(entranceType);
        }

        private void Start()
        {
            m_HotFixEntrance?.Launcher();
        }

        private void Update()
        {
            m_HotFixEntrance?.Update();
        }

        /// <summary>The game's services, made from the container by App.Make.</summary>
        private static void RegisterServices()
        {
            App.Singleton<IEventDispatcher, EventDispatcher>();
        }
    }
}
