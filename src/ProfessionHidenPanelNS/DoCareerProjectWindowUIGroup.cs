/*
 * Runs the career project window. It shows the current project's two target values, its progress
 * bar, its resource count and a scrolling procedure text, and it lets the player pick one drawn
 * card or the self-working card for each step. OnInit caches assets, subscribes to this player's
 * career events, binds the buttons, builds the UI and draws a first hand; OnOpen then takes the
 * step index from userData. A pick is handed to the career model through UseCareerCard or
 * UseSelfWorkingCard, and ProjectEndCheck then settles rewards. Model events come back as queued
 * value tweens and a list of new description lines, and the description animation sets animTime,
 * the duration that the percent, bar and value tweens all share.
 */
using System;
using System.Collections.Generic;
using Wingjoy.Framework.Runtime.HotFix.UI;
using SecondLife.Game.LifeAudio;
using UnityEngine.UI;
using UnityEngine;
using SecondLife.Game.LifeDialog;
using TMPro;
using DG.Tweening;
using Wingjoy.Framework.Runtime;
using static Wingjoy.Framework.Runtime.CoreMain;
using SecondLife.Helper;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeCareer;
using static SecondLife.Data.LifePlayer;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Data;
using SecondLife.API;
using Cysharp.Threading.Tasks;
using System.Threading;
using WingjoyEventSource.Runtime;
using WingjoyEventSource.Runtime.API;
using SecondLife.Data.AchievementTask;
using CatLib;
using SecondLife.UI;
using UnityExtension;
using Unity.Mathematics;

namespace HotFixUIForm.ProfessionHidenPanelNS
{
    public class DoCareerProjectWindowUIGroup : UIGroupBase
    {
        /// <summary>
        /// 卡牌Item
        /// </summary>
        private GameObject CareerCardItem;
        /// <summary>
        /// Source for the random tip loop. A new one is created on each open, and it is cancelled
        /// and cleared on close.
        /// </summary>
        private CancellationTokenSource progressTipCts;
        /// <summary>
        /// Non-null only while RefreshProcedureDesc is scrolling new lines. OnClose checks it to
        /// decide whether to jump straight to the final text and numbers.
        /// </summary>
        private CancellationTokenSource procedureDescCts;
        /// <summary>
        /// Every selectable button in the hand: the drawn cards, plus the self-working button
        /// appended last by RefreshSelfWorkingCard. A pick walks this list to disable and mark
        /// every choice.
        /// </summary>
        public List<Button> CardInsList;
        /// <summary>
        /// The drawn card buttons only, so index i matches CardDataList[i]. RefreshCardPoint walks
        /// this list because CardInsList has one extra entry with no card data behind it.
        /// </summary>
        public List<Button> CardInsCList;
        public List<CareerCard> CardDataList;
        /// <summary>
        /// Step index passed in through OnOpen. InitResourceCache starts it at -1, so the first
        /// open always counts as a new step.
        /// </summary>
        private int stepIndex;
        /// <summary>
        /// Set once a card is picked during this opening. OnClose then resets the progress label
        /// and asks for the next hand.
        /// </summary>
        private bool hasChooseCard;
        /// <summary>
        /// Tweens are built with SetAutoKill(false) so they stay referenced and ForceStopProcedure
        /// can kill them before writing the final values.
        /// </summary>
        private Sequence percentSeq;
        private Sequence infoPercentSeq;
        private Sequence value1Sequence;
        private Sequence value2Sequence;
        /// <summary>
        /// Whether this step's free refresh has been used. While it is true, a refresh costs 10
        /// resources.
        /// </summary>
        private bool hadFreeRefreshCards;
        /// <summary>
        /// Duration in seconds shared by the percent, bar and value tweens. It is the number of new
        /// description lines times the interval, truncated, or 0 when LoadUI rebuilds the window so
        /// the bar snaps into place.
        /// </summary>
        private int animTime;
        private Action resourceNumCallback;
        /// <summary>
        /// Value tweens queued by the value-change events. StartPercentAnim runs and clears them,
        /// so they use the same duration as the text animation.
        /// </summary>
        private Action projectValueCallback;
        private NumericalDatabase numericalDatabase;
        private AudioManager audioManager;
        /// <summary>
        /// Cancels a running resource number roll so that a newer update takes over the label.
        /// </summary>
        private CancellationTokenSource refreshResourceNumSource;

        [SerializeField]
        private ProfessionHidenPanel m_Parent;
        [SerializeField]
        private Button m_PlatformExplainButton;
        [SerializeField]
        private TextMeshProUGUI m_Value1NameTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Value1ProgressTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Value2NameTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_Value2ProgressTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_ProgressLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_PlanTimeTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_DifficultTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_ProjectNameTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_ManagerTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_ProjectInfoProgressRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_ProjectInfoProgressLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_ProgressTipTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_ResourceNumTextMeshProUGUI;
        [SerializeField]
        private Button m_RefreshCardButton;
        [SerializeField]
        private TextMeshProUGUI m_RefreshCardLabelTextMeshProUGUI;
        [SerializeField]
        private RectTransform m_CardRootRectTransform;
        [SerializeField]
        private Button m_SelfWorkingCardButton;
        [SerializeField]
        private TextMeshProUGUI m_SelfWorkingCardEffectTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_ProcedureDescTextMeshProUGUI;
        [SerializeField]
        private Button m_CloseProjectWindowButton;

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            InitResourceCache();
            RegistryUIMsg();
            BindBtns();
            LoadUI();
            // Draws the first hand for free. This marks the free refresh as spent, but the first
            // OnOpen sees the step change from -1 and restores it.
            OnRefreshCardsClick();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Writes the model's resource count at once; any roll still running from the last
            // opening is cancelled inside RefreshResourceNum.
            RefreshResourceNum(SelfPlayer.CareerPathData.CurrentJobData.CareerProject.ResourceNum, false);
            int preStepIndex = stepIndex;
            // userData must be a boxed int; any other type makes this unboxing cast throw
            // InvalidCastException.
            stepIndex = (int)userData;
            // Only a new step gives back the free refresh. Reopening on the same step keeps it
            // spent.
            if (preStepIndex != stepIndex)
            {
                hadFreeRefreshCards = false;
                SetRefreshCardLabel(true);
            }
            hasChooseCard = false;
            // Drops the handle left over from the previous opening; a description that starts
            // later creates its own.
            procedureDescCts = null;
            StartProgressTip();
            RefreshCardPoint();
        }

        public override void OnClose(object userData)
        {
            base.OnClose(userData);
            refreshResourceNumSource?.SafeCancel();
            StopProgressTip();
            audioManager.Stop(GetCareerAudioEnum());
            // After a pick, the progress label goes back to its idle text and RefreshCardLogic(0)
            // asks for a new hand at no charge. That call only reaches the model while the
            // chosen-card count differs from Step.
            if (hasChooseCard)
            {
                m_ProgressLabelTextMeshProUGUI.text = Loc.GS("[ProfessionHidenPanel.ZeroWriteNow]");
                RefreshCardLogic(0);
                // If the description is still scrolling, the text, bar and values jump to their
                // end state instead of being left part-way.
                if (procedureDescCts != null)
                {
                    ForceStopProcedure();
                }
            }
            resourceNumCallback?.Invoke();
            resourceNumCallback = null;
        }

        /// <summary>
        /// 立即结束过程描述与动画
        /// </summary>
        private void ForceStopProcedure()
        {
            CareerProject careerProject = m_Parent.CurrentJobData.CareerProject;
            StopProcedureDesc();
            infoPercentSeq.Kill();
            percentSeq.Kill();
            value1Sequence.Kill();
            value2Sequence.Kill();
            // Joins every stored line, giving the same text the scroll would have reached at its
            // end.
            string desc = string.Empty;
            foreach (string line in careerProject.ProcedureDesc)
            {
                desc += line;
            }
            m_ProcedureDescTextMeshProUGUI.text = desc;
            int progress = careerProject.GetTotalProgress();
            m_ProjectInfoProgressLabelTextMeshProUGUI.text = $"{progress}%";
            // The bar is 886 px wide at 100% and 38 px tall. For example, 50% gives a width of 443
            // px.
            m_ProjectInfoProgressRectTransform.sizeDelta = new Vector2(progress * 0.01f * 886, 38);
            m_Value1ProgressTextMeshProUGUI.text = string.Format(Loc.GS("[ProfessionHidenPanel.TargetAndNow]"), careerProject.ProjectValue1, careerProject.CurProjectValue1);
            m_Value2ProgressTextMeshProUGUI.text = string.Format(Loc.GS("[ProfessionHidenPanel.TargetAndNow]"), careerProject.ProjectValue2, careerProject.CurProjectValue2);
        }

        /// <summary>
        /// 加载界面
        /// </summary>
        private void LoadUI()
        {
            JobData jobData = SelfPlayer.CareerPathData.CurrentJobData;
            CareerPlayTemplate careerPlay = GetCareerPlay(jobData.CareerId);
            m_Value1NameTextMeshProUGUI.text = careerPlay.ProjectValueName1 + "：";
            // The non-animated path ignores the 0 and writes the target value and the current
            // value directly.
            RefreshValue1(0, jobData.CareerProject.CurProjectValue1, false);
            m_Value2NameTextMeshProUGUI.text = careerPlay.ProjectValueName2 + "：";
            RefreshValue2(0, jobData.CareerProject.CurProjectValue2, false);
            m_ProgressLabelTextMeshProUGUI.text = Loc.GS("[ProfessionHidenPanel.ZeroWriteNow]");
            m_PlanTimeTextMeshProUGUI.text = string.Format(Loc.GS("[ProfessionHidenPanel.ProjectTime]"), jobData.CareerProject.YearLimit);
            m_DifficultTextMeshProUGUI.text = Loc.GS("[ProfessionHidenPanel.ProjectLevel]") + GetDifficultDesc(jobData.CareerProject.Difficult);
            m_ManagerTextMeshProUGUI.text = Loc.GS("[ProfessionHidenPanel.ProjectMaster]") + jobData.CareerProject.ManagerName;
            m_ProjectNameTextMeshProUGUI.text = jobData.CareerProject.Name;
            // animTime is zeroed before SetProjectInfoProgress, so the bar tween finishes at once
            // instead of reusing the previous description's duration.
            animTime = 0;
            SetProjectInfoProgress();
            RefreshResourceNum(jobData.CareerProject.ResourceNum, false);
            // An empty list shows all stored description lines at once, with no sound and no
            // animation.
            RefreshProcedureDesc(new List<string>()).Forget();
            LoadCards();
        }

        /// <summary>
        /// 过程描述逐条刷新
        /// </summary>
        private async UniTaskVoid RefreshProcedureDesc(List<string> newDescList)
        {
            string preStr = string.Empty;
            List<string> procedureDesc = m_Parent.CurrentJobData.CareerProject.ProcedureDesc;
            // The new lines are taken to be the last newDescList.Count entries of ProcedureDesc,
            // so only the earlier ones appear at once. For example, with 7 stored lines and 2 new
            // ones, the first 5 show now and the last 2 are appended one by one.
            for (int i = 0; i < procedureDesc.Count - newDescList.Count; i++)
            {
                preStr += procedureDesc[i];
            }
            m_ProcedureDescTextMeshProUGUI.text = preStr;
            if (newDescList.Count > 0)
            {
                audioManager.Play(GetCareerAudioEnum());
                // For example, 3 new lines at a 1.5 s interval give 4.5, which is truncated to 4
                // seconds.
                animTime = (int)(newDescList.Count * numericalDatabase.AutoProcedureDescInterval);
                // Must come after animTime is set, because the queued value tweens and the bar
                // tween read it.
                StartPercentAnim();
                procedureDescCts = new CancellationTokenSource();
                int index = 0;
                do
                {
                    // Cancelling procedureDescCts through StopProcedureDesc ends this loop at the
                    // pending delay, so no more lines are appended.
                    await UniTask.Delay(TimeSpan.FromSeconds(numericalDatabase.AutoProcedureDescInterval), cancellationToken: procedureDescCts.Token);
                    preStr += newDescList[index];
                    index++;
                    m_ProcedureDescTextMeshProUGUI.text = preStr;
                } while (index < newDescList.Count);
                // Waits one more second after the last line before stopping the sound. Clearing
                // the source then tells OnClose that nothing is running.
                await UniTask.Delay(TimeSpan.FromSeconds(1), cancellationToken: procedureDescCts.Token);
                audioManager.Stop(EnumWorkAudio.Career_B1_XiaoFangDun_HeHe);
                StopProcedureDesc();
            }
        }

        private void StopProcedureDesc()
        {
            if (procedureDescCts != null)
            {
                procedureDescCts.Cancel();
                procedureDescCts = null;
            }
        }

        private void StartPercentAnim()
        {
            // Starts the value tweens queued by OnProjectValue1Changed and OnProjectValue2Changed
            // now that animTime is known. The queue is cleared so each tween runs only once.
            projectValueCallback?.Invoke();
            projectValueCallback = null;
            percentSeq = DOTween.Sequence();
            percentSeq.SetAutoKill(false);
            // The label counts from 0 to 100 linearly over animTime, whatever the project's real
            // progress is.
            percentSeq.Append(DOTween.To((value) =>
            {
                m_ProgressLabelTextMeshProUGUI.text = string.Format(Loc.GS("[ProfessionHidenPanel.WriteNow]"), (int)value);
            }, 0f, 100f, animTime).SetEase(Ease.Linear));
            SetProjectInfoProgress();
        }

        /// <summary>
        /// 刷新卡牌点击
        /// </summary>
        private void OnRefreshCardsClick()
        {
            // The first refresh within a step is free; every later one in the same step costs 10.
            int resourceNumCost = hadFreeRefreshCards ? 10 : 0;
            // If the player cannot pay, a note is shown and nothing changes.
            if (resourceNumCost > m_Parent.CurrentJobData.CareerProject.ResourceNum)
            {
                DialogFactory.Dialog(EnumDialogType.Notes).SetTitle(Constant.LocStr.Proffesion)
                .AddText(Loc.GS("[Career.LackOfRes]"))
                .Show();
                return;
            }
            // A paid refresh needs confirmation. Only the OK option performs it; the other option
            // closes the dialog with no effect.
            if (resourceNumCost > 0)
            {
                DialogFactory.Dialog(EnumDialogType.Normal).SetTitle(Constant.LocStr.Proffesion)
                .AddText(string.Format(Loc.GS("[Career.RefreshCardConfirm]"), resourceNumCost))
                .AddOption(Constant.LocStr.OK, () =>
                {
                    audioManager.Play(EnumWorkAudio.RefreshCards);
                    RefreshCardLogic(resourceNumCost);
                })
                .AddOption(Constant.LocStr.LetMeThink, null)
                .Show();
                return;
            }
            audioManager.Play(EnumWorkAudio.RefreshCards);
            RefreshCardLogic(resourceNumCost);
        }

        private void RefreshCardLogic(int resourceNumCost)
        {
            // The displayed count is lowered by the cost, taken from the model's current count,
            // before RefreshCards is called. For example, 25 resources with a cost of 10 shows 15.
            RefreshResourceNum(SelfPlayer.CareerPathData.CurrentJobData.CareerProject.ResourceNum - resourceNumCost, false);
            // Once the chosen-card count equals Step, no new hand is requested.
            if (m_Parent.CurrentJobData.CareerProject.CardChoosed.Count != m_Parent.CurrentJobData.CareerProject.Step)
            {
                m_Parent.CurrentJobData.CareerProject.RefreshCards(m_Parent.CareerPlay.ModuleName, resourceNumCost);
            }
            // Only a free refresh flips the flag and switches the label to the paid text.
            if (resourceNumCost == 0)
            {
                hadFreeRefreshCards = true;
                SetRefreshCardLabel(false);
            }
        }

        private void RefreshValue1(int preValue, int value, bool needAnim = false)
        {
            // The animated path captures the target value now and tweens the current number from
            // preValue to value over animTime. Queued calls get a fresh animTime because
            // StartPercentAnim runs them after setting it.
            if (needAnim)
            {
                int projectValue1 = m_Parent.CurrentJobData.CareerProject.ProjectValue1;
                value1Sequence = DOTween.Sequence();
                value1Sequence.SetAutoKill(false);
                value1Sequence.Append(DOTween.To((newValue) =>
                {
                    m_Value1ProgressTextMeshProUGUI.text = string.Format(Loc.GS("[ProfessionHidenPanel.TargetAndNow]"), projectValue1, (int)newValue);
                }, preValue, value, animTime).SetEase(Ease.Linear));
                return;
            }
            // The instant path writes the target value and the given value straight into the
            // label.
            m_Value1ProgressTextMeshProUGUI.text = string.Format(Loc.GS("[ProfessionHidenPanel.TargetAndNow]"), m_Parent.CurrentJobData.CareerProject.ProjectValue1, value);
        }

        private void RefreshValue2(int preValue, int value, bool needAnim = false)
        {
            // Same as RefreshValue1, but for the second project value and its own sequence.
            if (needAnim)
            {
                int projectValue2 = m_Parent.CurrentJobData.CareerProject.ProjectValue2;
                value2Sequence = DOTween.Sequence();
                value2Sequence.SetAutoKill(false);
                value2Sequence.Append(DOTween.To((newValue) =>
                {
                    m_Value2ProgressTextMeshProUGUI.text = string.Format(Loc.GS("[ProfessionHidenPanel.TargetAndNow]"), projectValue2, (int)newValue);
                }, preValue, value, animTime).SetEase(Ease.Linear));
                return;
            }
            m_Value2ProgressTextMeshProUGUI.text = string.Format(Loc.GS("[ProfessionHidenPanel.TargetAndNow]"), m_Parent.CurrentJobData.CareerProject.ProjectValue2, value);
        }

        private void RefreshResourceNum(int value, bool needAnim = false)
        {
            // Any running roll is cancelled first, so an older roll cannot overwrite this value.
            refreshResourceNumSource?.SafeCancel();
            if (needAnim)
            {
                refreshResourceNumSource = new CancellationTokenSource();
                // The roll starts from the number currently in the label, so the label must hold a
                // plain integer when this runs.
                UIComponetHelper.NumberRoll(m_ResourceNumTextMeshProUGUI, int.Parse(m_ResourceNumTextMeshProUGUI.text), value, "", 0.1f, refreshResourceNumSource.Token).Forget();
                return;
            }
            m_ResourceNumTextMeshProUGUI.text = value.ToString();
        }

        /// <summary>
        /// 刷新卡牌资源消耗提示
        /// </summary>
        private void RefreshCardPoint()
        {
            JobData jobData = SelfPlayer.CareerPathData.CurrentJobData;
            if (CardInsList != null && CardDataList != null)
            {
                // Walks CardInsCList, which lines up with CardDataList; CardInsList also holds the
                // self-working button, which has no card data.
                for (int i = 0; i < CardInsCList.Count; i++)
                {
                    // A negative ResourceCost is a spend. Green shows when it is affordable and
                    // red when it is not; for example, a cost of -8 with 5 resources shows red. A
                    // zero or positive cost is a gain and shows green.
                    int cost = math.abs(CardDataList[i].ResourceCost);
                    if (CardDataList[i].ResourceCost < 0)
                    {
                        CardInsList[i].transform.Find("ResourceCostRoot/Green").gameObject.SetActive(jobData.CareerProject.ResourceNum >= cost);
                        CardInsList[i].transform.Find("ResourceCostRoot/Red").gameObject.SetActive(jobData.CareerProject.ResourceNum < cost);
                    }
                    else
                    {
                        CardInsList[i].transform.Find("ResourceCostRoot/Green").gameObject.SetActive(true);
                    }
                }
            }
        }

        /// <summary>
        /// 加载卡牌
        /// </summary>
        private void LoadCards()
        {
            // Re-enables the refresh button, which a pick had disabled.
            m_RefreshCardButton.interactable = true;
            // The old card objects are destroyed and the three lists cleared, so their indices
            // follow CurCards from zero again.
            CustomHelper.ClearChilds(m_CardRootRectTransform, null);
            CardInsList.Clear();
            CardInsCList.Clear();
            CardDataList.Clear();
            int resourceNum = m_Parent.CurrentJobData.CareerProject.ResourceNum;
            foreach (CareerCard careerCard in m_Parent.CurrentJobData.CareerProject.CurCards)
            {
                Button ins = UnityEngine.Object.Instantiate(CareerCardItem, m_CardRootRectTransform).GetComponent<Button>();
                CardInsList.Add(ins);
                CardInsCList.Add(ins);
                CardDataList.Add(careerCard);
                ins.transform.Find("Title").GetComponent<TextMeshProUGUI>().text = careerCard.Title;
                ins.transform.Find("Content").GetComponent<TextMeshProUGUI>().text = careerCard.Content;
                string effect = $"{m_Parent.CareerPlay.ProjectValueName1}: {careerCard.Value1Result}\n";
                effect += $"{m_Parent.CareerPlay.ProjectValueName2}: {careerCard.Value2Result}";
                ins.transform.Find("Effect").GetComponent<TextMeshProUGUI>().text = effect;
                // Gains get an explicit "+", while spends already carry their minus sign. For
                // example, 4 shows as "+4" and -6 as "-6", followed by the localized unit.
                ins.transform.Find("ResourceCostRoot/ResourceCostLabel").GetComponent<TextMeshProUGUI>().text = $"{(careerCard.ResourceCost >= 0 ? "+" : "")}{careerCard.ResourceCost}{Loc.GS("[ProfessionHidenPanel.Assets]")}";
                if (careerCard.ResourceCost < 0)
                {
                    int cost = math.abs(careerCard.ResourceCost);
                    ins.transform.Find("ResourceCostRoot/Green").gameObject.SetActive(resourceNum >= cost);
                    ins.transform.Find("ResourceCostRoot/Red").gameObject.SetActive(resourceNum < cost);
                }
                else
                {
                    ins.transform.Find("ResourceCostRoot/Green").gameObject.SetActive(true);
                }
                // The card and button captured here reach OnCardConfirm only after the player
                // confirms the dialog.
                ins.AddListenerWithAudio(() =>
                {
                    DialogFactory.Dialog(EnumDialogType.Normal).SetTitle(Loc.GS("[ProfessionPanel.CardSelect]"))
                    .AddText(string.Format(Loc.GS("[Career.Confirm]"), careerCard.Title))
                    .AddOption(Constant.LocStr.OK, () => OnCardConfirm(careerCard, ins))
                    .AddOption(Constant.LocStr.LetMeThink, null)
                    .Show();
                });
            }
            // Appends the self-working button after the drawn cards and rebinds its handler.
            RefreshSelfWorkingCard();
        }

        /// <summary>
        /// 刷新自主工作卡
        /// </summary>
        private void RefreshSelfWorkingCard()
        {
            m_SelfWorkingCardEffectTextMeshProUGUI.text = string.Format(Loc.GS("[ProfessionHidenPanel.SelfDistribution]"), m_Parent.CurrentJobData.CareerProject.SelfWorkValue);
            // Added after the drawn cards, so CardInsList ends up one entry longer than
            // CardDataList.
            CardInsList.Add(m_SelfWorkingCardButton);
            // Undoes the disabled, chosen and masked state that an earlier pick left on this
            // button.
            m_SelfWorkingCardButton.enabled = true;
            m_SelfWorkingCardButton.transform.Find("Choosed").gameObject.SetActive(false);
            m_SelfWorkingCardButton.transform.Find("Mask").gameObject.SetActive(false);
            // Old listeners are removed first so that repeated LoadCards calls do not stack
            // handlers.
            m_SelfWorkingCardButton.onClick.RemoveAllListeners();
            // SelfWorkValue is read when OK is pressed, not when the button is set up.
            m_SelfWorkingCardButton.AddListenerWithAudio(() =>
            {
                DialogFactory.Dialog(EnumDialogType.Normal).SetTitle(Loc.GS("[ProfessionPanel.Title]"))
                .AddText(Loc.GS("[Career.SelectFree]"))
                .AddOption(Constant.LocStr.OK, () => OnSelfWorkingCardClick(m_Parent.CurrentJobData.CareerProject.SelfWorkValue))
                .AddOption(Constant.LocStr.LetMeThink, null)
                .Show();
            });
        }

        private void SetRefreshCardLabel(bool free)
        {
            m_RefreshCardLabelTextMeshProUGUI.text = Loc.GS(free ? "[ProfessionPanel.FreeRefreshCard]" : "[ProfessionPanel.RefreshCard]");
        }

        private void RefreshLightPoint()
        {
            int resourceNum = m_Parent.CurrentJobData.CareerProject.ResourceNum;
            for (int i = 0; i < m_CardRootRectTransform.childCount; i++)
            {
                Transform child = m_CardRootRectTransform.GetChild(i);
                GameObject green = child.Find("ResourceCostRoot/Green").gameObject;
                GameObject red = child.Find("ResourceCostRoot/Red").gameObject;
                // The cost is parsed from the first two characters of the label that LoadCards
                // writes. For example, "-5" followed by the unit parses as -5, and "+3" as 3.
                int cost = int.Parse(child.Find("ResourceCostRoot/ResourceCostLabel").GetComponent<TextMeshProUGUI>().text.Substring(0, 2));
                if (cost < 0)
                {
                    int absCost = math.abs(cost);
                    green.SetActive(resourceNum >= absCost);
                    red.SetActive(resourceNum < absCost);
                }
                else
                {
                    green.SetActive(true);
                    red.SetActive(false);
                }
            }
        }

        /// <summary>
        /// 说明描述更新
        /// </summary>
        private async UniTaskVoid ProgressTipMethod(CancellationToken token)
        {
            // The first tip shows at once; the loop then swaps tips after random waits.
            m_ProgressTipTextMeshProUGUI.text = m_Parent.CareerPlay.ProgressTipWords.GetRandomElement<string>(null, false);
            while (true)
            {
                // Each wait is drawn from ScrollDescIntervalRange. Cancelling the token through
                // StopProgressTip ends the loop at this delay.
                await UniTask.Delay(TimeSpan.FromSeconds(numericalDatabase.ScrollDescIntervalRange.RandomInRange(true)), cancellationToken: token);

                m_ProgressTipTextMeshProUGUI.text = m_Parent.CareerPlay.ProgressTipWords.GetRandomElement<string>(null, true);
            }
        }
        private void StartProgressTip()
        {
            // A new source is created on every call. The one from the last opening must be
            // cancelled by StopProgressTip in OnClose, or both loops keep writing tips.
            progressTipCts = new CancellationTokenSource();
            ProgressTipMethod(progressTipCts.Token).Forget();
        }
        private void StopProgressTip()
        {
            if (progressTipCts != null)
            {
                progressTipCts.Cancel();
                progressTipCts = null;
            }
        }

        /// <summary>
        /// 将难度数字转为难度描述
        /// </summary>
        /// <returns></returns>
        private string GetDifficultDesc(int value)
        {
            // Values 1 to 4 have their own text. Any other value, including 0, negatives or
            // anything above 4, falls to the hardest description.
            switch (value)
            {
                case 1:
                    return Loc.GS("[ProfessionHidenPanel.Simple]");
                case 2:
                    return Loc.GS("[ProfessionHidenPanel.Ordinary]");
                case 3:
                    return Loc.GS("[ProfessionHidenPanel.Secondary]");
                case 4:
                    return Loc.GS("[ProfessionHidenPanel.Difficulty]");
                default:
                    return Loc.GS("[ProfessionHidenPanel.ExtremelyDifficult]");
            }
        }

        public void SetProjectInfoProgress()
        {
            int progress = m_Parent.CurrentJobData.CareerProject.GetTotalProgress();
            if (progress > 0)
            {
                // The starting value is parsed from the label, so the label must keep its "N%"
                // form. For example, "40%" tweening to 65 grows the bar from 354.4 px to 575.9 px.
                float preValue = float.Parse(m_ProjectInfoProgressLabelTextMeshProUGUI.text.Replace("%", "").Trim());

                infoPercentSeq = DOTween.Sequence();
                infoPercentSeq.SetAutoKill(false);
                infoPercentSeq.Append(DOTween.To((value) =>
                {
                    m_ProjectInfoProgressLabelTextMeshProUGUI.text = $"{(int)value}%";
                    m_ProjectInfoProgressRectTransform.sizeDelta = new Vector2(value * 0.01f * 886, 38);


                }, preValue, progress, animTime).SetEase(Ease.Linear));
            }
            else
            {
                // Zero or negative progress snaps the label and the bar to empty without a tween.
                m_ProjectInfoProgressLabelTextMeshProUGUI.text = "0%";
                m_ProjectInfoProgressRectTransform.sizeDelta = new Vector2(0, 38);
            }
        }

        /// <summary>
        /// 初始化缓存数据
        /// </summary>
        private void InitResourceCache()
        {
            audioManager = App.Make<AudioManager>();

            // -1 is never a real step, so the first OnOpen always treats its step as new.
            stepIndex = -1;

            CareerCardItem = DatabaseSet.GetAsset<GameObject>("CareerCardItem");

            CardInsList = new List<Button>();
            CardDataList = new List<CareerCard>();
            CardInsCList = new List<Button>();

            numericalDatabase = DatabaseSet.GetDatabase<NumericalDatabase>();

        }

        /// <summary>
        /// UI消息注册
        /// </summary>
        private void RegistryUIMsg()
        {
            // Each event name includes SelfPlayer's ID, so the window reacts only to that player's
            // career events.
            CustomHelper.LifeEventDispatcherRegiter($"Player{LifePlayer.SelfPlayer.ID}RefreshCareerProject", OnRefreshCareerProject, true);
            CustomHelper.LifeEventDispatcherRegiter($"Player{LifePlayer.SelfPlayer.ID}CareerCardsRefresh", OnCareerCardsRefresh);
            CustomHelper.LifeEventDispatcherRegiter($"Player{LifePlayer.SelfPlayer.ID}RefreshCareerProjectResource", OnResourceNumChanged);
            CustomHelper.LifeEventDispatcherRegiter($"Player{LifePlayer.SelfPlayer.ID}RefreshCareerProjectValue1", OnProjectValue1Changed);
            CustomHelper.LifeEventDispatcherRegiter($"Player{LifePlayer.SelfPlayer.ID}RefreshCareerProjectValue2", OnProjectValue2Changed);
            CustomHelper.LifeEventDispatcherRegiter($"Player{LifePlayer.SelfPlayer.ID}ProcedureDescRefresh", OnProcedureDescRefresh);
        }

        /// <summary>
        /// 按钮绑定
        /// </summary>
        private void BindBtns()
        {
            // Each button's old listeners are cleared before binding, so binding again does not
            // duplicate handlers.
            m_CloseProjectWindowButton.onClick.RemoveAllListeners();
            m_CloseProjectWindowButton.AddListenerWithAudio(() =>
            {
                Close();
            });

            m_PlatformExplainButton.onClick.RemoveAllListeners();
            m_PlatformExplainButton.AddListenerWithAudio(() =>
            {
                DialogFactory.Dialog(EnumDialogType.Notes).SetTitle(Loc.GS("[ProfessionPanel.JobPlatform]"))
                .AddText(DatabaseSet.GetDatabase<DescriptionDatabase>().CareerDescConfig.JobDescription.ProjectStageDesc)
                .Show();
            });

            m_RefreshCardButton.onClick.RemoveAllListeners();
            m_RefreshCardButton.AddListenerWithAudio(() => OnRefreshCardsClick());
        }

        #region 主项目逻辑
        /// <summary>
        /// 主项目结算检查
        /// </summary>
        private void ProjectEndCheck()
        {
            int totalProgress = m_Parent.CurrentJobData.CareerProject.GetTotalProgress();//主项目总进度
            CareerProjectTemplate projectTpls = DatabaseSet.GetDatabase<CareerPlayDatabase>().FindProjectTemplate(m_Parent.CurrentJobData.CareerPlayId, m_Parent.CurrentJobData.CareerProjectId);//项目模板
            // AwardExp is used in full when the project completes, scaled down on the last step,
            // and unchanged on earlier steps.
            int AwardExp = m_Parent.CurrentJobData.CareerProject.GetComprehensionAward(stepIndex);//年度职业感知经验
            int moneyReward = 0;
            //年度结果语句
            string yearTotalResultDesc = "";

            //1.主项目成功
            if (totalProgress >= 100)
            {
                // Completion at 100% or more: achievement checks run, the project is finished and
                // cleared, and a money reward drawn from FinishMoneyRewardRange is paid and
                // recorded as a bill entry.
                App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.CareerProjectFinish, 1);
                App.Make<AchivementTaskCenter>().TaskCheck(EnumTaskJudge.CareerProjectDifficult, m_Parent.CurrentJobData.CareerProject.Difficult);
                //生涯项目完成
                CareerProjectFinish(m_Parent.CurrentJobData);
                //总项目成功
                FinishProject(SelfPlayer, projectTpls, stepIndex);
                //生涯项目清除
                ClearFinshedCareerProject();

                moneyReward = projectTpls.FinishMoneyRewardRange.RandomInRange(false);
                SelfPlayer.MoneyModifyEvent(moneyReward);
                Life.CurrentLife.RecordBill(EnumBillEntry.CareerProjectBonus, moneyReward, false);

                yearTotalResultDesc = SelfPlayer.GetCareerProjectFinishiResultDesc();
                if (!string.IsNullOrEmpty(yearTotalResultDesc))
                {
                    // Joins the finish text and the perception clause with a comma only when the
                    // finish text is non-empty.
                    yearTotalResultDesc += "，";
                }
                yearTotalResultDesc += $"{Loc.GS("[ProfessionHidenPanel.ProfessionalPerception]")}+{AwardExp}";
            }
            //2.周期项目奖励
            else if (stepIndex == m_Parent.CurrentJobData.CareerProject.Step)
            {
                // Last step reached without completion: the experience is scaled by progress and
                // then divided by 1.5. For example, 90 at 60% gives 90 × 0.6 / 1.5 = 36.
                AwardExp = (int)(AwardExp * (totalProgress / 100f) / 1.5f);

                LifePlayer player = SelfPlayer;

                // A difficulty of up to 3 draws the bonus from Range(3, 5) and a difficulty of 4
                // or 5 from Range(5, 10). Above 5 the bonus stays 0.
                int randFreeExp = 0;

                //减少早期过快获取
                if (player.CareerPathData.CurrentJobData.CareerProject.Difficult <= 3)
                {
                    randFreeExp = App.Make<IFixedRandom>().Range(3, 5, false);
                }
                else if (player.CareerPathData.CurrentJobData.CareerProject.Difficult <= 5)
                {
                    randFreeExp = App.Make<IFixedRandom>().Range(5, 10, false);
                }

                // The bonus is added to the CareerCoreValue property through the event helper.
                LifeEventHelper.ModifyPropertyValueEvent(player, "CareerCoreValue", randFreeExp, randFreeExp);

                yearTotalResultDesc = string.Format(Loc.GS("[ProfessionHidenPanel.ProfessionalPerceptionDes]"), AwardExp, randFreeExp);
            }

            //玩家经验
            CareerExp(SelfPlayer, AwardExp);

            // CareerExp above runs in every case, so a middle step still grants the full AwardExp
            // but leaves the result text empty.
            if (moneyReward > 0)
            {
                yearTotalResultDesc = yearTotalResultDesc + "，项目奖金：" + CustomHelper.MoneyFormat(moneyReward) + "元";
            }

            // Result text is only reported when non-empty: it triggers the ProjectFinish behavior
            // and is handed to the parent panel.
            if (!string.IsNullOrEmpty(yearTotalResultDesc))
            {
                Life.CurrentLife.TriggerBehavior("ProjectFinish", yearTotalResultDesc);
                m_Parent.InputFinishResultDesc(yearTotalResultDesc);
            }
        }
        #endregion

        private EnumWorkAudio GetCareerAudioEnum()
        {
            // Maps the current career's name to the clip played while the description scrolls.
            // Names not listed get the default clip, which several listed careers also use.
            switch (LifePlayer.SelfPlayer.CareerPathData.GetCareer().Name)
            {
                case "保洁":return EnumWorkAudio.Career_B1_BaoJie_JuanNianJieShu;
                case "门卫": return EnumWorkAudio.Career_B1_XiaoFangDun_HeHe;
                case "美发师": return EnumWorkAudio.Career_B1_Kezhangkaijiao_Nabudong;
                case "挖掘机司机": return EnumWorkAudio.Career_B1_WaJueJi_GongZheng;
                case "柜台销售": return EnumWorkAudio.Career_B1_XiaoFangDun_HeHe;
                case "众包外卖骑手": return EnumWorkAudio.Career_B1_XiaoFangDun_HeHe;
                case "英语辅导老师": return EnumWorkAudio.Career_B1_Jiaoshounianiieshu_HowAreYou;
                case "数学辅导老师": return EnumWorkAudio.Career_B1_Jiaoshounianiieshu_HowAreYou;
                case "考古队员": return EnumWorkAudio.Career_B1_KaoGu_HPHS;
                case "程序员": return EnumWorkAudio.Career_B1_XiaoFangDun_HeHe;
                case "英语翻译": return EnumWorkAudio.Career_B1_Kezhangjieshu_HaoyaDa;
                case "车辆设计师": return  EnumWorkAudio.Career_B1_XiaoFangDun_HeHe;
                case "火箭工程师": return EnumWorkAudio.Career_B1_Yishidianji_GK;
                case "公共关系": return EnumWorkAudio.Career_B1_Kezhangkaijiao_Zhege;

                case "厨师": return EnumWorkAudio.Career_B1_Chushi_Zheling;
                case "市场运营": return EnumWorkAudio.Career_B1_Kezhangkaijiao_Hemu;
                case "经理": return EnumWorkAudio.Career_B1_Yishidianji_Dianwa;
                case "医院陪护": return EnumWorkAudio.Career_B1_Huli_Fuwu;
                case "仓库管理": return EnumWorkAudio.Career_B1_XiaoFangDun_HeHe;
                case "学校宿管": return EnumWorkAudio.Career_B1_XiaoFangDun_HeHe;
                default: return EnumWorkAudio.Career_B1_XiaoFangDun_HeHe;
            }
        }

        /// <summary>
        /// 自主工作卡选择
        /// </summary>
        private void OnSelfWorkingCardClick(int value)
        {
            audioManager.Play(EnumWorkAudio.ChooseCard);
            // Adds a third, rounded down. For example, 9 becomes 12 and 10 becomes 13.
            value += Mathf.FloorToInt(value * 1f / 3f);
            int value1 = 0;
            int value2 = 0;
            int randValue = 0;
            // Redraws the split until the larger share is less than three times the smaller. For
            // example, 12 split 3/9 has a ratio of 3 and is rejected, while 4/8 is accepted. A
            // zero share gives an infinite ratio in float division and is rejected too.
            do
            {
                randValue = App.Make<IFixedRandom>().Range(0, value, true);
                value1 = randValue;
                value2 = value - randValue;
            } while (!CheckValueCondition(value1, value2));
            Debug.Log($"数值1分配：{value1}=>数值2分配：{value2}");
            // Every button is disabled; only the self-working button is marked as chosen, and all
            // the others are masked.
            foreach (Button card in CardInsList)
            {
                card.enabled = false;
                bool isChoosed = card == m_SelfWorkingCardButton;
                card.transform.Find("Choosed").gameObject.SetActive(isChoosed);
                card.transform.Find("Mask").gameObject.SetActive(!isChoosed);
            }
            m_RefreshCardButton.interactable = false;
            // The resource display rolls down to 0; the model is then updated, rewards are
            // settled, and the pick is flagged for OnClose.
            RefreshResourceNum(0, true);
            UseSelfWorkingCard(SelfPlayer, value1, value2, stepIndex);
            ProjectEndCheck();
            hasChooseCard = true;
        }

        private bool CheckValueCondition(float value1, float value2)
        {
            // Returns true only when the larger value divided by the smaller is strictly below 3.
            // For example, 3/1 fails and 5/2 passes.
            if (value1 > value2)
            {
                return value1 / value2 < 3f;
            }
            return value2 / value1 < 3f;
        }

        private void OnRefreshCareerProject(object sender, EventArgs eventArgs)
        {
            // A project-level refresh rebuilds the whole window, including the hand.
            LoadUI();
        }

        private void OnCareerCardsRefresh(object sender, EventArgs eventArgs)
        {
            // Rebuilds only the hand, for example after RefreshCards.
            LoadCards();
        }

        /// <summary>
        /// 卡牌确认使用
        /// </summary>
        private void OnCardConfirm(CareerCard careerCard, Button target)
        {
            audioManager.Play(EnumWorkAudio.ChooseCard);
            JobData jobData = SelfPlayer.CareerPathData.CurrentJobData;
            // Only spending cards are checked. For example, a cost of -6 with 5 resources shows a
            // note and nothing else happens.
            if (careerCard.ResourceCost < 0 && jobData.CareerProject.ResourceNum < Mathf.Abs(careerCard.ResourceCost))
            {
                DialogFactory.Dialog(EnumDialogType.Notes).SetTitle(jobData.Name)
                .AddText(Loc.GS("[Career.LackResForCard]"))
                .Show();
                return;
            }
            // The display target is computed before UseCareerCard runs, from the current count
            // plus the signed cost. For example, 20 resources with a cost of -6 rolls to 14.
            RefreshResourceNum(jobData.CareerProject.ResourceNum + careerCard.ResourceCost, true);
            UseCareerCard(SelfPlayer, jobData, careerCard, stepIndex);
            hasChooseCard = true;
            // Locks the hand: every button is disabled, the picked one is marked, and the rest are
            // masked.
            foreach (Button card in CardInsList)
            {
                card.enabled = false;
                bool isChoosed = card == target;
                card.transform.Find("Choosed").gameObject.SetActive(isChoosed);
                card.transform.Find("Mask").gameObject.SetActive(!isChoosed);
            }
            m_RefreshCardButton.interactable = false;
            // Settlement runs after the card has been applied, and the cost colours are then
            // checked against the model's count after the card.
            ProjectEndCheck();
            RefreshCardPoint();
        }

        private void OnResourceNumChanged(object sender, EventArgs eventArgs)
        {
        }

        private void OnProjectValue1Changed(object sender, EventArgs eventArgs)
        {
            // sender carries the old value as Key and the new value as Value. The tween is only
            // queued here and starts together with the next description animation.
            KeyValuePair<int, int> data = (KeyValuePair<int, int>)sender;
            projectValueCallback += () => RefreshValue1(data.Key, data.Value, true);
        }

        private void OnProjectValue2Changed(object sender, EventArgs eventArgs)
        {
            KeyValuePair<int, int> data = (KeyValuePair<int, int>)sender;
            projectValueCallback += () => RefreshValue2(data.Key, data.Value, true);
        }

        private void OnProcedureDescRefresh(object sender, EventArgs eventArgs)
        {
            // sender is the list of newly added lines, which RefreshProcedureDesc expects to sit
            // at the end of ProcedureDesc.
            RefreshProcedureDesc((List<string>)sender).Forget();
        }

        public override void InstallField()
        {
            base.InstallField();
            // The paths are relative to this group's root. If a node is renamed, Find returns null
            // and the GetComponent call throws.
            m_PlatformExplainButton = Transform.Find("WorkPlatFormTitle/PlatformExplain").GetComponent<Button>();
            m_Value1NameTextMeshProUGUI = Transform.Find("ProjectRequest/ProjectValue1Root/Value1Name").GetComponent<TextMeshProUGUI>();
            m_Value1ProgressTextMeshProUGUI = Transform.Find("ProjectRequest/ProjectValue1Root/Value1Progress").GetComponent<TextMeshProUGUI>();
            m_Value2NameTextMeshProUGUI = Transform.Find("ProjectRequest/ProjectValue2Root/Value2Name").GetComponent<TextMeshProUGUI>();
            m_Value2ProgressTextMeshProUGUI = Transform.Find("ProjectRequest/ProjectValue2Root/Value2Progress").GetComponent<TextMeshProUGUI>();
            m_ProgressLabelTextMeshProUGUI = Transform.Find("ProjectInfo/ProgressLabel").GetComponent<TextMeshProUGUI>();
            m_PlanTimeTextMeshProUGUI = Transform.Find("ProjectInfo/PlanTime").GetComponent<TextMeshProUGUI>();
            m_DifficultTextMeshProUGUI = Transform.Find("ProjectInfo/Difficult").GetComponent<TextMeshProUGUI>();
            m_ProjectNameTextMeshProUGUI = Transform.Find("ProjectInfo/ProjectName").GetComponent<TextMeshProUGUI>();
            m_ManagerTextMeshProUGUI = Transform.Find("ProjectInfo/Manager").GetComponent<TextMeshProUGUI>();
            m_ProjectInfoProgressRectTransform = Transform.Find("ProjectInfo/ProjectProgressBg/ProjectInfoProgress").GetComponent<RectTransform>();
            m_ProjectInfoProgressLabelTextMeshProUGUI = Transform.Find("ProjectInfo/ProjectProgressBg/ProjectInfoProgressLabel").GetComponent<TextMeshProUGUI>();
            m_ProgressTipTextMeshProUGUI = Transform.Find("ProjectInfo/ProgressTip").GetComponent<TextMeshProUGUI>();
            m_ResourceNumTextMeshProUGUI = Transform.Find("ChooseCard/ResourceNum").GetComponent<TextMeshProUGUI>();
            m_RefreshCardButton = Transform.Find("ChooseCard/RefreshCard").GetComponent<Button>();
            m_RefreshCardLabelTextMeshProUGUI = Transform.Find("ChooseCard/RefreshCard/RefreshCardLabel").GetComponent<TextMeshProUGUI>();
            m_CardRootRectTransform = Transform.Find("ChooseCard/CardRoot").GetComponent<RectTransform>();
            m_SelfWorkingCardButton = Transform.Find("ChooseCard/SelfWorkingCard").GetComponent<Button>();
            m_SelfWorkingCardEffectTextMeshProUGUI = Transform.Find("ChooseCard/SelfWorkingCard/SelfWorkingCardEffect").GetComponent<TextMeshProUGUI>();
            m_ProcedureDescTextMeshProUGUI = Transform.Find("DescScroll/Viewport/DescContent/ProcedureDesc").GetComponent<TextMeshProUGUI>();
            m_CloseProjectWindowButton = Transform.Find("CloseProjectWindow").GetComponent<Button>();
        }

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
        /// BindParent绑定Parent物体
        /// </summary>
        public virtual void BindParent(ProfessionHidenPanel parent)
        {
            // OnInit already reads m_Parent, through SetProjectInfoProgress and the card logic, so
            // the parent must be bound or serialized before the window initializes.
            this.m_Parent = parent;
        }
    }
}
