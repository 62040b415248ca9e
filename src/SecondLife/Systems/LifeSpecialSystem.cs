using System.Linq;
using CatLib;
using CatLib.EventDispatcher;
using SecondLife.Data;
using SecondLife.Evnets;
using SecondLife.Game.LifeTalent;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Systems
{
    /// <summary>
    /// 人生特殊事件系统
    /// The special moments of a life, each raised on the event dispatcher when it comes (Show…) and when the player
    /// is done with it (Hide…). This system brings the strange dream: once a life, at the turn of a year of a
    /// self player of DreamMinAge or more, with the chance DreamChance; and, to a self player with the talent 青梅竹马,
    /// the childhood friend at QingMeiZhuMaAge.
    /// </summary>
    public static class LifeSpecialSystem
    {
        public const string ShowMiddleExam = "LifeSpecialSystem.ShowMiddleExam";
        public const string HideMiddleExam = "LifeSpecialSystem.HideMiddleExam";
        public const string ShowHighExam = "LifeSpecialSystem.ShowHighExam";
        public const string HideHighExam = "LifeSpecialSystem.HideHighExam";
        public const string ShowStrangeDream = "LifeSpecialSystem.ShowStrangeDream";
        public const string HideStrangeDream = "LifeSpecialSystem.HideStrangeDream";
        public const string ShowMarriage = "LifeSpecialSystem.ShowMarriage";
        public const string HideMarriage = "LifeSpecialSystem.HideMarriage";
        public const string ShowQingMeiZhuMaTalent = "LifeSpecialSystem.ShowQingMeiZhuMaTalent";
        public const string AnotherWayBecomeArt = "LifeSpecialSystem.AnotherWayBecomeArt";
        public const string HideAnotherWayBecomeArt = "LifeSpecialSystem.HideAnotherWayBecomeArt";
        public const string ShowSingExam = "LifeSpecialSystem.ShowSingExam";
        public const string ShowDanceExam = "LifeSpecialSystem.ShowDanceExam";
        public const string CarRaceRenewalThing = "LifeSpecialSystem.CarRaceRenewalThing";
        public const string OutPrisonReleaseUI = "LifeSpecialSystem.OutPrisonReleaseUI";

        /// <summary>The youngest age that dreams the strange dream, and the chance of it each year.</summary>
        public const int DreamMinAge = 6;

        public const double DreamChance = 0.05;

        /// <summary>The omen talent 青梅竹马, and the age at which a self player who has it meets the childhood friend.</summary>
        public const string QingMeiZhuMaGuid = "QingMeiZhuMa";

        public const int QingMeiZhuMaAge = 5;

        /// <summary>Listens to the turn of the year on the message bus.</summary>
        public static void Register()
        {
            App.Make<IMessageBus>().RegisterEventHandler<EventNextYear>(OnNextYear);
        }

        private static void OnNextYear(EventNextYear ev)
        {
            var player = LifePlayer.SelfPlayer;
            if (player != null && !player.IsDead && player.Age.Value == QingMeiZhuMaAge && HasQingMeiZhuMa())
            {
                App.Make<IEventDispatcher>().Raise(ShowQingMeiZhuMaTalent);
            }
            if (player == null || player.IsDead || player.StrangeDreamed || player.Age.Value < DreamMinAge)
            {
                return;
            }
            if (App.Make<IFixedRandom>().Range(0.0, 1.0) < DreamChance)
            {
                App.Make<IEventDispatcher>().Raise(ShowStrangeDream);
            }
        }

        /// <summary>True when 青梅竹马 is equipped and usable and works at a level above none.</summary>
        private static bool HasQingMeiZhuMa()
        {
            var talents = App.Make<TalentCenter>();
            var loaded = talents.GetLoadedTalents(true);
            return loaded.Values.Any(t => t.TalentGuid == QingMeiZhuMaGuid && talents.GetFinalLv(t, loaded) > 0);
        }
    }
}
