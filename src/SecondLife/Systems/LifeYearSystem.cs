using System.Linq;
using CatLib;
using CatLib.EventDispatcher;
using SecondLife.API;
using SecondLife.Commands;
using SecondLife.Game.LifeCareer;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Evnets;
using SecondLife.Game.LifeStarCareer;
using Newtonsoft.Json;
using SecondLife.Helper;
using SecondLife.UI;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Implement;

namespace SecondLife.Systems
{
    /// <summary>
    /// 年度系统
    /// What the turn of a year brings to the people of the life: whoever has no health left dies of illness, and from
    /// OldAge on each year may be the last (the chance grows by OldAgeChanceStep a year). A death is told on the
    /// screen: the self player's ends the life (the main screen's dead state), another's is news with a funeral.
    /// The school year brings its exams and the art offer (SchoolEvents); a year that brings a study or career honour
    /// puts the red point on the Job button (RedPointStudyCareerPanel). A prisoner's term is a year shorter; the self
    /// player who has served it is free (InPrisonChangeBtnState with true, OutPrisonReleaseUI). A single self player's parents urge a
    /// blind date at MarriageUrgeAges. The year the self player turns RatePromptAge on the main screen asks, once a save, for a rating of the game; a star's company
    /// may make an offer (CompanyEventChance).
    /// </summary>
    public static class LifeYearSystem
    {
        /// <summary>The age from which a year may be the last, and how much the chance grows each year after.</summary>
        public const int OldAge = 75;

        public const double OldAgeChanceStep = 0.05;

        /// <summary>The age at which the self player's turn of the year asks, once a save, for a rating of the game.</summary>
        public const int RatePromptAge = 18;

        private const string RatePromptKey = "TapScorePrompted";

        /// <summary>The ages at which the parents of a single self player urge a blind date (the first time, the second).</summary>
        public static readonly int[] MarriageUrgeAges = { 28, 32 };

        /// <summary>The chance, each year, that a star's company makes one of its offers (an order, a course, a shared stage, a party).</summary>
        public const double CompanyEventChance = 0.3;

        /// <summary>Listens to the turn of the year and to deaths on the message bus.</summary>
        public static void Register()
        {
            var bus = App.Make<IMessageBus>();
            bus.RegisterEventHandler<EventNextYear>(OnNextYear);
            bus.RegisterEventHandler<EventPlayerDeath>(OnPlayerDeath);
        }

        private static void OnNextYear(EventNextYear ev)
        {
            var self = LifePlayer.SelfPlayer;
            if (!self.IsDead && self.Age.Value == RatePromptAge && DialogEventPanel.IsInMainPanel && PlayerPrefs.GetInt(RatePromptKey, 0) == 0)
            {
                PlayerPrefs.SetInt(RatePromptKey, 1);
                App.Make<IEventDispatcher>().Raise(Life.PutTapSorce);
            }
            if (!self.IsDead)
            {
                SchoolEvents(self);
            }
            if (!self.IsDead && (self.GetStudyRewardsThisYear().Count > 0 || self.GetCareerRewardsThisYear().Count > 0))
            {
                Constant.UIMsg.RedPointStudyCareerPanel.LifeEventDispatcherRaiseEvent(true);
            }
            int urge = System.Array.IndexOf(MarriageUrgeAges, self.Age.Value);
            if (!self.IsDead && urge >= 0 && self.IsSingle())
            {
                App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.ShowMarriage, urge + 1);
            }
            var random = App.Make<IFixedRandom>();
            if (!self.IsDead && self.StarCore.Contract != null && random.Range(0.0, 1.0) < CompanyEventChance)
            {
                CompanyEvent(self, random);
            }
            foreach (var prisoner in ((Repository)App.Make<IRepository>()).GetAll<LifePlayer>().Where(p => !p.IsDead && p.IsPrisoner()).ToList())
            {
                prisoner.EventPrisonTime(-1);
                if (prisoner.IsPlayerSelf && !prisoner.IsPrisoner())
                {
                    Constant.UIMsg.InPrisonChangeBtnState.LifeEventDispatcherRaiseEvent(true);
                    App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.OutPrisonReleaseUI);
                }
            }
            var bus = App.Make<IMessageBus>();
            foreach (var player in ((Repository)App.Make<IRepository>()).GetAll<LifePlayer>().Where(p => !p.IsDead).ToList())
            {
                string cause;
                if (player.Health.Value <= 0)
                {
                    cause = "Illness";
                }
                else if (player.Age.Value >= OldAge && random.Range(0.0, 1.0) < (player.Age.Value - OldAge + 1) * OldAgeChanceStep)
                {
                    cause = "OldAge";
                }
                else
                {
                    continue;
                }
                string content = player.IsPlayerSelf
                    ? string.Format(CoreMain.Loc.GS("[Death.Self" + cause + "Content]"), player.Age.Value)
                    : string.Format(CoreMain.Loc.GS("[Death.Other" + cause + "Content]"), player.GetAppellationAndName(), player.Age.Value);
                bus.SendCommand(new CommandPlayerDeath
                {
                    TargetID = player.ID,
                    Title = CoreMain.Loc.GS("[Death." + cause + "Title]"),
                    Content = content,
                    DeathReason = CoreMain.Loc.GS("[Death." + cause + "Reason]"),
                });
            }
        }

        /// <summary>
        /// The exams of the school year that begins: the middle exam in the last middle-school year, the art exam of
        /// an art student and the high exam in the last high-school year (and a repeated one); at the start of high
        /// school the parents may offer the art path, as the middle exam's total went (ChooseToBeArtStudent holds the
        /// total until the offer is answered). On entering the game (again) those of the year not done yet come
        /// again: the middle exam without its scores, the offer not answered, the art exam with no school chosen, the
        /// high exam while the last high-school year lasts (with its scores set, it opens the application).
        /// </summary>
        public static void SchoolEvents(LifePlayer self, bool again = false)
        {
            var dispatcher = App.Make<IEventDispatcher>();
            switch (self.CurrentGrade)
            {
                case EnumGrade.Middle3:
                    if (self.SchoolHistory[self.SchoolHistory.Count - 1].Scores.Count == 0)
                    {
                        dispatcher.Raise(LifeSpecialSystem.ShowMiddleExam);
                    }
                    break;
                case EnumGrade.High1:
                    var middle = self.SchoolHistory.FindLast(record => record.Stage == SchoolStage.MiddleSchool);
                    if (again && Life.CurrentLife.GetTriggerBehaviorUserData(Constant.LocStr.ChooseToBeArtStudent) is int total)
                    {
                        dispatcher.Raise(LifeSpecialSystem.AnotherWayBecomeArt, total);
                    }
                    else if (!again && self.ArtType == ArtType.None && middle != null && middle.Scores.Count > 0)
                    {
                        Life.CurrentLife.TriggerBehavior(Constant.LocStr.ChooseToBeArtStudent, middle.Scores.Sum());
                        dispatcher.Raise(LifeSpecialSystem.AnotherWayBecomeArt, middle.Scores.Sum());
                    }
                    break;
                case EnumGrade.High3:
                case EnumGrade.HighRepeat:
                    if (self.ArtType == ArtType.Sing && string.IsNullOrEmpty(self.ArtSchoolGuid))
                    {
                        dispatcher.Raise(LifeSpecialSystem.ShowSingExam);
                    }
                    else if (self.ArtType == ArtType.Dance && string.IsNullOrEmpty(self.ArtSchoolGuid))
                    {
                        dispatcher.Raise(LifeSpecialSystem.ShowDanceExam);
                    }
                    dispatcher.Raise(LifeSpecialSystem.ShowHighExam);
                    break;
            }
        }

        /// <summary>The company makes one of its offers at random: kept as the year's behaviour (its data as JSON) and raised.</summary>
        private static void CompanyEvent(LifePlayer star, IFixedRandom random)
        {
            string key;
            object offer;
            switch (random.Range(0, 4))
            {
                case 0:
                    key = Constant.LocStr.BigCompanyOrderContractData;
                    offer = ConfirmJobOrder.Draw(star);
                    break;
                case 1:
                    key = Constant.LocStr.BigCompanyGrowArrange;
                    offer = GrowArrange.Draw(star);
                    break;
                case 2:
                    key = Constant.LocStr.BigCompanyCoStage;
                    offer = StarNPC.Draw(star);
                    break;
                default:
                    key = Constant.LocStr.BigCompanyParty;
                    offer = CompanyPartData.Draw(star);
                    break;
            }
            if (offer == null)
            {
                return;
            }
            Life.CurrentLife.TriggerBehavior(key, JsonConvert.SerializeObject(offer));
            App.Make<IEventDispatcher>().Raise(key);
        }

        private static void OnPlayerDeath(EventPlayerDeath ev)
        {
            var player = App.Make<IRepository>().Get<LifePlayer>(ev.AggregateID);
            if (player.IsPlayerSelf)
            {
                Constant.UIMsg.MainPanelPlayerDeadState.LifeEventDispatcherRaiseEvent();
                return;
            }
            App.Make<IEventDispatcher>().Raise(LifePlayer.OtherDeathEvent,
                new LifePlayer.DeadInfo { DeadID = player.ID, DeadAppellation = player.Appellation });
        }
    }
}
