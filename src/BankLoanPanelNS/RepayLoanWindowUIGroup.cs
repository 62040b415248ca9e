/*
 * Shows the loan currently selected in the parent bank loan panel and repays it in full after a
 * confirmation dialog. InstallField resolves the widgets by hierarchy path. OnInit sets the fixed
 * labels and wires the two buttons. OnOpen fills in the figures from the parent's CurrentLoan each
 * time the window opens. m_Parent must be set, through BindParent or serialization, before OnOpen
 * or a prepay click, because both read m_Parent.CurrentLoan. A successful repayment sends
 * "RefreshBankLoanPanel" to the UI and closes the window.
 */
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Helper;
using SecondLife.UI;
using UnityEngine;
using UnityEngine.UI;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeEvent;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using TMPro;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm.BankLoanPanelNS
{
    /// <summary>
    /// 提前还贷窗口。
    /// </summary>
    public class RepayLoanWindowUIGroup : UIGroupBase
    {
        /// <summary>
        /// Supplies CurrentLoan, the single loan this window displays and repays.
        /// </summary>
        [SerializeField]
        private BankLoanPanel m_Parent = null;
        [SerializeField]
        private Image m_RootImage = null;
        [SerializeField]
        private TextMeshProUGUI m_RepayLoanWindowTitleTextMeshProUGUI = null;
        [SerializeField]
        private TextMeshProUGUI m_RepayLoanNameTextMeshProUGUI = null;
        [SerializeField]
        private TextMeshProUGUI m_LoanLeftNumTagTextMeshProUGUI = null;
        [SerializeField]
        private TextMeshProUGUI m_LoanLeftYearTagTextMeshProUGUI = null;
        [SerializeField]
        private TextMeshProUGUI m_YearRateTagTextMeshProUGUI = null;
        [SerializeField]
        private TextMeshProUGUI m_ShouldPayThisYearTagTextMeshProUGUI = null;
        [SerializeField]
        private TextMeshProUGUI m_LoanLeftNumTextMeshProUGUI = null;
        [SerializeField]
        private TextMeshProUGUI m_LoanLeftYearTextMeshProUGUI = null;
        [SerializeField]
        private TextMeshProUGUI m_YearRateTextMeshProUGUI = null;
        [SerializeField]
        private TextMeshProUGUI m_ShouldPayThisYearTextMeshProUGUI = null;
        [SerializeField]
        private Button m_PrepayButton = null;
        [SerializeField]
        private TextMeshProUGUI m_PrepayLabelTextMeshProUGUI = null;
        [SerializeField]
        private Button m_RepayLoanCancelButton = null;
        [SerializeField]
        private TextMeshProUGUI m_RepayLoanCancelLabelTextMeshProUGUI = null;

        /// <summary>
        /// 面板标题。
        /// </summary>
        private string PanelDialogTitle => CoreMain.Loc.GS("[ActivityPanelLogic.Bank.Repayment]");
        /// <summary>
        /// 初始化界面组件。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The labels do not depend on the loan, so they are set once at init rather than on
            // every open.
            InitLabel();
            // Clearing the listeners before adding means a repeated OnInit leaves one handler per
            // button, not a stack that would fire the close or the dialog several times.
            m_RepayLoanCancelButton.onClick.RemoveAllListeners();
            // Cancel only closes the window and changes no data.
            m_RepayLoanCancelButton.AddListenerWithAudio(() =>
            {
                Close();
            });
            m_PrepayButton.onClick.RemoveAllListeners();
            m_PrepayButton.AddListenerWithAudio(OnPrepayClick);
        }

        /// <summary>
        /// 打开界面组件。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Value is the amount needed to clear the loan. It is shown here, compared with the
            // player's funds below and passed to PrepaymentLoan.
            m_LoanLeftNumTextMeshProUGUI.text = m_Parent.CurrentLoan.Value.MoneyFormat();
            // Remaining years are LoanYear minus Years, inserted into a localized format. For
            // example, LoanYear 10 and Years 3 shows 7.
            m_LoanLeftYearTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), m_Parent.CurrentLoan.LoanYear - m_Parent.CurrentLoan.Years);
            // The rate is shown with exactly two decimals, so 4.5 becomes "4.50".
            m_YearRateTextMeshProUGUI.text = m_Parent.CurrentLoan.LoanRate.ToString("0.00");
            m_ShouldPayThisYearTextMeshProUGUI.text = m_Parent.CurrentLoan.LoanMoneyThisYear.MoneyFormat();
            // While years remain the button reads as an early repayment. At zero or below, for
            // example LoanYear 10 and Years 10, it reads as a plain repayment.
            if (m_Parent.CurrentLoan.LoanYear - m_Parent.CurrentLoan.Years > 0)
            {
                // 提前还贷
                m_PrepayLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[BankLoanPanel.Prepay]");
            }
            else
            {
                // 还贷
                m_PrepayLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[BankLoanPanel.PayLoan]");
            }
            // The button is enabled only when cash plus bank balance cover the whole Value. For
            // example, 3000 cash plus 2000 in the bank against a 5000 loan passes because the test
            // is >=, while 5001 disables it. The check runs only on open, so changes to the
            // player's money while the window is open do not update it.
            if ((LifePlayer.SelfPlayer.Money.Value + Life.CurrentLife.PlayerBank.Money) >= m_Parent.CurrentLoan.Value)
            {
                m_PrepayButton.interactable = true;
            }
            else
            {
                m_PrepayButton.interactable = false;
            }
        }

        /// <summary>
        /// Fills the fixed tag texts and the cancel caption from localization.
        /// </summary>
        private void InitLabel()
        {
            m_RepayLoanWindowTitleTextMeshProUGUI.text = CoreMain.Loc.GS("[ActivityPanelLogic.Bank.Repayment]");
            m_LoanLeftNumTagTextMeshProUGUI.text = CoreMain.Loc.GS("[BankLoanPanel.LoanLeftNumTag]");
            m_LoanLeftYearTagTextMeshProUGUI.text = CoreMain.Loc.GS("[BankLoanPanel.LoanLeftYearTag]");
            m_YearRateTagTextMeshProUGUI.text = CoreMain.Loc.GS("[BankLoanPanel.YearRateTag]");
            m_ShouldPayThisYearTagTextMeshProUGUI.text = CoreMain.Loc.GS("[BankLoanPanel.ShouldPayThisYearTag]");
            m_RepayLoanCancelLabelTextMeshProUGUI.text = ConstantVariable.Constant.LocStr.Cancel;
        }

        /// <summary>
        /// Opens a confirmation dialog whose only option is OK. Its handler rechecks funds, then
        /// calls PrepaymentLoan. A true result shows the repaid amount, refreshes the parent and
        /// closes. A false result shows the failure text and leaves the window open.
        /// </summary>
        private void OnPrepayClick()
        {
            DialogFactory.Dialog(EnumDialogType.Normal, 0,
                EnumActivitiesType.None, EnumAnimType.NormalActions)
                .SetTitle(PanelDialogTitle)
                .AddText(CoreMain.Loc.GS("[BankLoanPanel.PrepayLoanTip]"))
                .AddOption(ConstantVariable.Constant.LocStr.OK, () =>
                {
                    // After confirmation, the loan value is compared with cash plus bank, as when
                    // enabling the button. If they are short, a can't-afford dialog is shown and
                    // nothing is repaid.
                    if (m_Parent.CurrentLoan.Value > (LifePlayer.SelfPlayer.Money.Value + Life.CurrentLife.PlayerBank.Money))
                    {
                        DialogFactory.Dialog(EnumDialogType.Fail)
                            .SetTitle(PanelDialogTitle)
                            .AddText(CoreMain.Loc.GS("[BankLoanPanel.CantPrepayLoan]"))
                            .Show(priorityType: EnumDialogPriorityType.CantAfford);
                        return;
                    }
                    // The loan is identified to the bank by its Description and AssetGUID together
                    // with the amount. The boolean result alone decides which branch follows.
                    if (Life.CurrentLife.PlayerBank.PrepaymentLoan( m_Parent.CurrentLoan.Description, m_Parent.CurrentLoan.Value, m_Parent.CurrentLoan.AssetGUID))
                    {
                        // The message reads CurrentLoan.Value before the refresh message is sent,
                        // so it shows the amount that was just repaid.
                        DialogFactory.Dialog(EnumDialogType.Fail)
                                   .SetTitle(PanelDialogTitle)
                                   .AddText(string.Format(CoreMain.Loc.GS("[BankLoanPanel.PrepayLoanSuccessFormat]"), m_Parent.CurrentLoan.Value.MoneyFormat()))
                                   .Show(priorityType: EnumDialogPriorityType.CantAfford);
                        // The refresh is sent before Close so the parent panel reloads its loan
                        // data while this window shuts.
                        SendUIMessage("RefreshBankLoanPanel");
                        Close();
                        return;
                    }
                    // Reached only when PrepaymentLoan returns false.
                    DialogFactory.Dialog(EnumDialogType.Fail)
                        .SetTitle(PanelDialogTitle)
                        .AddText(CoreMain.Loc.GS("[BankLoanPanel.PrepayLoanFail]"))
                        .Show(priorityType: EnumDialogPriorityType.CantAfford);
                })
                .Show();
        }

        /// <summary>
        /// 获取组件。
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            // Each path must match the prefab hierarchy exactly. If a node is renamed, Find
            // returns null and the GetComponent call throws a NullReferenceException.
            m_RootImage = Transform.Find("Root").GetComponent<Image>();
            m_RepayLoanWindowTitleTextMeshProUGUI = Transform.Find("Root/RepayLoanTitleRoot/RepayLoanWindowTitle").GetComponent<TextMeshProUGUI>();
            m_RepayLoanNameTextMeshProUGUI = Transform.Find("Root/MidRoot/RepayLoanName").GetComponent<TextMeshProUGUI>();
            m_LoanLeftNumTagTextMeshProUGUI = Transform.Find("Root/MidRoot/LoanLeftNumTag").GetComponent<TextMeshProUGUI>();
            m_LoanLeftYearTagTextMeshProUGUI = Transform.Find("Root/MidRoot/LoanLeftYearTag").GetComponent<TextMeshProUGUI>();
            m_YearRateTagTextMeshProUGUI = Transform.Find("Root/MidRoot/YearRateTag").GetComponent<TextMeshProUGUI>();
            m_ShouldPayThisYearTagTextMeshProUGUI = Transform.Find("Root/MidRoot/ShouldPayThisYearTag").GetComponent<TextMeshProUGUI>();
            m_LoanLeftNumTextMeshProUGUI = Transform.Find("Root/MidRoot/LoanLeftNum").GetComponent<TextMeshProUGUI>();
            m_LoanLeftYearTextMeshProUGUI = Transform.Find("Root/MidRoot/LoanLeftYear").GetComponent<TextMeshProUGUI>();
            m_YearRateTextMeshProUGUI = Transform.Find("Root/MidRoot/YearRate").GetComponent<TextMeshProUGUI>();
            m_ShouldPayThisYearTextMeshProUGUI = Transform.Find("Root/MidRoot/ShouldPayThisYear").GetComponent<TextMeshProUGUI>();
            m_PrepayButton = Transform.Find("Root/Prepay").GetComponent<Button>();
            m_PrepayLabelTextMeshProUGUI = Transform.Find("Root/Prepay/PrepayLabel").GetComponent<TextMeshProUGUI>();
            m_RepayLoanCancelButton = Transform.Find("Root/RepayLoanCancel").GetComponent<Button>();
            m_RepayLoanCancelLabelTextMeshProUGUI = Transform.Find("Root/RepayLoanCancel/RepayLoanCancelLabel").GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// 初始化子窗体界面组件。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }

        /// <summary>
        /// 更新子窗体界面组件。
        /// </summary>
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }

        /// <summary>
        /// 打开子窗体界面组件。
        /// </summary>
        /// <param name="userData">用户自定义数据。</param>
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        /// <summary>
        /// 销毁子窗体界面组件。
        /// </summary>
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }
        
        /// <summary>
        /// 绑定的父窗体。
        /// </summary>
        public virtual void BindParent( BankLoanPanel parent)
        {
            // Must run before OnOpen so that CurrentLoan refers to the intended panel.
            m_Parent = parent;
        }
    }
}
