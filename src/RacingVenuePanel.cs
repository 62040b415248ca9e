/*
 * Builds the racing venue activity screen from three buttons: a ticket window, a race track and a
 * team office. OnInit creates the buttons once. OnOpen fetches the venue's year data and refreshes
 * button labels and states, so the ticket and office handlers need OnOpen to have run first. Each
 * click opens chained dialogs whose options call into the player, year data and race systems.
 * Races run through CarRace and are awaited before results, fees, durability and health changes
 * are applied, and the team office runs a question exam whose pass signs the player as a racer.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using Cysharp.Threading.Tasks;
using CatLib;
using DG.Tweening;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeCarRace;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeQuestion;
using SecondLife.Game.LifeYearData;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;
using WingjoyEventSource.Runtime;
using WingjoyEventSource.Runtime.API;
using Random = UnityEngine.Random;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralActivityUIForm")]
    public class RacingVenuePanel : GeneralActivityUIForm
    {
        /// <summary>
        /// Venue state for the year (visit limits, fees, exam record); assigned in OnOpen and read
        /// by the ticket window and team office handlers.
        /// </summary>
        RacingVenueYearData yearData;
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            //售票窗口
            LoadRaceTicketWindow();
            //比赛场
            LoadRacePlace();
            //车队办公室
            LoadFleetOffice();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            m_TitleLabelTextMeshProUGUI.text = "赛车场";
            // Refetched on every open; the handlers below read this field instead of fetching it
            // themselves.
            yearData = YearData<RacingVenueYearData>.Instance;

            //办公室按钮开启
            SetBtn("FleetOffice", "车队办公室");
            // The track button depends on whether the player is a racer, so it is rechecked on
            // each open.
            CheckRacePlace();
        }
        /// <summary>
        /// 售票窗口
        /// </summary>
        void LoadRaceTicketWindow()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_CarRaceSellWin"), "RaceTicketWindow", OnRaceTicketWindowClick);
            SetBtn("RaceTicketWindow", "售票窗口");
        }
        //比赛场
        void LoadRacePlace()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_CarRaceGamePlace"), "RacePlace", () =>
            {
                // The click does nothing unless the current city has a car match.
                if (LifePlayer.SelfPlayer.IsCurCityCarMatch())
                {
                    var matchs = LifePlayer.SelfPlayer.GetCityMatchs();
                    if (matchs.Count > 1)
                    {
                        //多场比赛选择
                        var dialog = DialogFactory.Dialog().SetTitle("比赛场").AddText($"请选择先参加哪项赛事");
                        for (int i = 0; i < matchs.Count; i++)
                        {
                            var match = matchs[i];
                            // Each option captures its own match local, so the chosen option
                            // starts that match rather than whichever match the loop saw last.
                            dialog.AddOption(match.Name, () => StartMatch(new CarRaceData(match)));
                        }

                        dialog.AddOption(ConstantVariable.Constant.LocStr.LetMeThink).Show();
                        return;
                    }
                    // With a single match, the selection dialog is skipped and the confirmation
                    // dialog opens directly.
                    StartMatch(new CarRaceData(matchs[0]));

                }
            });
        }

        void StartMatch(CarRaceData matchData)
        {
            string matchName = matchData.Name;
            CarRaceCoreValue carRaceCoreData = LifePlayer.SelfPlayer.carRaceCore;
            
            // Automatic racing is offered only once the history holds a first place in a match
            // with the same name.
            bool hasMatchHis = carRaceCoreData.CarRaceMatchData.CarRaceMatchHis.Find(o => o.Name == matchData.Name && o.RankNum == 1) != null;
            var dialog = DialogFactory.Dialog().SetTitle("比赛场").AddText($"{matchData.Name}共7位参赛选手，跑满{matchData.CircleCount}圈游戏结束\n是否确定参加？");
            if (hasMatchHis)
            {
                dialog.AddOption("自动比赛", delegate
                        {
                        // Simulated rank: the sine term moves the base of 3 by up to ±2.05, and
                        // each match level above the car's level worsens the rank by one. For
                        // example, a sine of 0.5 with equal levels gives floor(4.025) = 4. The
                        // result is then clamped to 1..6.
                        int rank = (int)Mathf.Clamp(Mathf.Floor(2.05f * Mathf.Sin((float)App.Make<IFixedRandom>().Range(0d, 6.5, true)) + 3 + (int)matchData.RacingMatchLevel - (int)carRaceCoreData.RaceCarInfo.carLevel),1,6);
                        RaceEndMsg raceEndMsg = new RaceEndMsg
                        {
                            AutoGame = true,
                        };
                        LifePlayer.EndCarRaceAndRecord(LifePlayer.SelfPlayer, rank, matchName, raceEndMsg);
                        // The durability loss is a 50..70 roll, reduced by 10 per car level above
                        // the match level. For example, a roll of 60 with car level 3 and match
                        // level 1 gives 60 - 20 = 40, so 40 is removed.
                        LifePlayer.ChangeCarDurability(LifePlayer.SelfPlayer, -(App.Make<IFixedRandom>().Range(50, 70, true) - 10 * ((int)carRaceCoreData.RaceCarInfo.carLevel - (int)matchData.RacingMatchLevel)));
                        // Logs each AI entry's name and durability for debugging; this does not
                        // feed into the result.
                        for (int i = 0; i < matchData._alDatas.Count; i++)
                        {
                            DebugDev.LogError($"{matchData._alDatas[i].PlayerName}  {matchData._alDatas[i].PlayerName}" + $"{matchData._alDatas[i].AlDur} ");
                        }
                    });
            }
            // Manual racing plays the actual race through GoRace, and every player is offered this
            // option.
            dialog.AddOption("手动比赛", () => GoRace(matchData)).AddOption(ConstantVariable.Constant.LocStr.LetMeThink).Show();
        }

        void CheckRacePlace()
        {
            if (!LifePlayer.SelfPlayer.IsCarRacer())
            {
                // Non-racers still see the track button but with interactivity turned off; racers
                // get it active and clickable.
                SetBtn("RacePlace", "比赛场", true, false);
                return;
            }
            SetBtn("RacePlace", "比赛场");
        }


        /// <summary>
        /// Runs a manual race. It awaits CarRace.GameOver, logs the fastest lap when one exists and
        /// records the finishing rank under the match name. It then hands the result to
        /// AfterRaceMatch for repair fees, durability, sickness and health loss.
        /// </summary>
        async void GoRace(CarRaceData config)
        {
            
            var racerProcess = new CarRace(config);

            
            RaceEndMsg result = await racerProcess.GameOver();
            // FastestCircleTime is nullable and is only cast when it has a value.
            if (result.FastestCircleTime != null)
            {
                var time = (TimeSpan)result.FastestCircleTime;
                DebugDev.LogError($"最快圈速：{time.Minutes}:{time.Seconds}:{time.Milliseconds}");
            }

            if (result.IsGiveUp)
            {
                
                LifePlayer.EndCarRaceAndRecord(LifePlayer.SelfPlayer, result.Rank, config.Name, result);
            }
            else
            {
                LifePlayer.EndCarRaceAndRecord(LifePlayer.SelfPlayer, result.Rank, config.Name, result);
            }
            AfterRaceMatch(result, config.Name);

        }

        //车队办公室
        void LoadFleetOffice()
        {
            LoadGenericButton(iconAtlas.GetSprite("Img_CarRaceOffice"), "FleetOffice", OnFleetOfficeClick);
            SetBtn("FleetOffice", "车队办公室");
        }

        void SetBtn(string key, string btnLabel, bool active = true, bool inter = true)
        {
            // key must be a name already registered by LoadGenericButton; the label text lives on
            // the button's child named Label.
            Button b = CacheItems[key];
            b.transform.Find("Label").GetComponent<TextMeshProUGUI>().text = btnLabel;
            CustomHelper.SetButtonState(b, active, inter);
        }

        //售票窗口
         void OnRaceTicketWindowClick()
        {
            // Once the year's visit has been used up, only a warning is shown and neither service
            // can be chosen.
            if (yearData.CanShowTicketWindowDialog())
            {
                DialogFactory.Dialog().SetTitle("售票").AddText("欢迎来到赛车场！请问需要什么服务？")
                                        .AddOption("观看比赛", GoWatchRace)
                                        .AddOption("游玩卡丁车",PlayKarting)
                                        .AddOption(ConstantVariable.Constant.LocStr.LetMeThink).Show();
                return;
            }
            DialogFactory.Dialog(EnumDialogType.Warning).SetTitle("售票").AddText("你今年已经来过赛车场了，剩下的项目下一年再体验吧！")
                                                                                                                .Show();
        }
        //观看比赛
        void GoWatchRace()
        {
            DialogFactory.Dialog().SetTitle("观看比赛").AddText("是否支付" + $"{CustomHelper.MoneyFormat<int>(yearData.WatchRaceFee)}" + "元观看赛车比赛")
                                    .AddOption(ConstantVariable.Constant.LocStr.OK, () =>
                                                {
                                                    // The visit is recorded and the fee and mood applied
                                                    // only when the player can afford it; otherwise
                                                    // nothing changes.
                                                    if (LifePlayer.SelfPlayer.Money.Value >= yearData.WatchRaceFee)
                                                    {
                                                        yearData.RecordGoWatchRace();
                                                        LifePlayer.GoWatchCarRace(LifePlayer.SelfPlayer, yearData.WatchRaceFee, yearData.WatchRaceMood);
                                                        DialogFactory.Dialog(EnumDialogType.Warning).SetTitle("观看比赛").AddText($"你花费{CustomHelper.MoneyFormat<int>(yearData.WatchRaceFee)}元观看了这场激烈的赛车比赛后，感觉心潮澎湃，久久不能平静。")
                                                                                                                                                                                .Show();
                                                        return;
                                                    }
                                                    DialogFactory.Dialog(EnumDialogType.Warning).SetTitle("观看比赛").AddText("你的钱不足以支付费用！")
                                                                                                                    .Show();
                                                }).AddOption(ConstantVariable.Constant.LocStr.LetMeThink).Show();
            
        }
        //游玩卡丁车
        async void PlayKarting()
        {
            DialogFactory.Dialog().SetTitle("游玩卡丁车").AddText($"你要试玩卡丁车吗？这将会花费你{CustomHelper.MoneyFormat<int>(yearData.PlayKartingFee)}元")
                                    .AddOption(ConstantVariable.Constant.LocStr.OK, async () =>
                                                {
                                                    // Affordability is checked before the karting race
                                                    // starts, but the fee is deducted and the visit
                                                    // recorded only after the race's GameOver completes.
                                                    if (LifePlayer.SelfPlayer.Money.Value >= yearData.PlayKartingFee)
                                                    {
                                                        var racerProcess = new CarRace(LifePlayer.SelfPlayer.GetCarKartingRaceData());

                                                        RaceEndMsg result = await racerProcess.GameOver();

                                                        yearData.RecordPlayKarting();
                                                        LifePlayer.SelfPlayer.MoneyModifyEvent(-yearData.PlayKartingFee);
                                                        DialogFactory.Dialog(EnumDialogType.Warning).SetTitle("游玩卡丁车").AddText("你花费" + $"{CustomHelper.MoneyFormat<int>(yearData.PlayKartingFee)}" + "元体验了卡丁车。握住方向盘的瞬间，你忽感自己能驰向世界的任何一个角落……",false,true)
                                                                                                                                                                                        .Show();
                                                        // Refreshes the team office button label after
                                                        // karting.
                                                        SetBtn("FleetOffice", "车队办公室");
                                                        return;
                                                    }
                                                    DialogFactory.Dialog(EnumDialogType.Warning).SetTitle("游玩卡丁车").AddText("你的钱不足以支付费用！")
                                                                                                                    .Show();
                                                }).AddOption(ConstantVariable.Constant.LocStr.LetMeThink).Show();
        }



        /// <summary>
        /// 车队办公室
        /// </summary>
        void OnFleetOfficeClick()
        {
            // Checks run in a fixed order. An existing racer goes straight to the career panel. A
            // triggered YearsForceAbortExam behavior, set when a passed exam's contract is
            // accepted, signs the contract without a new exam. Otherwise the exam is offered only
            // when the year's FleetExamRateAccess allows it.
            if (LifePlayer.SelfPlayer.IsCarRacer())
            {
                DebugDev.LogError("打开车手职业界面");
                CoreHotFix.UI.Open<RacingCareerPanel>(Wingjoy.Framework.Runtime.HotFix.UI.OpenMode.TopSwitch);
                return;
            }
            if (Life.CurrentLife.IsBehaviorTriggered("YearsForceAbortExam"))
            {
                LifePlayer.SelfPlayer.CarRaceSignContract(LifePlayer.SelfPlayer, true);
                return;
            }
            if (yearData.FleetExamRateAccess)
            {
                //今年已参加过考试
                if (yearData.HadFleetExam)
                {
                    // A second exam in the same year is reachable only through an ad option.
                    DialogFactory.Dialog().SetTitle("车队办公室").AddText("今年已经参加过车手考试了,是否再次获取考试机会？")
                                    .AddAdOption(ConstantVariable.Constant.LocStr.OK, "入队考试", GotoCarRaceExam)
                                    .AddOption(ConstantVariable.Constant.LocStr.Cancel)
                                    .Show();
                    return;
                }
                //是否满足成为赛车手的条件
                if (LifePlayer.SelfPlayer.CheckBeCarRacerCondition())
                {
                    DialogFactory.Dialog().SetTitle("车队办公室").AddText("热气萨拉车队正在招新，经理出了几道赛车知识题，全部答对就能加入车队成为赛车手")
                                    .AddOption("让我试试", GotoCarRaceExam)
                                    .AddOption(ConstantVariable.Constant.LocStr.LetMeThink)
                                    .Show();
                    return;
                }
            }

            // Reached when exam access is off, or the player fails CheckBeCarRacerCondition and
            // has not yet taken the exam this year.
            DialogFactory.Dialog(EnumDialogType.Warning).SetTitle("车队办公室").AddText("车队办公区域闲人勿入")
                                                                                                        .Show();
        }
        void GotoCarRaceExam()
        {
            // Starts the exam without awaiting it, so the click handler returns immediately.
            ExamProcess().Forget();
        }
        /// <summary>
        /// Asks each fleet office question in turn and waits on each dialog until an option clears
        /// answering. The exam is aborted as soon as rightCount falls behind the number of
        /// questions asked. For example, a wrong second answer leaves rightCount at 1 against i + 1
        /// = 2.
        /// </summary>
        async UniTask ExamProcess()
        {
            bool answering = true;
            List<Question> allQues = DatabaseSet.GetDatabase<QuestionDatabase>().GetFleetOfficeQuestions();
            List<bool> resultList = new List<bool>();
            int rightCount = 0;
            IFixedRandom fixRandom = App.Make<IFixedRandom>();
            bool isForceAbortExam = false;
            //答题
            for (int i = 0; i < allQues.Count; i++)
            {
                Question question = allQues[i];
                answering = true;
                var dialog = DialogFactory.Dialog(EnumDialogType.Selection, EnumDialogStyle.OnlyVeryImportantQuestion)
                                .SetTitle("赛车知识考试")
                                .AddQuestionRightNum(3, resultList)
                                .AddText($"第{CustomHelper.ArabToChinese(i + 1)}题")
                                .AddImageReferenceAfterTitle(question.Icon, 300)
                                .AddText($"{question.Content}");

                // Screen position the correct option is moved to; it only drives the sibling move
                // and the log below.
                int rightIndex = fixRandom.Range(0, question.Answer.Count - 1);
                DebugDev.LogError($"第{rightIndex + 1}个是正确答案");
                for (int k = 0; k < question.Answer.Count; k++)
                {
                    // The first listed answer is the correct one; its button is moved to a random
                    // position instead of reordering the answer list.
                    bool isRight = k == 0;
                    dialog.AddOption(question.Answer[k], async () =>
                    {
                        if (isRight)
                        {
                            rightCount++;
                        }
                        else
                        {
                            //选错展示正确答案
                            for (int m = 0; m < dialog.Options.Count; m++)
                            {
                                // Removing every listener blocks further clicks while the correct
                                // answer stays highlighted for 1.5 seconds before the dialog is
                                // destroyed.
                                dialog.Options[m].onClick.RemoveAllListeners();
                            }
                            // Highlights the option built from answer 0, the correct one, by
                            // wrapping its text in green bold rich-text tags.
                            var txt = dialog.Options[0].transform.Find("Text").GetComponent<TextMeshProUGUI>();
                            txt.text = "正确答案: <color=green><b>" + txt.text + "</b></color>";
                            await UniTask.Delay(1500);

                            dialog.DestroyDialog();
                        }
                        // answering is cleared last, after the result is stored and rightCount
                        // updated, so the loop's check sees this answer.
                        resultList.Add(isRight);
                        answering = false;
                    }, default(EnumEventType), isRight);
                }
                //随机排序答案
                dialog.Options[0].transform.SetSiblingIndex(rightIndex);
                dialog.Show();
                // Suspends the exam until an option handler sets answering to false.
                await UniTask.WaitUntil(() => answering == false);

                //错误的提前结束
                if (i + 1 != rightCount)
                {
                    isForceAbortExam = true;
                    break;
                }
            }

            // Marks the exam as taken whether it passed or failed.
            yearData.RecoreHadFleetExam();

            var tempDialog = DialogFactory.Dialog().SetTitle("车队办公室");
            var resultContent = isForceAbortExam ? "车队所有题目必须全部答对，考试失败，车队拒绝了你的加入！" : "恭喜你答对了车队所有题目，是否要加入车队成为赛车手?";
            tempDialog.AddText(resultContent);
            if (isForceAbortExam)
            {
                // Failure offers an ad-gated retry and writes the failure text into the life
                // history.
                tempDialog.AddAdOption("再考一遍", "入队考试", GotoCarRaceExam)
                            .AddOption(ConstantVariable.Constant.LocStr.LetMeThink);
                Life.CurrentLife.HistoryRecordAdd(resultContent, EnumDecsribeStyle.Default);
            }
            else
            {
                tempDialog.AddOption(ConstantVariable.Constant.LocStr.OK, () =>
                {
                    // Accepting signs the contract and triggers YearsForceAbortExam, which
                    // OnFleetOfficeClick checks so that a later office click signs the contract
                    // directly.
                    LifePlayer.SelfPlayer.CarRaceSignContract(LifePlayer.SelfPlayer,true);
                    Life.CurrentLife.TriggerBehavior("YearsForceAbortExam",null,false);
                }).AddOption("算了");
            }

            tempDialog.Show();
        }

        void AfterRaceMatch(RaceEndMsg msg, string matchName)
        {
            // Applies the costs of a finished manual race. It charges for up to three repairs and
            // sets car durability to the race's final value. It may inflict sickness scaled by the
            // repair count, then removes health based on durability loss and repairs.
            IFixedRandom fixRandom = App.Make<IFixedRandom>();

            OnIntChanged hp = LifePlayer.SelfPlayer.GetRaceCarHp();
            int carLevel = (int)LifePlayer.SelfPlayer.GetRaceCarInfo().carLevel;
            // Durability lost as a whole percentage. For example, 75 of 100 gives 1 - 0.75 = 0.25,
            // which becomes 25.
            int raceHp = (int)(Math.Ceiling(Math.Round(1 - hp.Value * 1.0f / hp.Max, 2) * 100));
            // Cost per repair grows with the square of the car level. For example, level 2 gives
            // 210000 × (4 + 1) = 1,050,000.
            int carRepairFee = CustomHelper.Round(210000f * (Mathf.Pow(carLevel, 2) + 1));
            // Repairs beyond three are neither charged nor counted toward sickness or health loss.
            if (msg.RelifeTimes > 3) msg.RelifeTimes = 3;
            //修理费
            carRepairFee *= msg.RelifeTimes;
            //更新赛车数值
            var l = LifePlayer.SelfPlayer.GetRaceCarHp();
            // Passes the difference from the current value, so the change takes durability to
            // msg.CurHp.
            LifePlayer.ChangeCarDurability(LifePlayer.SelfPlayer, (int)msg.CurHp - l.Value);
            // Recomputed after the durability update; the health loss below uses this second
            // value.
            raceHp = (int)(Math.Ceiling(Math.Round(1 - hp.Value * 1.0f / hp.Max, 2) * 100));

            int cold = 35 * msg.RelifeTimes;
            int fracturedBone = 10 * msg.RelifeTimes;
            string colds = "65f204d8-21ff-4815-8d10-feaa53a72eff";
            string fracturedBones = "8076f8bd-f638-4c03-a4c9-0171581bfa8d";
            // With three repairs, cold reaches 105 and colds is applied without a roll. Otherwise
            // colds is rolled with cold as its chance, and fracturedBones is rolled only when that
            // roll fails. With zero repairs, both chances are 0.
            if (cold >= 100)
            {
                LifePlayer.SelfPlayer.GetSick(colds);
            }
            else if (CustomHelper.SatisfyProbility(cold))
            {
                LifePlayer.SelfPlayer.GetSick(colds);
            }
            else if (CustomHelper.SatisfyProbility(fracturedBone))
            {
                LifePlayer.SelfPlayer.GetSick(fracturedBones);
            }
            // For example, a roll of 4 with raceHp 25 gives ceil(1.0) = 1, and two repairs with a
            // roll of 3 add 6, so 7 health is removed.
            int healthAddNumber = Mathf.CeilToInt(fixRandom.Range(3, 5, true) * raceHp / 100.0f) + fixRandom.Range(3, 5) * msg.RelifeTimes;
            LifeEventHelper.ModifyPropertyValueEvent(LifePlayer.SelfPlayer, "Health", -healthAddNumber, -healthAddNumber);
            // The repair notice and charge appear only when at least one repair happened.
            if (msg.RelifeTimes != 0)
            {
                DialogFactory.Dialog(EnumDialogType.Warning).SetTitle(CoreMain.Loc.GS("[LifePlayerCarRace.MatchT]")).AddText($"你在此次比赛中共修理了{msg.RelifeTimes}次，修理费用共{CustomHelper.MoneyFormat<int>(carRepairFee)}元，费用已经扣减！")
                                                                                                                                .Show();
                LifePlayer.SelfPlayer.MoneyModifyEvent(-carRepairFee);
            }
        }
    }
}
