/*
 * Fills the shared GeneralActivityUIForm layout with six entertainment entries. OnInit creates one
 * button per activity through LoadGenericButton, and each OnOpen re-evaluates them through
 * CheckActivityInCity. CheckResult, the callback for every check, sorts each shown activity name
 * into an active or an inactive list. OnOpen then moves the matching CacheItems to the end of
 * their parent, active ones first. Most buttons fade this form out and open another panel. Super
 * Brain first walks through fee dialogs and charges the entry fee, and Travel is refused while the
 * TravelOutThisYear behavior is triggered.
 */
using CatLib;
using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Game;
using SecondLife.Game.LifeAudio;
using SecondLife.Definition;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeSuperBrain;
using SecondLife.Helper;
using static SecondLife.Data.Life;
using SecondLife.API;
using SecondLife.UI;
using SecondLife;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using TMPro;
using Wingjoy.Framework.Runtime.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime;
using static Wingjoy.Framework.Runtime.CoreMain;
using Object = System.Object;
using Quaternion = UnityEngine.Quaternion;
using Vector3 = UnityEngine.Vector3;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class RecreationPanelLogic : GeneralActivityUIForm
    {
        #region

        /// <summary>
        /// Activity names are filled by CheckResult during OnOpen and cleared at the start of each
        /// open. They are also used to look up CacheItems, so they must match the names given to
        /// LoadGenericButton and CheckActivityInCity.
        /// </summary>
        private List<string> ActiveActivities = new List<string>();
        private List<string> InActiveActivities = new List<string>();

        #endregion

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            LoadBar();
            LoadLotteryTicketStation();
            LoadSuperBrain();
            LoadTravel();
            LoadCardStore();
            LoadRacingVenue();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_TitleLabelTextMeshProUGUI.text = Loc.GS("[RecreationPanelLogic.EntertainmentT]");
            // Clearing first matters because CheckResult only appends. Without it, names from
            // earlier opens would pile up and be moved again.
            ActiveActivities.Clear();
            InActiveActivities.Clear();
            CheckBar();
            CheckLotteryTicketStation();
            CheckSuperBrain();
            CheckTravel();
            CheckCardStore();
            CheckRacingVenue();
            // Calling SetAsLastSibling on each name in turn leaves the active items in check
            // order, with the inactive ones after them. For example, if only Travel is inactive,
            // the order ends as Bar, LotteryTicketStation, SuperBrain, CardStore, RacingVenue,
            // Travel. Names that reached neither list are not moved and stay ahead of these.
            foreach (var VARIABLE in ActiveActivities)
            {
                CacheItems[VARIABLE].transform.SetAsLastSibling();
            }

            foreach (var VARIABLE in InActiveActivities)
            {
                CacheItems[VARIABLE].transform.SetAsLastSibling();
            }
        }


        #region 超级大脑

        private void LoadSuperBrain()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_SuperBrain"), "SuperBrain",
                (() =>
                {
                    // A click is refused with the NumEnough dialog only when DebugClose is true
                    // and GotoSuperBrain is already triggered. With DebugClose false, the intro is
                    // shown every time.
                    if (CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.GotoSuperBrain)
                        && CustomHelper.DebugClose)
                    {
                        DialogFactory.Dialog().SetTitle(Constant.LocStr.SuperBrain)
                            .AddText(Loc.GS("[SuperBrain.NumEnough]"))
                            .Show(EnumDialogPriorityType.High, null, EnumSfxAudio.Notice);
                    }
                    else
                    {
                        // The behavior is triggered as soon as the intro opens, before the player
                        // chooses. Choosing LetMeThink therefore still counts for the check above.
                        CurrentLife.TriggerBehavior(Constant.YearBehavior.GotoSuperBrain);
                        var rule = DatabaseSet.GetDatabase<NumericalDatabase>().SuperBrainRule;
                        // The intro format receives QuestionNum twice, as its first and fourth
                        // arguments, around CompetitorNum and StartGetBonusQuestionNumCondition.
                        DialogFactory.Dialog(EnumDialogType.IfElse).SetTitle(Constant.LocStr.SuperBrain)
                            .AddText(string.Format(Loc.GS("[SuperBrain.IntroduceFormat]"), rule.QuestionNum,
                                rule.CompetitorNum, rule.StartGetBonusQuestionNumCondition, rule.QuestionNum),
                                TextAlignmentOptions.Left, 675f)
                            .AddText(string.Format(Loc.GS("[SuperBrain.EntryFee]"),
                                CustomHelper.MoneyFormat(rule.EntryFee)))
                            .AddText(Loc.GS("[SuperBrain.ConfirmInContest]"))
                            .AddOption(Loc.GS("[SuperBrain.Participate]"), () =>
                            {
                                // The balance check applies only when DebugClose is true.
                                // Otherwise the confirmation is shown whatever the Money value is.
                                if (CustomHelper.DebugClose && LifePlayer.SelfPlayer.Money.Value < rule.EntryFee)
                                {
                                    DialogFactory.Dialog().SetTitle(Constant.LocStr.SuperBrain)
                                        .AddText(Loc.GS("[SuperBrain.MoneyNotEnough]"))
                                        .Show(EnumDialogPriorityType.High, null, EnumSfxAudio.Notice);
                                    return;
                                }

                                DialogFactory.Dialog(EnumDialogType.IfElse).SetTitle(Constant.LocStr.SuperBrain)
                                    .AddText(string.Format(Loc.GS("[SuperBrain.WillReduceFee]"),
                                        CustomHelper.MoneyFormat(rule.EntryFee)))
                                    .AddOption(Constant.LocStr.OK, async () =>
                                    {
                                        // The fee is subtracted and recorded as a negative
                                        // SuperBrain bill before the fade is awaited and
                                        // SuperBrainPanel is opened.
                                        LifePlayer.SelfPlayer.MoneyModifyEvent(-rule.EntryFee);
                                        CurrentLife.RecordBill(EnumBillEntry.SuperBrain, -rule.EntryFee);
                                        await UIAnim.HideFade(GameObject);
                                        CoreHotFix.UI.Open<SuperBrainPanel>(OpenMode.TopSwitch);
                                    })
                                    .AddOption(Constant.LocStr.LetMeThink)
                                    .Show(EnumDialogPriorityType.High, null, EnumSfxAudio.Notice);
                            })
                            .AddOption(Constant.LocStr.LetMeThink)
                            .Show(EnumDialogPriorityType.High, null, EnumSfxAudio.Notice);
                    }
                }), default, true, 470f, 60, TextAlignmentOptions.Left, true, false);
        }

        #endregion

        #region 酒吧

        private void LoadBar()
        {
            // Bar opens its panel immediately, without fading this form, and passes
            // EnumActivitiesType.Bar to the open call.
            LoadGenericButton(iconAtlas.GetSprite("Img_BarIcon"), "Bar",
                (() => { CoreHotFix.UI.Open<BookStoreCoffeeBarPanel>(OpenMode.TopSwitch, EnumActivitiesType.Bar); }));
        }

        #endregion

        #region 彩票站

        private void LoadLotteryTicketStation()
        {
            LoadGenericButton(iconAtlas.GetSprite("img_Lottery"), "LotteryTicketStation",
                (() =>
                {
                    // The lottery music starts before the panel opens. The button's own sound is
                    // BuyTicket, given through the sfxAudio argument.
                    App.Make<AudioManager>().Play(EnumSfxAudio.LotteryMusic);
                    CoreHotFix.UI.Open<LotteryTicketStationPanel>(OpenMode.TopSwitch);
                }), sfxAudio: EnumSfxAudio.BuyTicket);
        }

        #endregion

        #region 旅游

        private void LoadTravel()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_TravelIcon"), "Travel", (async () =>
            {
                // When TravelOutThisYear is triggered, a click only shows a notice and leaves this
                // form visible.
                if (CurrentLife.IsBehaviorTriggered("TravelOutThisYear"))
                {
                    DialogFactory.Dialog().SetTitle(Loc.GS("[Travel.Titel]"))
                        .AddText(Loc.GS("[Travel.TravelOut]"))
                        .Show(
                            EnumDialogPriorityType.High, null, EnumSfxAudio.Notice
                        );
                }
                else
                {
                    await UIAnim.HideFade(GameObject);
                    // The behavior is read again after the fade because other code can run during
                    // the await. If it became triggered meanwhile, TravelPanel is not opened.
                    if (!CurrentLife.IsBehaviorTriggered("TravelOutThisYear"))
                    {
                        CoreHotFix.UI.Open<TravelPanel>(OpenMode.TopSwitch);
                    }
                }
            }), default, true, 470f, 60, TextAlignmentOptions.Left, true, false);
        }

        #endregion

        #region 卡牌铺

        private void LoadCardStore()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_CardStore_Icon"), "CardStore",
                (async () =>
                {
                    // Card store and racing venue both await the fade-out before opening their
                    // panel, unlike Bar and the lottery station.
                    await UIAnim.HideFade(GameObject);
                    CoreHotFix.UI.Open<CardStorePanel>(OpenMode.TopSwitch);
                }), default, true, 470f, 60, TextAlignmentOptions.Left, true, false);
        }

        #endregion

        #region 赛车场

        private void LoadRacingVenue()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_CarRacePlace"), "RacingVenue",
                (async () =>
                {
                    await UIAnim.HideFade(GameObject);
                    CoreHotFix.UI.Open<RacingVenuePanel>(OpenMode.TopSwitch);
                }), default, true, 470f, 60, TextAlignmentOptions.Left, true, false);
        }

        #endregion

        #region

        /// <summary>
        /// A hidden activity (isShow false) is added to neither list, and a shown but
        /// non-interactive one goes to InActiveActivities. A shown, interactive one goes to
        /// ActiveActivities, except SuperBrain when DebugClose is true, whose list depends on a
        /// stored roll.
        /// </summary>
        private void CheckResult(bool isShow, bool isInteractive, string acName)
        {
            if (isShow)
            {
                if (isInteractive)
                {
                    if (acName == "SuperBrain")
                    {
                        if (CustomHelper.DebugClose)
                        {
                            // The roll is stored as user data of the SuperBrain.NumEnough
                            // behavior, so SatisfyProbility(45) is only called while that data is
                            // null. Later opens reuse the stored result.
                            var result =
                                CurrentLife.GetTriggerBehaviorUserData("SuperBrain.NumEnough");
                            if (result == null)
                            {
                                if (CustomHelper.SatisfyProbility(45))
                                {
                                    result = true;
                                }
                                else
                                {
                                    result = false;
                                }

                                CurrentLife.TriggerBehavior("SuperBrain.NumEnough",
                                    result);
                            }

                            // The stored value is an object, and the pattern is true matches only
                            // a boxed true. False or any non-bool value sends SuperBrain to the
                            // inactive list.
                            if (result is true)
                            {
                                ActiveActivities.Add(acName);
                            }
                            else
                            {
                                InActiveActivities.Add(acName);
                            }
                        }
                        else
                        {
                            ActiveActivities.Add(acName);
                        }
                    }
                    else
                    {
                        ActiveActivities.Add(acName);                   
                    }
                }
                else
                {
                    InActiveActivities.Add(acName);
                }
            }
        }

        private void CheckSuperBrain()
        {
            // Super Brain is checked against EnumActivitiesType.BookStore rather than a type of
            // its own.
            CheckActivityInCity("SuperBrain", Constant.LocStr.SuperBrain, new List<EnumActivitiesType>()
            {
                EnumActivitiesType.BookStore
            }, callBack: CheckResult);
        }

        private void CheckTravel()
        {
            // Travel, card store and bar take their display names from CurrentLife, while the
            // other three use localized strings.
            CheckActivityInCity("Travel", CurrentLife.TravelName, new List<EnumActivitiesType>()
            {
                EnumActivitiesType.Map
            }, callBack: CheckResult);
        }

        private void CheckCardStore()
        {
            CheckActivityInCity("CardStore", CurrentLife.GameCardStoreName, new List<EnumActivitiesType>()
            {
                EnumActivitiesType.CardStore
            }, callBack: CheckResult);
        }

        private void CheckLotteryTicketStation()
        {
            CheckActivityInCity("LotteryTicketStation", Loc.GS("[LotteryTicketStation.Title]"),
                new List<EnumActivitiesType>()
                {
                    EnumActivitiesType.LotteryShop
                }, callBack: CheckResult);
        }

        private void CheckBar()
        {
            CheckActivityInCity("Bar", CurrentLife.BarName, new List<EnumActivitiesType>()
            {
                EnumActivitiesType.Bar
            }, callBack: CheckResult);
        }

        private void CheckRacingVenue()
        {
            // This check passes no activity-type list, unlike the other five.
            CheckActivityInCity("RacingVenue", Loc.GS("[LifePlayerCarRace.CarMatchT]"),
                callBack: CheckResult);
        }

        #endregion
    }
}
