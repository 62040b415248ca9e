/*
 * Drives the loan panel's behaviour: on init it sets localized labels, wires the return button to
 * close the panel and subscribes to a refresh message. On open it refreshes and then fades the
 * panel in. A refresh reads the current player's loan count to set the viewport offset, the button
 * states and the click handlers, and then redraws the loan info group. Setting CurrentLoan tells
 * the info group which list index is selected.
 */
using Cysharp.Threading.Tasks;
using SecondLife.Data;
using SecondLife.Game.LifeBank;
using SecondLife.Game.LifeDatabase;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    /// <summary>
    /// 银行贷款界面逻辑代码
    /// </summary>
    public partial class BankLoanPanel
    {
        /// <summary>
        /// The setter notifies the info group before it stores the value, and the getter returns
        /// the stored loan.
        /// </summary>
        public Loan CurrentLoan//当前在查看的贷款信息
        {
            get => currentLoan;
            set
            {
                OnCurrentLoanChoosed(value);
                currentLoan = value;
            }
        }

        private Loan currentLoan = null;

        /// <summary>
        /// Labels are filled from localization keys once, at init, not on each refresh.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[ActivityPanelLogic.Bank.Loan]");
            m_RepayLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[ActivityPanelLogic.Bank.Repayment]");
            m_ApplyLoanLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[ActivityPanelLogic.Bank.ToLoan]");
            // Clearing listeners first stops repeated inits from stacking extra close handlers.
            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.AddReturnListenerWithAudio(() =>
            {
                CoreHotFix.UI.Close(this);
            }, GameObject);
            // Other UI can send "RefreshBankLoanPanel" to redraw this panel without reopening it.
            RegistryUIMsg();
        }

        public override  async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Refreshing before the fade makes the panel show current loan data as it appears.
            Refresh();
            await UIAnim.ShowFade(GameObject);
        }

        private void RegistryUIMsg()
        {
            //刷新界面
            RegisterUIMessageReceiver("RefreshBankLoanPanel", (data) =>
            {
                Refresh();
            });
        }

        /// <summary>
        /// 界面刷新
        /// </summary>
        private void Refresh()
        {
            // Example: with 2 loans, the viewport's top edge moves down 350 units and ApplyLoan
            // becomes non-interactable because the count is not zero.
            SetBtnState(Life.CurrentLife.PlayerBank.Loans.Count);
            m_BankLoanInfoUIGroup.RefreshLoanInfo();
        }

        /// <summary>
        /// 设置按钮的状态
        /// </summary>
        /// <param name="loanCount"></param>
        public void SetBtnState(int loanCount)
        {
            //计算父级显示区域偏移
            m_ViewportRectTransform.offsetMax = loanCount == 2 ? new Vector2(0, -350) : Vector2.zero;
            //设置贷款按钮
            m_ApplyLoanButton.interactable = !Life.CurrentLife.IsBehaviorTriggered("ApplyLoan") && loanCount == 0;
            // With 0 loans the Disable sprite is used and the Button component is disabled; with 1
            // or more, the normal sprite is used and clicks work.
            m_RepayButton.GetComponent<Image>().sprite = DatabaseSet.GetAsset<SpriteAtlas>("IconAtlas").GetSprite(loanCount > 0 ? "Loan_Bank_Option" : "Loan_Bank_Option_Disable");
            m_RepayButton.enabled = loanCount > 0;
            BindBtns();
        }

        /// <summary>
        /// 绑定按钮状态
        /// </summary>
        private void BindBtns()
        {
            // Each rebind removes old handlers first, so repeated refreshes leave one opening
            // handler per button.
            if (m_ApplyLoanButton.interactable)
            {//悲剧，这里不能唯一注册,需要依赖多个其他UI
                m_ApplyLoanButton.onClick.RemoveAllListeners();
                m_ApplyLoanButton.AddListenerWithAudio(() =>
                {
                    // The window opens with null userData.
                    m_ApplyLoanWindowUIGroup.Open(null);
                });
            }
            if (m_RepayButton.interactable)
            {
                m_RepayButton.onClick.RemoveAllListeners();
                m_RepayButton.AddListenerWithAudio(() =>
                {
                    m_RepayLoanWindowUIGroup.Open(null);
                });
            }
        }

        private void OnCurrentLoanChoosed(Loan loan)
        {
            // FindIndex returns -1 when the loan is null or not in the player's list.
            m_BankLoanInfoUIGroup.SetChooseState(Life.CurrentLife.PlayerBank.Loans.FindIndex((o) => o == loan));
        }
    }
}
