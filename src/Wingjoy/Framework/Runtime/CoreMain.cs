using System;
using System.Collections.Generic;
using System.IO;
using CatLib;
using CatLib.EventDispatcher;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.CatlibBridge;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Data.DailySign;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeTalent;
using SecondLife.Game.LifeWeekOrder;
using SecondLife.Helper;
using SecondLife.Systems;
using SecondLife.UI;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Implement;
using UnityEngine;
using Wingjoy.Framework.Runtime.Ads;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.Localization;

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
        private WingjoyFrameworkHotFixComponent m_HotFixEntrance;

        /// <summary>Whether the boot makes the hot-fix entrance (the scene always does; a host may start the services alone).</summary>
        public static bool LaunchEntrance = true;

        /// <summary>The ads (reward videos).</summary>
        public static AdsComponent Ads { get; } = new AdsComponent();

        private void Awake()
        {
            CoreHotFix.UI.Reset();
            new GameObject("Splash").AddComponent<Splash.SplashComponent>();
            RegisterServices();
            if (LaunchEntrance)
            {
                m_HotFixEntrance = new UIEntrance();
            }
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
            App.Singleton<IEventStore, SQLLiteEventStore>();
            App.Singleton<IFixedRandom, FixedRandom>();
            App.Singleton<IRepository, Repository>();
            App.Singleton<IMessageBus, MessageBus>();
            App.Singleton<ILifeDashboard, LifeDashboard>();
            App.Singleton<MonoBridge>(() => new GameObject("MonoBridge").AddComponent<MonoBridge>());
            App.Singleton<Main>(() => new GameObject("Main").AddComponent<Main>());
            App.Singleton<PhotoHelper, PhotoHelper>();
            App.Singleton<DailySignCenter, DailySignCenter>();
            App.Singleton<AchivementTaskCenter, AchivementTaskCenter>();
            App.Singleton<DialogQueue, DialogQueue>();
            App.Singleton<UnlockData, UnlockData>();
            App.Singleton<LifeCondition, LifeCondition>();
            App.Singleton<Influence, Influence>();
            App.Singleton<ILifeEventHander, LifeEventHander>();
            App.Singleton<UIActivityEventHelper, UIActivityEventHelper>();
            App.Singleton<AudioManager, AudioManager>();
            App.Singleton<TalentCenter, TalentCenter>();
            LifeSpecialSystem.Register();
            LifeYearSystem.Register();
            UnityEngine.UI.LoopScrollPrefabSource.CellFactory = LoopScrollHistoryIndex.MakeCell;
            PhotoHelper.Register();
        }

        /// <summary>
        /// 多语言
        /// The texts of the current language, read from the table Data/Localization/{Language}.json.
        /// </summary>
        public static class Loc
        {
            private static Dictionary<string, string> s_Texts;

            public static Language Language { get; } = Language.zh_CN;

            /// <summary>The text of a key; a key the table lacks comes back as it is, and is logged.</summary>
            public static string GS(string key)
            {
                if (s_Texts == null)
                {
                    var path = Path.Combine(AppContext.BaseDirectory, "Data", "Localization", Language + ".json");
                    s_Texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(path));
                }
                if (key != null && s_Texts.TryGetValue(key, out var text))
                {
                    return text;
                }
                Debug.LogWarning("No " + Language + " text for " + key);
                return key;
            }
        }
    }
}
