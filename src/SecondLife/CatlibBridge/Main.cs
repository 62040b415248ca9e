using System.Linq;
using CatLib;
using CatLib.EventDispatcher;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Systems;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.U2D;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Helper;
using WingjoyEventSource.Runtime.Implement;

namespace SecondLife.CatlibBridge
{
    /// <summary>
    /// 游戏主入口
    /// Brings the game's systems up at the start (the saved life is continued when there is one), loads the assets
    /// put off until then, and raises again the behaviours a life left waiting for an answer.
    /// </summary>
    public class Main : MonoBehaviour
    {
        /// <summary>Raised when the self player graduates and may look for a job.</summary>
        public const string GraduateEvent = "Main.GraduateEvent";

        /// <summary>The atlases loaded after the systems are up.</summary>
        private static readonly string[] s_DeferAtlases = { "IconAtlas", "GeneralAtlas", "ActivityAtlas" };

        /// <summary>
        /// The triggered behaviours that wait for the player's answer in a dialog (their listeners show it); a life
        /// saved while one was waiting asks again on entering.
        /// </summary>
        private static readonly string[] s_AnswerBehaviors =
        {
            Constant.LocStr.BigCompanyOrderContractData,
            Constant.LocStr.BigCompanyGrowArrange,
            Constant.LocStr.BigCompanyCoStage,
            Constant.LocStr.BigCompanyParty,
        };

        /// <summary>Set once the day's sign-in is dealt with (shown and closed, or not shown).</summary>
        public static bool HandleDailySignDone;

        /// <summary>True once LoadDeferAssets has loaded them all.</summary>
        public bool IsDeferAssetsLoaded { get; private set; }

        /// <summary>
        /// Brings the systems up, raising DatabaseInitSystem.LoadNotify with the progress (ending at 1); the saved life
        /// is continued when the store holds a player, else none is taken up (the new-life panel creates one).
        /// PlayerSystem.InitGame/InitGameDone are not raised here: at the start UIEntrance opens the first panels
        /// itself (and InitGameDone's handler would open the top bar and the main screen a second time); they come
        /// with a new life started from the game (LifePlayer.ContinueOrNewLife).
        /// </summary>
        public async UniTask InitSystems()
        {
            var dispatcher = App.Make<IEventDispatcher>();
            dispatcher.Raise(DatabaseInitSystem.LoadNotify, 0.3f);
            await UniTask.Yield();
            if (App.Make<ILifeDashboard>().PlayerID != 0)
            {
                await GameLoad();
            }
            dispatcher.Raise(DatabaseInitSystem.LoadNotify, 1f);
        }

        /// <summary>Continues the life the store holds: Life.CurrentLife and LifePlayer.SelfPlayer come from it.</summary>
        public UniTask GameLoad()
        {
            Life.Load();
            return UniTask.CompletedTask;
        }

        /// <summary>
        /// Writes the state of the life in play, with the behaviours of its year, to the store, so that it is kept as
        /// it stands before the store leaves its world.
        /// </summary>
        public void SaveBehaviorData()
        {
            var events = WingjoyEventCache.GetEventList();
            if (events.Count > 0)
            {
                App.Make<IEventStore>().Save(events);
            }
            App.Make<IRepository>().Flush();
        }

        /// <summary>
        /// Drops what the systems hold of the world left, after the store changed world: the events not saved yet,
        /// and the aggregates, which the repository reads again from the world now current.
        /// </summary>
        public void ResetSystems()
        {
            WingjoyEventCache.GetEventList().Clear();
            ((Repository)App.Make<IRepository>()).Load();
        }

        /// <summary>Starts loading the deferred assets; IsDeferAssetsLoaded turns true when they are in.</summary>
        public void LoadDeferAssets()
        {
            LoadDeferAssetsAsync().Forget();
        }

        private async UniTaskVoid LoadDeferAssetsAsync()
        {
            foreach (var atlas in s_DeferAtlases)
            {
                await Addressables.LoadAssetAsync<SpriteAtlas>(atlas);
            }
            IsDeferAssetsLoaded = true;
        }

        /// <summary>
        /// Raises again each behaviour of the current life that still waits for an answer, so that its dialog comes
        /// up (enterGame: called on entering the game, when the school events of the year not done yet come again too).
        /// </summary>
        public UniTask CheckUnHandledBehavior(bool enterGame)
        {
            var dispatcher = App.Make<IEventDispatcher>();
            foreach (var behavior in s_AnswerBehaviors.Where(b => Life.CurrentLife.IsBehaviorTriggered(b)))
            {
                dispatcher.Raise(behavior);
            }
            if (enterGame && !LifePlayer.SelfPlayer.IsDead)
            {
                LifeYearSystem.SchoolEvents(LifePlayer.SelfPlayer, true);
            }
            return UniTask.CompletedTask;
        }
    }
}
