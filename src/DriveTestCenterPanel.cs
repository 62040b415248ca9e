/*
 * Runs the driving test centre screen: three buttons lead to licence registration, the theory exam
 * and the road test, and each click is gated by the player's age and by per-year behaviour flags.
 * Button states are recomputed from the player's data on open and again after registration or a
 * completed exam. The theory exam path always passes through GoToTheroyTest, which starts
 * ExamProcess. ExamProcess shows one question dialog at a time, awaits each answer through a
 * shared flag, counts right answers and ends early after two wrong ones. It then records the
 * result and marks the theory test as taken for the year.
 */
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeQuestion;
using SecondLife.Helper;
using SecondLife.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    /// <summary>
    /// The panel has no prefab of its own; it is built on the general activity form's prefab and
    /// fills in its title and buttons at runtime.
    /// </summary>
    [UIPrefabName(nameof(GeneralActivityUIForm))]
    public class DriveTestCenterPanel: GeneralActivityUIForm
    {
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // LoadBtns runs here, once, before any OnOpen, so the buttons already exist when
            // CheckBtns looks them up.
            m_TitleLabelTextMeshProUGUI.text = Constant.LocStr.DriveTestCenter;
           
            LoadBtns();
        }

        public override async void OnOpen(object userData)
        {
            
            base.OnOpen(userData);
            // Button states are refreshed before the fade-in, so the player never sees stale
            // interactable flags from a previous opening.
            CheckBtns();
            await UIAnim.ShowFade(this.GameObject,default,false, false);
            // Activity events for this screen are handled only after the fade-in animation has
            // been awaited.
            await CatLib.App.Make<UIActivityEventHelper>().HandleActivityEvents(EnumActivitiesType.DriveTestCenter); 
        }

        /// <summary>
        /// The second argument of each call is the key CheckBtns later reads from CacheItems, so
        /// renaming a key here must be matched there.
        /// </summary>
        void LoadBtns()
        {
            //驾驶证申请
            LoadGenericButton(iconAtlas.GetSprite("Img_DriveRegister"), "DriveRegister", OnDriveRegisterClick, EnumGenericButtonBg.None, true, 470);
            //驾驶理论考试
            LoadGenericButton(iconAtlas.GetSprite("Img_TheoryTest"), "TheoryTest", OnTheoryTestClick, EnumGenericButtonBg.None, true, 470);
            //实车考试
            LoadGenericButton(iconAtlas.GetSprite("Img_DriveTest"), "DriveTest", OnDriveTestClick, EnumGenericButtonBg.None, true, 470);


        }

        void CheckBtns()
        {
            //报名按钮
            var registerBtn = CacheItems["DriveRegister"];
            registerBtn.transform.Find("Label").GetComponent<TMPro.TextMeshProUGUI>().text = CoreMain.Loc.GS("[DriveTestCenter.TitleSignUp]");
            // Registration stays clickable only until the player has registered once.
            registerBtn.interactable = !LifePlayer.SelfPlayer.HadRegisterDriveTest;
            //理论考试按钮
            var theroyBtn = CacheItems["TheoryTest"];
            theroyBtn.transform.Find("Label").GetComponent<TMPro.TextMeshProUGUI>().text = CoreMain.Loc.GS("[DriveTestCenter.TitleTheory]");
            // The theory and road test buttons take their enabled state from the player's own
            // checks rather than from any state kept in this panel.
            theroyBtn.interactable = LifePlayer.SelfPlayer.CheckDriveTheoryTest();
            //实车考试按钮
            var driveBtn = CacheItems["DriveTest"];
            driveBtn.transform.Find("Label").GetComponent<TMPro.TextMeshProUGUI>().text = CoreMain.Loc.GS("[DriveTestCenter.Titlefield]");
           driveBtn .interactable = LifePlayer.SelfPlayer.CheckDriveTest();
        }

        void OnDriveRegisterClick()
        {
            // The age limit is strict: age 70 may continue, age 71 gets only the refusal tip. The
            // same check opens both other handlers.
            if (LifePlayer.SelfPlayer.Age.Value > 70)
            {
                DialogFactory.Dialog(EnumDialogType.Tip, EnumDialogStyle.Normal, EnumActivitiesType.None, animType: EnumAnimType.DialogWithTextFadeIn)
                             .SetTitle(Constant.LocStr.DriveTestCenter)
                             .AddText(CoreMain.Loc.GS("[DriveTestCenterPanel.MThan70Age]"))
                             .Show();
                return;
            }

            DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.Normal, EnumActivitiesType.None, animType: EnumAnimType.DialogWithTextFadeIn)
                 .SetTitle(Constant.LocStr.DriveTestCenter)
                 .AddText(CoreMain.Loc.GS("[DriveTestCenterPanel.SignCarTestCost]"))
                 .AddOption(Constant.LocStr.Yes, () => {

                     // Money is checked only when the player confirms. For example, 9999 is
                     // refused and 10000 goes on to registration.
                     if (LifePlayer.SelfPlayer.Money.Value < 10000)
                     {
                         DialogFactory.Dialog(EnumDialogType.Tip, EnumDialogStyle.Normal, EnumActivitiesType.None, animType: EnumAnimType.DialogWithTextFadeIn)
                        .SetTitle(Constant.LocStr.DriveTestCenter)
                        .AddText(CoreMain.Loc.GS("[DriveTestCenterPanel.NotMoneyCarTestCost]"))
                        .Show();
                         return;
                     }
                    
                     // The player is passed as both arguments, registering themselves for the
                     // driving certificate.
                     LifePlayer.RegisterCertificate(LifePlayer.SelfPlayer, LifePlayer.SelfPlayer, EnumCertificate.Drive);
                     var msg = CoreMain.Loc.GS("[DriveTestCenterPanel.CarTestCostEnd]");
                     DialogFactory.Dialog(EnumDialogType.Tip, EnumDialogStyle.Normal, EnumActivitiesType.None, animType: EnumAnimType.DialogWithTextFadeIn)
                    .SetTitle(Constant.LocStr.DriveTestCenter)
                    .AddText(msg)
                    .Show();
                     SecondLife.Data.Life.CurrentLife.HistoryRecordAdd(msg);
                     // Buttons are rechecked right after registering, so the register button and
                     // the dependent test buttons update while the panel stays open.
                     CheckBtns();
                 })
                 .AddOption(Constant.LocStr.No, null)
                 .Show();
        }

        void OnTheoryTestClick()
        {
            // A player who already took the theory test this year must confirm through an extra
            // option before a retake. Otherwise the test starts directly.
            if (LifePlayer.SelfPlayer.Age.Value > 70)
            {
                DialogFactory.Dialog(EnumDialogType.Tip, EnumDialogStyle.Normal, EnumActivitiesType.None, animType: EnumAnimType.DialogWithTextFadeIn)
                             .SetTitle(Constant.LocStr.DriveTestCenter)
                             .AddText(CoreMain.Loc.GS("[DriveTestCenterPanel.MThan70Age]"))
                             .Show();
                return;
            }


            //是否每年都能报名理论
            if (SecondLife.Data.Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.DriveTheoryTest))
            {
                DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.Paper, EnumActivitiesType.None, animType: EnumAnimType.DialogWithTextFadeIn)
                .SetTitle(Constant.LocStr.DriveTestCenter)
                .AddText(string.Format(CoreMain.Loc.GS("[DriveTestCenterPanel.JoinCarTestThisYaer]"), CoreMain.Loc.GS("[DriveTestCenter.TitleTheory]")))
                .AddAdOption(Constant.LocStr.OK, CoreMain.Loc.GS("[DriveTestCenter.TitleTheory]"), () => {

                      GoToTheroyTest();
                })
                .AddOption(Constant.LocStr.Cancel, null)
                .Show();
            }
            else
            {
                GoToTheroyTest();
            }
          
        }

        //实车考试
        void OnDriveTestClick()
        {
            if (LifePlayer.SelfPlayer.Age.Value > 70)
            {
                DialogFactory.Dialog(EnumDialogType.Tip, EnumDialogStyle.Normal, EnumActivitiesType.None, animType: EnumAnimType.DialogWithTextFadeIn)
                             .SetTitle(Constant.LocStr.DriveTestCenter)
                             .AddText(CoreMain.Loc.GS("[DriveTestCenterPanel.MThan70Age]"))
                             .Show();
                return;
            }

            // The extra confirmation for a second road test in the same year is shown only when
            // the yearly flag is set and CustomHelper.DebugClose is true. In any other case the
            // rules dialog below opens straight away.
            if (SecondLife.Data.Life.CurrentLife.IsBehaviorTriggered(Constant.YearBehavior.HadDriveTest) && CustomHelper.DebugClose)
            {
                DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.Paper, EnumActivitiesType.None, animType: EnumAnimType.DialogWithTextFadeIn)
                    .SetTitle(Constant.LocStr.DriveTestCenter)
                    .AddText(string.Format(CoreMain.Loc.GS("[DriveTestCenterPanel.JoinCarTestThisYaer]"), CoreMain.Loc.GS("[DriveTestCenter.Titlefield]")))
                    .AddAdOption(Constant.LocStr.OK, CoreMain.Loc.GS("[DriveTestCenter.Titlefield]"), () => {
                        // The yearly flag is cleared as soon as the player confirms this first
                        // dialog, before the rules dialog. Choosing "let me think" afterwards
                        // still leaves it cleared.
                        SecondLife.Data.Life.CurrentLife.ClearTirggerBehavior(Constant.YearBehavior.HadDriveTest);
                        DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.Normal, EnumActivitiesType.None, animType: EnumAnimType.DialogWithTextFadeIn)
                        .SetTitle(Constant.LocStr.DriveTestCenter)
                        .AddText(CoreMain.Loc.GS("[DriveTestCenterPanel.CarTestRule]"))
                        .AddOption(CoreMain.Loc.GS("[DriveTestCenterPanel.IseeBeTest]"), () => {
                            // The road test itself lives in DriveTestPanel; this panel only opens
                            // it.
                            CoreHotFix.UI.Open<DriveTestPanel>();
                        })
                        .AddOption(Constant.LocStr.LetMeThink, null)
                        .Show();
                    })
                    .AddOption(Constant.LocStr.Cancel, null)
                    .Show();
                return;
            }

            //打开实车相关页面
            DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.Normal, EnumActivitiesType.None, animType: EnumAnimType.DialogWithTextFadeIn)
                .SetTitle(Constant.LocStr.DriveTestCenter)
                .AddText(CoreMain.Loc.GS("[DriveTestCenterPanel.CarTestRule]"))
                .AddOption(CoreMain.Loc.GS("[DriveTestCenterPanel.IseeBeTest]"), () => {
                    CoreHotFix.UI.Open<DriveTestPanel>();
                })
                .AddOption(Constant.LocStr.LetMeThink, null)
                .Show();
        }

        /// <summary>
        /// Runs the theory exam question by question. rightCount, resultList and answering are
        /// captured by the option callbacks, which is how answers reach this loop.
        /// </summary>
        async UniTask ExamProcess()
        {
            // Every question in the database's drive theory set is asked, unless the exam is cut
            // short.
            var allQues = DatabaseSet.GetDatabase<QuestionDatabase>().GetDriveTheoryQuestions();
            var resultList =new List<bool>();
            int rightCount = 0;
            var fixRandom= CatLib.App.Make<WingjoyEventSource.Runtime.API.IFixedRandom>();
            bool isForceAbortExam = false;
            bool answering ;
            for (int i = 0; i < allQues.Count; i++)
            {
                var que = allQues[i];
                // The flag is reset before each question so the wait below blocks until this
                // question's option is picked.
                answering = true;
                var dialogInfo=DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.Paper, EnumActivitiesType.None, animType: EnumAnimType.DialogWithTextFadeIn) 
                    .SetTitle(CoreMain.Loc.GS("[DriveTestCenter.TitleTheory]"))
                    .AddQuestionRightNum(5, resultList)
                    .AddText(string.Format( CoreMain.Loc.GS("[DriveTestCenterPanel.TopicIdx]"), CustomHelper.ArabToChinese(i + 1)))
                    .AddImageReferenceAfterTitle(que.Icon, maxHeight:300)
                    .AddText(que.Content);
                for (int ii = 0; ii < que.Answer.Count; ii++)
                {
                    // The answer at index 0 is treated as the right one. The option order is
                    // shuffled on screen afterwards, not in the data.
                    bool isRight=ii == 0;
                    dialogInfo.AddOption(que.Answer[ii], () => {
                    
                    if (isRight)
                    {
                        rightCount++;
                    }
                    resultList.Add(isRight);
                    answering = false;
                    });
                }
                // A position is drawn from the fixed random source, and the right option's UI
                // element is moved there so it does not always appear first.
                var rightidx= fixRandom.Range(0, que.Answer.Count);
                DebugDev.LogError($"第{rightidx+1}个是正确答案");
                dialogInfo.Options[0].transform.SetSiblingIndex(rightidx);
                
                // After showing the dialog, the method waits by polling until an option callback
                // clears answering.
                dialogInfo.Show();
                //等待直到选出答案
                await UniTask.WaitUntil(() => !answering);
                // i + 1 - rightCount is the number of wrong answers so far. After question 3 with
                // 1 right, 3 - 1 = 2, so the exam stops.
                if (i + 1 - rightCount >= 2) 
                {
                    isForceAbortExam = true;
                    break;
                }

            }

            string passMsg;
            bool isPass;
            // Only a completed exam is scored by CertificateTest and followed by a button refresh.
            // An aborted exam fails without either.
            if (!isForceAbortExam)
            {
                passMsg = string.Format(CoreMain.Loc.GS("[DriveTestCenterPanel.FiveQusDoCount]"), rightCount);
                isPass = LifePlayer.CertificateTest(LifePlayer.SelfPlayer, EnumCertificate.Drive, rightCount);
                passMsg += isPass ? CoreMain.Loc.GS("[DriveTestCenterPanel.PassCarTest]") : CoreMain.Loc.GS("[DriveTestCenterPanel.NotPassCarTest]");
                CheckBtns();
            }
            else
            {
                // The aborted path shows just the fail text, with no count of right answers.
                isPass = false;
                passMsg = CoreMain.Loc.GS("[DriveTestCenterPanel.NotPassCarTest]");
            }

            if (isPass)
            {
                DialogFactory.Dialog(EnumDialogType.Tip, EnumDialogStyle.Paper, EnumActivitiesType.None, animType: EnumAnimType.DialogWithTextFadeIn)
                .SetTitle(Constant.LocStr.DriveTestCenter)
                .AddText(passMsg)
                .Show()
                .SetCustomAcitonOnDialogDestroy(() => {
                        // The follow-up tip appears only after the pass dialog is destroyed, so
                        // the two never overlap.
                        SecondLife.Game.LifeCustomTip.CustomTipFactory.Show<SecondLife.Game.LifeCustomTip.LifeDriveOperation>();
                });
            }
            else
            {
                // A failed attempt offers an immediate retake through GoToTheroyTest, which starts
                // a fresh ExamProcess.
                DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.Paper, EnumActivitiesType.None, animType: EnumAnimType.DialogWithTextFadeIn)
                    .SetTitle(Constant.LocStr.DriveTestCenter)
                    .AddText(passMsg)
                    .AddAdOption(CoreMain.Loc.GS("[DriveTestCenterPanel.NotPassCarTestAgain]"), CoreMain.Loc.GS("[DriveTestCenter.TitleTheory]"), () => {
                        GoToTheroyTest();
                    })
                    .AddOption(Constant.LocStr.LetMeThink, null)
                    .Show();
            }
            // The history entry and the yearly flag are written for both pass and fail, including
            // an aborted exam. Setting the flag makes the next theory click ask for extra
            // confirmation.
            SecondLife.Data.Life.CurrentLife.HistoryRecordAdd(isPass ? CoreMain.Loc.GS("[DriveTestCenterPanel.PassCarTest]") : CoreMain.Loc.GS("[DriveTestCenterPanel.NotPassCarTestT]"));
            SecondLife.Data.Life.CurrentLife.TriggerBehavior(Constant.YearBehavior.DriveTheoryTest);
        }

        /// <summary>
        /// This is the only entry point to ExamProcess. The exam starts only when the player picks
        /// the ready option.
        /// </summary>
        void GoToTheroyTest()
        {
            DialogFactory.Dialog(EnumDialogType.Option, EnumDialogStyle.Normal, EnumActivitiesType.None, animType: EnumAnimType.DialogWithTextFadeIn)
                .SetTitle(CoreMain.Loc.GS("[DriveTestCenter.TitleTheory]"))
                .AddText(string.Format(CoreMain.Loc.GS("[DriveTestCenterPanel.ReadyTestDes]"), SecondLife.Data.LifePlayer.SelfPlayer.FullName))
                .AddOption(CoreMain.Loc.GS("[DriveTestCenterPanel.ReadyTestEnd]"), () => {
                    // ExamProcess is started with Forget inside the callback, so the dialog
                    // callback returns at once while the exam runs on its own.
                    ExamProcess().Forget();
                })
                .AddOption(Constant.LocStr.LetMeThink, null)
                .Show();
        }
    }
}
