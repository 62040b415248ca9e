/*
 * Shows up to two of the player's loans from CurrentLife.PlayerBank.Loans in two fixed rows and
 * tracks which one the parent panel holds as current. OnInit writes the row captions once. The
 * public RefreshLoanInfo, not called within this class, sets which rows, tip and highlight are
 * visible, points m_Parent.CurrentLoan at the first loan and fills the rows. Rows are clickable
 * only when two loans exist, and a click moves both the highlight and CurrentLoan to that row.
 * BindParent must run before RefreshLoanInfo, since m_Parent is read throughout.
 */
using CatLib;
using DG.Tweening;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SecondLife.API;
using static SecondLife.Data.Life;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeBank;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using SecondLife.UI;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using static Wingjoy.Framework.Runtime.CoreMain;

namespace HotFixUIForm.BankLoanPanelNS
{
    public class BankLoanInfoUIGroup : UIGroupBase
    {
        /// <summary>
        /// Set by BindParent; its CurrentLoan is written on refresh and on row clicks and read by
        /// SetFirstLoan.
        /// </summary>
        [SerializeField]
        #region 字段
        private BankLoanPanel m_Parent;
		[SerializeField]
		private Button m_FirstLoanButton;
		[SerializeField]
		private TextMeshProUGUI m_LoanTotalYearTagTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_LoanLeftYearTagTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_ShoulPayNumTagTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_ShouldPayThisYearTagTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_LoanLeftNumTagTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_LoanTotalYearTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_LoanLeftYearTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_ShoulPayNumTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_ShouldPayThisYearTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_LoanLeftNumTextMeshProUGUI;
		[SerializeField]
		private Image m_FirstChooseImage;
		[SerializeField]
		private Button m_SecondLoanButton;
		[SerializeField]
		private TextMeshProUGUI m_SecondLoanTotalYearTagTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_SecondLoanLeftYearTagTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_SecondShoulPayNumTagTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_SecondShouldPayThisYearTagTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_SecondLoanLeftNumTagTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_SecondLoanTotalYearTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_SecondLoanLeftYearTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_SecondShoulPayNumTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_SecondShouldPayThisYearTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_SecondLoanLeftNumTextMeshProUGUI;
		[SerializeField]
		private Image m_SecondChooseImage;
		/// <summary>
		/// Visible only when the loan list is empty.
		/// </summary>
		[SerializeField]
		private RectTransform m_NoLoanTipRectTransform;
		[SerializeField]
		private TextMeshProUGUI m_NoLoanTipLabelTextMeshProUGUI;
		#endregion

		#region 生命周期
		/// <summary>
		/// Every field comes from a fixed child path under LoanRoot; a renamed child makes Find
		/// return null and GetComponent throw.
		/// </summary>
		public override void InstallField()
		{
			base.InstallField();
			this.m_FirstLoanButton = this.Transform.Find("LoanRoot/FirstLoan").GetComponent<Button>();
			this.m_LoanTotalYearTagTextMeshProUGUI = this.Transform.Find("LoanRoot/FirstLoan/LoanTotalYearTag").GetComponent<TextMeshProUGUI>();
			this.m_LoanLeftYearTagTextMeshProUGUI = this.Transform.Find("LoanRoot/FirstLoan/LoanLeftYearTag").GetComponent<TextMeshProUGUI>();
			this.m_ShoulPayNumTagTextMeshProUGUI = this.Transform.Find("LoanRoot/FirstLoan/ShoulPayNumTag").GetComponent<TextMeshProUGUI>();
			this.m_ShouldPayThisYearTagTextMeshProUGUI = this.Transform.Find("LoanRoot/FirstLoan/ShouldPayThisYearTag").GetComponent<TextMeshProUGUI>();
			this.m_LoanLeftNumTagTextMeshProUGUI = this.Transform.Find("LoanRoot/FirstLoan/LoanLeftNumTag").GetComponent<TextMeshProUGUI>();
			this.m_LoanTotalYearTextMeshProUGUI = this.Transform.Find("LoanRoot/FirstLoan/LoanTotalYear").GetComponent<TextMeshProUGUI>();
			this.m_LoanLeftYearTextMeshProUGUI = this.Transform.Find("LoanRoot/FirstLoan/LoanLeftYear").GetComponent<TextMeshProUGUI>();
			this.m_ShoulPayNumTextMeshProUGUI = this.Transform.Find("LoanRoot/FirstLoan/ShoulPayNum").GetComponent<TextMeshProUGUI>();
			this.m_ShouldPayThisYearTextMeshProUGUI = this.Transform.Find("LoanRoot/FirstLoan/ShouldPayThisYear").GetComponent<TextMeshProUGUI>();
			this.m_LoanLeftNumTextMeshProUGUI = this.Transform.Find("LoanRoot/FirstLoan/LoanLeftNum").GetComponent<TextMeshProUGUI>();
			this.m_FirstChooseImage = this.Transform.Find("LoanRoot/FirstLoan/FirstChoose").GetComponent<Image>();
			this.m_SecondLoanButton = this.Transform.Find("LoanRoot/SecondLoan").GetComponent<Button>();
			this.m_SecondLoanTotalYearTagTextMeshProUGUI = this.Transform.Find("LoanRoot/SecondLoan/SecondLoanTotalYearTag").GetComponent<TextMeshProUGUI>();
			this.m_SecondLoanLeftYearTagTextMeshProUGUI = this.Transform.Find("LoanRoot/SecondLoan/SecondLoanLeftYearTag").GetComponent<TextMeshProUGUI>();
			this.m_SecondShoulPayNumTagTextMeshProUGUI = this.Transform.Find("LoanRoot/SecondLoan/SecondShoulPayNumTag").GetComponent<TextMeshProUGUI>();
			this.m_SecondShouldPayThisYearTagTextMeshProUGUI = this.Transform.Find("LoanRoot/SecondLoan/SecondShouldPayThisYearTag").GetComponent<TextMeshProUGUI>();
			this.m_SecondLoanLeftNumTagTextMeshProUGUI = this.Transform.Find("LoanRoot/SecondLoan/SecondLoanLeftNumTag").GetComponent<TextMeshProUGUI>();
			this.m_SecondLoanTotalYearTextMeshProUGUI = this.Transform.Find("LoanRoot/SecondLoan/SecondLoanTotalYear").GetComponent<TextMeshProUGUI>();
			this.m_SecondLoanLeftYearTextMeshProUGUI = this.Transform.Find("LoanRoot/SecondLoan/SecondLoanLeftYear").GetComponent<TextMeshProUGUI>();
			this.m_SecondShoulPayNumTextMeshProUGUI = this.Transform.Find("LoanRoot/SecondLoan/SecondShoulPayNum").GetComponent<TextMeshProUGUI>();
			this.m_SecondShouldPayThisYearTextMeshProUGUI = this.Transform.Find("LoanRoot/SecondLoan/SecondShouldPayThisYear").GetComponent<TextMeshProUGUI>();
			this.m_SecondLoanLeftNumTextMeshProUGUI = this.Transform.Find("LoanRoot/SecondLoan/SecondLoanLeftNum").GetComponent<TextMeshProUGUI>();
			this.m_SecondChooseImage = this.Transform.Find("LoanRoot/SecondLoan/SecondChoose").GetComponent<Image>();
			this.m_NoLoanTipRectTransform = this.Transform.Find("LoanRoot/NoLoanTip").GetComponent<RectTransform>();
			this.m_NoLoanTipLabelTextMeshProUGUI = this.Transform.Find("LoanRoot/NoLoanTip/NoLoanTipLabel").GetComponent<TextMeshProUGUI>();
		}

		/// <summary>
		/// These overrides only forward to the base class.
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

		public virtual void BindParent(HotFixUIForm.BankLoanPanel parent)
		{
			this.m_Parent = parent;
		}

		/// <summary>
		/// Captions are written once here; row values are written later by RefreshLoanInfo.
		/// </summary>
		public override void OnInit(object userData)
		{
			base.OnInit(userData);
			InitLabel();
		}

		#endregion

		#region 内部方法

		/// <summary>
		/// 多语言
		/// </summary>
		private void InitLabel()
		{
			// The second row reuses the first row's caption keys, so both rows carry the same
			// captions.
			m_LoanTotalYearTagTextMeshProUGUI.text = Loc.GS("[BankLoanPanel.LoanTotalYearTag]");
			m_LoanLeftYearTagTextMeshProUGUI.text = Loc.GS("[BankLoanPanel.LoanLeftYearTag]");
			m_ShoulPayNumTagTextMeshProUGUI.text = Loc.GS("[BankLoanPanel.ShoulPayNumTag]");
			m_ShouldPayThisYearTagTextMeshProUGUI.text = Loc.GS("[BankLoanPanel.ShouldPayThisYearTag]");
			m_LoanLeftNumTagTextMeshProUGUI.text = Loc.GS("[BankLoanPanel.LoanLeftNumTag]");
			m_SecondLoanTotalYearTagTextMeshProUGUI.text = Loc.GS("[BankLoanPanel.LoanTotalYearTag]");
			m_SecondLoanLeftYearTagTextMeshProUGUI.text = Loc.GS("[BankLoanPanel.LoanLeftYearTag]");
			m_SecondShoulPayNumTagTextMeshProUGUI.text = Loc.GS("[BankLoanPanel.ShoulPayNumTag]");
			m_SecondShouldPayThisYearTagTextMeshProUGUI.text = Loc.GS("[BankLoanPanel.ShouldPayThisYearTag]");
			m_SecondLoanLeftNumTagTextMeshProUGUI.text = Loc.GS("[BankLoanPanel.LoanLeftNumTag]");
		}

		/// <summary>
		/// 刷新贷款信息
		/// </summary>
		public void RefreshLoanInfo()
        {
			// Reads the bank's list at call time, so each refresh reflects the current loans.
			List<Loan> Loans = CurrentLife.PlayerBank.Loans;
            // The tip is set before the count check, so with three or more loans it is hidden and
            // then the exception stops the refresh before any row changes.
            m_NoLoanTipRectTransform.gameObject.SetActive(Loans.Count == 0);
			// Only two rows exist, so a longer list is rejected rather than partly shown.
			if (Loans.Count > 2)
			{
				throw new Exception("贷款最多2个");
            }
            // Trace: 0 loans shows the tip and hides both rows; 1 shows the first row, unclickable
            // and without highlight; 2 shows both rows, makes both clickable and highlights the
            // first. The second highlight starts hidden in every case.
            m_FirstLoanButton.gameObject.SetActive(Loans.Count >= 1);
            m_SecondLoanButton.gameObject.SetActive(Loans.Count == 2);
            // Disabling the Button component leaves the row visible but ignores clicks, which is
            // how a single loan is shown.
            m_FirstLoanButton.enabled = Loans.Count == 2;
            m_SecondLoanButton.enabled = Loans.Count == 2;
            m_FirstChooseImage.gameObject.SetActive(Loans.Count == 2);
            m_SecondChooseImage.gameObject.SetActive(false);
            // With no loans, CurrentLoan is left as it was.
            if (Loans.Count == 0)
            {
				return;
            }
            // Must come before SetFirstLoan, which reads CurrentLoan instead of Loans[0]; it also
            // makes the first loan the default selection, matching the first highlight.
            m_Parent.CurrentLoan = Loans[0];
            SetFirstLoan();
			if (Loans.Count == 2)
			{
				SetSecondLoan();
			}
        }

		/// <summary>
		/// 设置第一个贷款显示
		/// </summary>
		private void SetFirstLoan()
		{
			m_LoanTotalYearTextMeshProUGUI.text = string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"),m_Parent.CurrentLoan.LoanYear);
			// Example: LoanYear 5 and Years 3 give 2; Years 6 gives -1, which takes the else
			// branch and shows the expired text.
			var LoanLeftYear = m_Parent.CurrentLoan.LoanYear - m_Parent.CurrentLoan.Years;
			if (LoanLeftYear >= 0)
			{
				m_LoanLeftYearTextMeshProUGUI.text = string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), LoanLeftYear);
            }
			else
			{
				m_LoanLeftYearTextMeshProUGUI.text = string.Format(Loc.GS("[BankLoanPanel.LoadExpire]"));
			}
			m_ShoulPayNumTextMeshProUGUI.text = CustomHelper.MoneyFormat(m_Parent.CurrentLoan.TotalLoanMoney);
			m_ShouldPayThisYearTextMeshProUGUI.text = CustomHelper.MoneyFormat(m_Parent.CurrentLoan.LoanMoneyThisYear);
			m_LoanLeftNumTextMeshProUGUI.text = CustomHelper.MoneyFormat(m_Parent.CurrentLoan.Value);
			// Rebinding happens only with two loans; with one loan any earlier listener stays but
			// the disabled button cannot fire it.
			if (m_FirstLoanButton.enabled)
			{
				m_FirstLoanButton.onClick.RemoveAllListeners();
				// The click looks up Loans[0] at click time rather than holding the loan from this
				// refresh.
				CustomHelper.AddListenerWithAudio(m_FirstLoanButton, () =>
				{
					m_FirstChooseImage.gameObject.SetActive(true);
					m_SecondChooseImage.gameObject.SetActive(false);
					m_Parent.CurrentLoan = CurrentLife.PlayerBank.Loans[0];
				}, false);
			}
		}

		/// <summary>
		/// 设置第二个贷款显示
		/// </summary>
		private void SetSecondLoan()
		{
			// Reached only when the list holds exactly two loans, so index 1 exists.
			Loan SecondLoan = CurrentLife.PlayerBank.Loans[1];
			m_SecondLoanTotalYearTextMeshProUGUI.text = string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), SecondLoan.LoanYear);
			// Example: LoanYear 10 and Years 4 show 6.
			m_SecondLoanLeftYearTextMeshProUGUI.text = string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), SecondLoan.LoanYear - SecondLoan.Years);
			m_SecondShoulPayNumTextMeshProUGUI.text = CustomHelper.MoneyFormat(SecondLoan.TotalLoanMoney);
			m_SecondShouldPayThisYearTextMeshProUGUI.text = CustomHelper.MoneyFormat(SecondLoan.LoanMoneyThisYear);
			// Remaining is TotalLoanMoney minus PaidMoney, e.g. 120000 - 20000 shows 100000.
			m_SecondLoanLeftNumTextMeshProUGUI.text = CustomHelper.MoneyFormat(SecondLoan.TotalLoanMoney - SecondLoan.PaidMoney);
			if (m_SecondLoanButton.enabled)
			{
				m_SecondLoanButton.onClick.RemoveAllListeners();
				// Mirrors the first row's click: second highlight on, first off, CurrentLoan set
				// to Loans[1].
				CustomHelper.AddListenerWithAudio(m_SecondLoanButton, () =>
				{
					m_FirstChooseImage.gameObject.SetActive(false);
					m_SecondChooseImage.gameObject.SetActive(true);
					m_Parent.CurrentLoan = CurrentLife.PlayerBank.Loans[1];
				}, false);
			}
		}


		/// <summary>
		/// 设置选中状态
		/// </summary>
		/// <param name="index"></param>
		public void SetChooseState(int index)
		{
			// Only the highlight changes; CurrentLoan is untouched, so callers must keep the two
			// in step. Index 0 or 1 lights that row, and any other value hides both.
			m_FirstChooseImage.gameObject.SetActive(index == 0);
			m_SecondChooseImage.gameObject.SetActive(index == 1);
		}
        #endregion

    }
}
