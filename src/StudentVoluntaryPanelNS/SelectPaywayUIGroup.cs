/*
 * Shows the school and major chosen on the parent panel, with the yearly and total fee, and fills
 * a scroll list with four payment buttons cloned from a hidden template. The scholarship and
 * parent-support options can each be tried once per university and major pair. Each attempt is
 * recorded as a triggered behavior on the current life, so reopening the group still shows it as
 * used. A successful scholarship or parent request, self-payment or a confirmed loan all end in
 * PayUniversityFee. That method hands the choice to the exam center and swaps the whole UI over to
 * the main canvas. m_Parent has to be set, by serialization or BindParent, before OnOpen, because
 * InitUI and every button handler read the current choice and fee from it.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDeathReview;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using static Wingjoy.Framework.Runtime.CoreMain;

namespace HotFixUIForm.StudentVoluntaryPanelNS
{
    public class SelectPaywayUIGroup : UIGroupBase
    {
        /// <summary>
        /// Set on the first open so the scroll content is cleared once before the first build;
        /// GeneratePayBtns clears it again on every open.
        /// </summary>
        private bool loaded;
        [SerializeField]
        private StudentVoluntaryPanel m_Parent;
        [SerializeField]
        private UnityEngine.UI.Image m_RootImage;
        [SerializeField]
        private UnityEngine.UI.Image m_SchoolEmblemImage;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_CurrentChooseLabelTextMeshProUGUI;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_SchoolTagTextMeshProUGUI;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_MajorTagTextMeshProUGUI;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_YearsTagTextMeshProUGUI;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_YearCostTagTextMeshProUGUI;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_FoureYearCostTagTextMeshProUGUI;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_SchoolNameTextMeshProUGUI;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_MajorNameTextMeshProUGUI;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_YearsTextMeshProUGUI;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_YearCostTextMeshProUGUI;
        [SerializeField]
        private TMPro.TextMeshProUGUI m_FoureYearCostTextMeshProUGUI;
        [SerializeField]
        private UnityEngine.UI.ScrollRect m_ScrollScrollRect;
        [SerializeField]
        private UnityEngine.UI.Button m_CloseButton;
        /// <summary>
        /// Template button under Root/temp; every payment option is an Instantiate copy of it, and
        /// the template itself gets no listener here.
        /// </summary>
        [SerializeField]
        private UnityEngine.UI.Button m_PayButtonButton;
        
        /// <summary>
        /// Sets the fixed tag labels once; RemoveAllListeners before wiring Close keeps repeated
        /// inits from stacking close handlers.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_CurrentChooseLabelTextMeshProUGUI.text = Loc.GS("[SelectPaywayUIGroupLogic.currentChoice]");
            m_SchoolTagTextMeshProUGUI.text = Loc.GS( "[SelectPaywayUIGroupLogic.schoolNameTag]" );
            m_MajorTagTextMeshProUGUI.text = Loc.GS( "[SelectPaywayUIGroupLogic.majorNameTag]" );
            m_YearsTagTextMeshProUGUI.text = Loc.GS( "[SelectPaywayUIGroupLogic.schoolYearTag]" );
            m_YearCostTagTextMeshProUGUI.text = Loc.GS( "[SelectPaywayUIGroupLogic.feeYearTag]" );
            m_FoureYearCostTagTextMeshProUGUI.text = Loc.GS( "[SelectPaywayUIGroupLogic.totalSchoolFeeTag]" );
            m_CloseButton.onClick.RemoveAllListeners();
            m_CloseButton.AddListenerWithAudio(() =>
            {
                Close();
            });
        }
        /// <summary>
        /// InitUI runs on every open, so the summary and buttons always reflect the parent's
        /// current choice rather than the first one shown.
        /// </summary>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            if (!loaded)
            {
                m_ScrollScrollRect.content.ClearChilds();
                loaded = true;
            }
            InitUI();
        }

        private void InitUI()
        {
            // The emblem loads asynchronously at 300x300 and is not awaited, so the text fields
            // below are filled before the sprite arrives.
            m_Parent.CurChooseUniversity.Icon.LoadSprite( m_SchoolEmblemImage, new Vector2( 300, 300 ), null, default, m_Parent ).Forget();
            m_SchoolNameTextMeshProUGUI.text = m_Parent.CurChooseUniversity.Name;
            m_MajorNameTextMeshProUGUI.text = m_Parent.CurChooseMajor.Name;
            m_YearsTextMeshProUGUI.text = string.Format( Loc.GS( "[SelectPaywayUIGroupLogic.schoolYear]" ), m_Parent.CurChooseMajor.Years );
            // Yearly cost is the total fee split evenly over the major's years, e.g. a fee of
            // 40000 over 4 years shows 10000 per year after MoneyFormat.
            m_YearCostTextMeshProUGUI.text = string.Format( Loc.GS( "[SelectPaywayUIGroupLogic.feeYear]" ),
                (m_Parent.UniversityFee / m_Parent.CurChooseMajor.Years).MoneyFormat() );
            m_FoureYearCostTextMeshProUGUI.text = string.Format( Loc.GS( "[SelectPaywayUIGroupLogic.feeFormat]" ), m_Parent.UniversityFee );

            GeneratePayBtns();
        }

        private void GeneratePayBtns()
        {
            // Clearing first keeps repeated opens from appending a second set of buttons; the
            // buttons appear in creation order: scholarship, parents, self-pay, loan.
            m_ScrollScrollRect.content.transform.ClearChilds();
            
            //申请学校助学金
            var admissionBonusBtn = UnityEngine.Object.Instantiate(m_PayButtonButton.gameObject, m_ScrollScrollRect.content.transform)
                .GetComponent<UnityEngine.UI.Button>();
            admissionBonusBtn.transform.Find("Content").GetComponent<TextMeshProUGUI>().text =
                Loc.GS( "[SelectPaywayUIGroupLogic.applyForAdmissionBonus]" );
            // The key ties the scholarship attempt to this exact university and major, so choosing
            // a different pair allows a new attempt.
            string requestBouns = $"RequestBouns_{m_Parent.CurChooseUniversity.Name}_{m_Parent.CurChooseMajor.Name}";
            bool hadTemp = Life.CurrentLife.IsBehaviorTriggered(requestBouns);
            // Any earlier attempt, won or lost, leaves the button disabled; a listener is added
            // only when no attempt exists yet.
            admissionBonusBtn.interactable = !hadTemp;
            if (!Life.CurrentLife.IsBehaviorTriggered(requestBouns))
            {
                admissionBonusBtn.onClick.RemoveAllListeners();
                admissionBonusBtn.AddListenerWithAudio(() =>
                {
                    // The handler checks again because the button can stay clickable after a
                    // success dialog; a second click then finds the behavior triggered and falls
                    // through to the failure dialog.
                    if (!Life.CurrentLife.IsBehaviorTriggered(requestBouns))
                    {
                        // The attempt is recorded before the roll, so the outcome counts as used
                        // even if the player never confirms the success dialog.
                        Life.CurrentLife.TriggerBehavior(requestBouns, null, false);
                        // The player's summed high score and the chosen university's score go to
                        // RequestForBonus, which decides success.
                        if (AlgorithmHelper.RequestForBonus(LifePlayer.SelfPlayer.HighScoreSum,
                                m_Parent.GetUniversityScore(m_Parent.CurChooseUniversity)))
                        {
                            DialogFactory.Dialog()
                                .SetTitle(Loc.GS("[SelectPaywayUIGroupLogic.applyForAdmissionBonus]"))
                                .AddText(Loc.GS("[SelectPaywayUIGroupLogic.applyForAdmissionBonusSuccess]"))
                                .AddOption(ConstantVariable.Constant.LocStr.OK, () =>
                                    {
                                        // Only the OK on the success dialog commits the payment;
                                        // the return below skips the failure dialog.
                                        PayUniversityFee(EnumUniversityFeePayway.FULLPAYMetByScholarship);
                                    })
                                .Show(EnumDialogPriorityType.Middle, null, EnumSfxAudio.Default_universal_button);
                            return;
                        }
                        else
                        {
                            admissionBonusBtn.interactable = false;
                        }
                    }

                    DialogFactory.Dialog()
                        .SetTitle(Loc.GS("[SelectPaywayUIGroupLogic.applyForAdmissionBonus]"))
                        .AddText(Loc.GS("[SelectPaywayUIGroupLogic.applyForAdmissionBonusFail]"))
                        .AddOption(ConstantVariable.Constant.LocStr.OK)
                        .Show(EnumDialogPriorityType.Middle, null, EnumSfxAudio.Default_universal_button);
                    return;
                });
            }


            //申请父母支持
            var parentSupportBtn = UnityEngine.Object.Instantiate(m_PayButtonButton.gameObject, m_ScrollScrollRect.content.transform)
                .GetComponent<UnityEngine.UI.Button>();
            parentSupportBtn.transform.Find("Content").GetComponent<TextMeshProUGUI>().text =
                Loc.GS( "[SelectPaywayUIGroupLogic.applyForParent]" );
            string requestParents = $"FM_{m_Parent.CurChooseUniversity.Name}_{m_Parent.CurChooseMajor.Name}";
            // Parent support is unavailable when each parent is either absent (ID 0) or dead;
            // short-circuiting means Father or Mother is only read when its ID is non-zero.
            if((LifePlayer.SelfPlayer.FatherID == 0 || LifePlayer.SelfPlayer.Father.IsDead)
                && (LifePlayer.SelfPlayer.MotherID == 0 || LifePlayer.SelfPlayer.Mother.IsDead))
            {
                parentSupportBtn.interactable = false;
            }
            else
            {
                // Same one-try rule as the scholarship, keyed on its own prefix so the two
                // attempts are tracked separately.
                hadTemp = Life.CurrentLife.IsBehaviorTriggered(requestParents);
                parentSupportBtn.interactable = !hadTemp;
                if (!hadTemp)
                {
                    parentSupportBtn.onClick.RemoveAllListeners();
                    parentSupportBtn.AddListenerWithAudio(() =>
                    {
                        if (!Life.CurrentLife.IsBehaviorTriggered(requestParents))
                        {
                            Life.CurrentLife.TriggerBehavior(requestParents, null, false);
                            var father = LifePlayer.SelfPlayer.Father;
                            var mother = LifePlayer.SelfPlayer.Mother;
                            int fatherFavorablity = 0;
                            int motherFavorablity = 0;
                            // The property pattern also treats a null father as contributing zero
                            // favorability, as it does for the mother below.
                            if (father is {IsDead: false})
                            {
                                fatherFavorablity = father.Favorability.Value;
                            }

                            if (mother is {IsDead: false})
                            {
                                motherFavorablity = mother.Favorability.Value;
                            }

                            // With both favorabilities at zero the roll is skipped, e.g. a dead
                            // father and a living mother at 0 go straight to the failure dialog.
                            if (motherFavorablity != 0 || fatherFavorablity != 0)
                            {
                                if (AlgorithmHelper.RequestForParent(fatherFavorablity, motherFavorablity))
                                {
                                    DialogFactory.Dialog()
                                        .SetTitle(Loc.GS("[SelectPaywayUIGroupLogic.applyForParent]"))
                                        .AddText(Loc.GS("[SelectPaywayUIGroupLogic.parentFullSupport]"))
                                        .AddOption(ConstantVariable.Constant.LocStr.OK, () =>
                                        {
                                            PayUniversityFee(EnumUniversityFeePayway.FULLPAYMetByFamily);
                                        })
                                        .Show(EnumDialogPriorityType.Middle, null, EnumSfxAudio.Default_universal_button);
                                    return;
                                }
                            }
                            
                            // Any failed request disables the button for the rest of this open.
                            parentSupportBtn.interactable = false;
                        }

                        // Shown for a failed roll and also for a click after the behavior was
                        // already triggered.
                        DialogFactory.Dialog()
                            .SetTitle(Loc.GS("[SelectPaywayUIGroupLogic.applyForParent]"))
                            .AddText(Loc.GS("[SelectPaywayUIGroupLogic.applyForParentFail]"))
                            .AddOption(ConstantVariable.Constant.LocStr.OK)
                            .Show(EnumDialogPriorityType.Middle, null, EnumSfxAudio.Default_universal_button);
                    });
                }
            }
            
            //选择全款自费
            var myMoneyBtn = UnityEngine.Object.Instantiate(m_PayButtonButton.gameObject, m_ScrollScrollRect.content.transform)
                .GetComponent<UnityEngine.UI.Button>();
            myMoneyBtn.transform.Find("Content").GetComponent<TextMeshProUGUI>().text =
                Loc.GS( "[SelectPaywayUIGroupLogic.fullPayment]" );
            myMoneyBtn.onClick.RemoveAllListeners();
            myMoneyBtn.AddListenerWithAudio(() =>
            {
                var schoolData = m_Parent.CurChooseMajor;
                // Self-payment needs money at least equal to the whole fee. No behavior is
                // recorded here, so the disabled button is rebuilt enabled on the next open.
                if (LifePlayer.SelfPlayer.Money.Value < m_Parent.UniversityFee)
                {
                    DialogFactory.Dialog()
                        .SetTitle(Loc.GS("[SelectPaywayUIGroupLogic.fullPayment]"))
                        .AddText(Loc.GS("[SelectPaywayUIGroupLogic.LackMoney]"))
                        .AddOption(ConstantVariable.Constant.LocStr.OK)
                        .Show(EnumDialogPriorityType.Middle, null, EnumSfxAudio.Default_universal_button);
                    myMoneyBtn.interactable = false;
                    return;
                }

                // The payment itself happens only when OK is pressed on this dialog.
                DialogFactory.Dialog()
                    .SetTitle(Loc.GS("[SelectPaywayUIGroupLogic.fullPayment]"))
                    .AddText(Loc.GS("[SelectPaywayUIGroupLogic.congratulateForUniversity]"))
                    .AddOption(ConstantVariable.Constant.LocStr.OK,
                        (() => { PayUniversityFee(EnumUniversityFeePayway.FULLPAY); }))
                    .Show(EnumDialogPriorityType.Middle, null, EnumSfxAudio.Default_universal_button);
            });


            //选择助学贷款
            var applyLoanBtn = UnityEngine.Object.Instantiate(m_PayButtonButton.gameObject, m_ScrollScrollRect.content.transform)
                .GetComponent<UnityEngine.UI.Button>();
            applyLoanBtn.transform.Find("Content").GetComponent<TextMeshProUGUI>().text =
                Loc.GS( "[SelectPaywayUIGroupLogic.applyForLoan]" );
            applyLoanBtn.onClick.RemoveAllListeners();
            applyLoanBtn.AddListenerWithAudio(() =>
            {
                // The confirmation text is built inline with the formatted total rather than from
                // a localization key. Confirming opens a second dialog whose OK pays, while
                // LetMeThink has no callback and so pays nothing.
                DialogFactory.Dialog()
                    .SetTitle(Loc.GS("[SelectPaywayUIGroupLogic.applyForLoan]"))
                    .AddText($"是否确认办理助学贷款？贷款总额{m_Parent.UniversityFee.MoneyFormat()}元，助学贷款将在毕业后工作发薪时自动分次偿还，偿还期限10年，超过期限将强制执行")
                    .AddOption(ConstantVariable.Constant.LocStr.OK, () =>
                    {
                        DialogFactory.Dialog()
                            .SetTitle(Loc.GS("[SelectPaywayUIGroupLogic.applyForLoan]"))
                            .AddText(Loc.GS("[SelectPaywayUIGroupLogic.applyForLoanSuccess]"))
                            .AddOption(ConstantVariable.Constant.LocStr.OK,
                                () => { PayUniversityFee(EnumUniversityFeePayway.FULLPAYMetByLoan); })
                            .Show(EnumDialogPriorityType.Middle, null, EnumSfxAudio.Default_universal_button);
                    })
                    .AddOption(ConstantVariable.Constant.LocStr.LetMeThink)
                    .Show(EnumDialogPriorityType.Middle, null, EnumSfxAudio.Default_universal_button);
            });
        }

        /// <summary>
        /// Fixed order: the exam center records university, major, payway and fee first. Then a
        /// refresh message goes out, a school-card review photo event is raised, the background
        /// music stops and every window closes. Last come the top info panel and then the main
        /// canvas.
        /// </summary>
        private void PayUniversityFee(EnumUniversityFeePayway payway)
        {
            // Read before CloseAll, while the parent panel is still open and its fee is current.
            var fee = m_Parent.UniversityFee;
            SecondLife.Exam.ExamCenter.HandleStudentVoluntary(false, m_Parent.CurChooseUniversity,m_Parent.CurChooseMajor ,payway, fee);
            
            // Tells any UI listening for this message to refresh its identity button after the
            // status change.
            CoreHotFix.UI.SendUIMessage("RefreshIdentityButton");
            string name = m_Parent.CurChooseUniversity.Name;
            CatLib.App.Make<CatLib.EventDispatcher.IEventDispatcher>().Raise( PhotoHelper.TakeDeathReviewPhotoEvent,
                new ReviewUserData( EnumDeathReviewPoint.SCHOOL_CARD, name, "" ), null ) ;
            CatLib.App.Make<AudioManager>().StopBGMusic();
            CoreHotFix.UI.CloseAll(true); //关闭所有窗口
            CoreHotFix.UI.Open<TopInfoPanel>(OpenMode.Cover, null, (infoPanel) =>
            {
                CoreHotFix.UI.Open<MainCanvasPanel>(OpenMode.TopSwitch,TransitonHelper.EnumTransitonEffect.FADE, async (panel) =>
                {  
                    // Waiting one frame moves the release of the panel that owns this group to
                    // after the main canvas open callback has returned.
                    await UniTask.DelayFrame(1);
                    CoreHotFix.UI.Release<StudentVoluntaryPanel>();
                });
            });
        }
        /// <summary>
        /// Binds each field by its path under this transform; renaming a node in the prefab makes
        /// Find return null and GetComponent then throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            this.m_RootImage = this.Transform.Find("Root").GetComponent<UnityEngine.UI.Image>();
            this.m_SchoolEmblemImage = this.Transform.Find("Root/SchoolMsg/SchoolEmblem").GetComponent<UnityEngine.UI.Image>();
            this.m_CurrentChooseLabelTextMeshProUGUI = this.Transform.Find("Root/SchoolMsg/CurrentChooseLabel").GetComponent<TMPro.TextMeshProUGUI>();
            this.m_SchoolTagTextMeshProUGUI = this.Transform.Find("Root/SchoolMsg/FormBg/SchoolTag").GetComponent<TMPro.TextMeshProUGUI>();
            this.m_MajorTagTextMeshProUGUI = this.Transform.Find("Root/SchoolMsg/FormBg/MajorTag").GetComponent<TMPro.TextMeshProUGUI>();
            this.m_YearsTagTextMeshProUGUI = this.Transform.Find("Root/SchoolMsg/FormBg/YearsTag").GetComponent<TMPro.TextMeshProUGUI>();
            this.m_YearCostTagTextMeshProUGUI = this.Transform.Find("Root/SchoolMsg/FormBg/YearCostTag").GetComponent<TMPro.TextMeshProUGUI>();
            this.m_FoureYearCostTagTextMeshProUGUI = this.Transform.Find("Root/SchoolMsg/FormBg/FoureYearCostTag").GetComponent<TMPro.TextMeshProUGUI>();
            this.m_SchoolNameTextMeshProUGUI = this.Transform.Find("Root/SchoolMsg/FormBg/SchoolName").GetComponent<TMPro.TextMeshProUGUI>();
            this.m_MajorNameTextMeshProUGUI = this.Transform.Find("Root/SchoolMsg/FormBg/MajorName").GetComponent<TMPro.TextMeshProUGUI>();
            this.m_YearsTextMeshProUGUI = this.Transform.Find("Root/SchoolMsg/FormBg/Years").GetComponent<TMPro.TextMeshProUGUI>();
            this.m_YearCostTextMeshProUGUI = this.Transform.Find("Root/SchoolMsg/FormBg/YearCost").GetComponent<TMPro.TextMeshProUGUI>();
            this.m_FoureYearCostTextMeshProUGUI = this.Transform.Find("Root/SchoolMsg/FormBg/FoureYearCost").GetComponent<TMPro.TextMeshProUGUI>();
            this.m_ScrollScrollRect = this.Transform.Find("Root/Scroll").GetComponent<UnityEngine.UI.ScrollRect>();
            this.m_CloseButton = this.Transform.Find("Root/Close").GetComponent<UnityEngine.UI.Button>();
            this.m_PayButtonButton = this.Transform.Find("Root/temp/PayButton").GetComponent<UnityEngine.UI.Button>();
        }

        /// <summary>
        /// This override and the three after it only forward to the base class and add no behavior
        /// of their own.
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }

        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }

        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }
        /// <summary>
        /// Sets the owning panel that InitUI, the button handlers and PayUniversityFee read from.
        /// </summary>
        public virtual void BindParent(StudentVoluntaryPanel parent)
        {
            m_Parent = parent;
        }
    }
}
