/*
 * Runs a loan application window with two dropdowns, one for amount and one for term, each
 * starting with a placeholder option at index 0. OnInit sets the labels, builds both dropdowns and
 * binds the buttons. OnOpen resets both dropdowns to the placeholder and disables confirm. Each
 * dropdown change re-checks that both hold a real pick before enabling confirm. Confirm closes the
 * window, asks CurrentLife.PlayerBank.Loan for the chosen amount and term, and on success shows a
 * dialog and sends the RefreshBankLoanPanel UI message.
 */
using static SecondLife.Data.Life;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeAudio;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using SecondLife.UI;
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
	public class ApplyLoanWindowUIGroup : UIGroupBase
	{
		/// <summary>
		/// Loan amounts offered, in dropdown order; option index i (1 to 4) maps to loanNumList[i -
		/// 1] because index 0 is the placeholder.
		/// </summary>
		private List<long> loanNumList;
		/// <summary>
		/// Terms offered, paired with the year dropdown the same way: option 3 picks loanYear[2],
		/// which is 5.
		/// </summary>
		private List<int> loanYear;

		/// <summary>
		/// Owning panel, assigned through BindParent.
		/// </summary>
		[SerializeField]
		#region 字段
		private BankLoanPanel m_Parent;
		[SerializeField]
		private Image m_RootImage;
		[SerializeField]
		private TextMeshProUGUI m_ApplyLoanWindowTitleTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_ChooseLoanNumTextMeshProUGUI;
		[SerializeField]
		private TextMeshProUGUI m_ChooseLoanYearTextMeshProUGUI;
		[SerializeField]
		private TMP_Dropdown m_ChooseNumDropdownTMP_Dropdown;
		[SerializeField]
		private TMP_Dropdown m_ChooseYearDropdownTMP_Dropdown;
		[SerializeField]
		private Button m_ApplyLoanConfirmButton;
		[SerializeField]
		private TextMeshProUGUI m_ApplyLoanConfirmLabelTextMeshProUGUI;
		[SerializeField]
		private Button m_ApplyLoanCancelButton;
		[SerializeField]
		private TextMeshProUGUI m_ApplyLoanCancelLabelTextMeshProUGUI;

		#endregion

		/// <summary>
		/// Clearing each button's onClick before binding keeps a repeated call from stacking
		/// duplicate handlers.
		/// </summary>
		public override void OnInit(object userData)
		{
			base.OnInit(userData);
			//多语言部分
			m_ApplyLoanWindowTitleTextMeshProUGUI.text = Loc.GS("[ActivityPanelLogic.Bank.ToLoan]");
			m_ChooseLoanNumTextMeshProUGUI.text = Loc.GS("[ActivityPanelLogic.Bank.ChooseLoanNum]");
			m_ChooseLoanYearTextMeshProUGUI.text = Loc.GS("[ActivityPanelLogic.Bank.ChooseLoanYear]");
			m_ApplyLoanConfirmLabelTextMeshProUGUI.text = Constant.LocStr.OK;
			m_ApplyLoanCancelLabelTextMeshProUGUI.text = Constant.LocStr.Cancel;

			//为下拉菜单赋值
			SetLoanDropDown();
			//为按钮添加事件
			m_ApplyLoanCancelButton.onClick.RemoveAllListeners();
			// Cancel only closes the window; no loan is requested.
			CustomHelper.AddListenerWithAudio(m_ApplyLoanCancelButton, () => {
				base.Close();
			}, false);

            m_ApplyLoanConfirmButton.onClick.RemoveAllListeners();
			CustomHelper.AddListenerWithAudio(m_ApplyLoanConfirmButton, OnConfirmClick, false);
        }

		/// <summary>
		/// Resets on every open so an earlier pick never carries into a new application.
		/// </summary>
		public override void OnOpen(object userData)
		{
			base.OnOpen(userData);
			//每次重开面板默认不可点击,并且为第一个值
			Refresh();
		}

		/// <summary>
		/// The button is disabled directly rather than through OnDropDwnValueChanged, so it ends
		/// disabled even when both dropdowns already sat at index 0.
		/// </summary>
		private void Refresh()
		{
			m_ApplyLoanConfirmButton.interactable = false;
			m_ChooseNumDropdownTMP_Dropdown.value = 0;
			m_ChooseYearDropdownTMP_Dropdown.value = 0;
		}

		/// <summary>
		/// 为下拉菜单赋值
		/// </summary>
		private void SetLoanDropDown()
		{
			// These lists and the four hard-coded option lines below must keep the same length and
			// order, or the value - 1 lookups in OnConfirmClick point at the wrong entry.
			loanNumList = new List<long>() { 50000,100000,300000,1000000 };
			loanYear = new List<int>() { 1,2,5,10 };
			// One placeholder goes first in both dropdowns, giving each the index 0 that the
			// change handler and OnConfirmClick treat as no choice.
			TMP_Dropdown.OptionData emptyOptionData = new TMP_Dropdown.OptionData
			{
				text = Constant.LocStr.PleaseChoose
            };
            m_ChooseNumDropdownTMP_Dropdown.ClearOptions();
            m_ChooseNumDropdownTMP_Dropdown.AddOptions(new List<TMP_Dropdown.OptionData>
			{
				emptyOptionData,
                new TMP_Dropdown.OptionData(string.Format(Loc.GS("[SelectPaywayUIGroupLogic.feeFormat]"), CustomHelper.MoneyFormat(loanNumList[0]))),
                new TMP_Dropdown.OptionData(string.Format(Loc.GS("[SelectPaywayUIGroupLogic.feeFormat]"), CustomHelper.MoneyFormat(loanNumList[1]))),
                new TMP_Dropdown.OptionData(string.Format(Loc.GS("[SelectPaywayUIGroupLogic.feeFormat]"), CustomHelper.MoneyFormat(loanNumList[2]))),
                new TMP_Dropdown.OptionData(string.Format(Loc.GS("[SelectPaywayUIGroupLogic.feeFormat]"), CustomHelper.MoneyFormat(loanNumList[3]))),
            });

            // Both dropdowns share one handler; clearing first stops it being registered twice.
            m_ChooseNumDropdownTMP_Dropdown.onValueChanged.RemoveAllListeners();
            m_ChooseNumDropdownTMP_Dropdown.onValueChanged.AddListener(OnDropDwnValueChanged);

            m_ChooseYearDropdownTMP_Dropdown.ClearOptions();
            m_ChooseYearDropdownTMP_Dropdown.AddOptions(new List<TMP_Dropdown.OptionData>
			{
                emptyOptionData,
                new TMP_Dropdown.OptionData(string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), loanYear[0])),
                new TMP_Dropdown.OptionData(string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), loanYear[1])),
                new TMP_Dropdown.OptionData(string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), loanYear[2])),
				new TMP_Dropdown.OptionData(string.Format(Loc.GS("[SelectPaywayUIGroupLogic.schoolYear]"), loanYear[3])),
            });
            m_ChooseYearDropdownTMP_Dropdown.onValueChanged.RemoveAllListeners();
            m_ChooseYearDropdownTMP_Dropdown.onValueChanged.AddListener(OnDropDwnValueChanged);
        }

		/// <summary>
		/// data is the new index of whichever dropdown changed; 0 disables confirm at once,
		/// otherwise both values are checked. Example: amount 2 with year 0 gives false, then year
		/// 1 gives true.
		/// </summary>
		private void OnDropDwnValueChanged(int data)
		{
			if (data == 0)
			{
				m_ApplyLoanConfirmButton.interactable = false;
				return;
			}
			m_ApplyLoanConfirmButton.interactable = (m_ChooseNumDropdownTMP_Dropdown.value != 0 && m_ChooseYearDropdownTMP_Dropdown.value != 0);

		}

		/// <summary>
		/// Confirm is interactable only with both dropdowns above 0, so value - 1 lands in 0 to 3.
		/// Example: amount option 2 and year option 3 request loanNumList[1] = 100000 over
		/// loanYear[2] = 5 years.
		/// </summary>
		private void OnConfirmClick()
		{
			base.Close();
            // Close runs first, so the window is gone whether Loan returns true or false; on false
            // nothing more happens here.
            if (CurrentLife.PlayerBank.Loan(Constant.LocStr.Credit, loanNumList[m_ChooseNumDropdownTMP_Dropdown.value-1], loanYear[m_ChooseYearDropdownTMP_Dropdown.value-1]))
            {
                DialogFactory.Dialog()
				.SetTitle(Loc.GS("[ActivityPanelLogic.Bank.ToLoan]"))
				.AddText(string.Format(Loc.GS("[BankLoanPanel.ApplyLoanSuccessFormat]"), (CustomHelper.MoneyFormat(loanNumList[m_ChooseNumDropdownTMP_Dropdown.value-1])), loanYear[m_ChooseYearDropdownTMP_Dropdown.value-1], (Constant.LocStr.Credit)))
				.Show(EnumDialogPriorityType.High, null, EnumSfxAudio.Dialog_Normal);
				// Sent only after a successful Loan call.
				CoreHotFix.UI.SendUIMessage("RefreshBankLoanPanel", null);
			}
        }

        /// <summary>
        /// Each field is bound from a fixed child path; if a child is renamed or moved, Find
        /// returns null and GetComponent throws.
        /// </summary>
        public override void InstallField()
		{
			base.InstallField();
			this.m_RootImage = this.Transform.Find("Root").GetComponent<Image>();
			this.m_ApplyLoanWindowTitleTextMeshProUGUI = this.Transform.Find("Root/ApplyLoanTitleRoot/ApplyLoanWindowTitle").GetComponent<TextMeshProUGUI>();
			this.m_ChooseLoanNumTextMeshProUGUI = this.Transform.Find("Root/MidRoot/ChooseLoanNum").GetComponent<TextMeshProUGUI>();
			this.m_ChooseLoanYearTextMeshProUGUI = this.Transform.Find("Root/MidRoot/ChooseLoanYear").GetComponent<TextMeshProUGUI>();
			this.m_ChooseNumDropdownTMP_Dropdown = this.Transform.Find("Root/MidRoot/ChooseNumDropdown").GetComponent<TMP_Dropdown>();
			this.m_ChooseYearDropdownTMP_Dropdown = this.Transform.Find("Root/MidRoot/ChooseYearDropdown").GetComponent<TMP_Dropdown>();
			this.m_ApplyLoanConfirmButton = this.Transform.Find("Root/ApplyLoanConfirm").GetComponent<Button>();
			this.m_ApplyLoanConfirmLabelTextMeshProUGUI = this.Transform.Find("Root/ApplyLoanConfirm/ApplyLoanConfirmLabel").GetComponent<TextMeshProUGUI>();
			this.m_ApplyLoanCancelButton = this.Transform.Find("Root/ApplyLoanCancel").GetComponent<Button>();
			this.m_ApplyLoanCancelLabelTextMeshProUGUI = this.Transform.Find("Root/ApplyLoanCancel/ApplyLoanCancelLabel").GetComponent<TextMeshProUGUI>();
		}

		/// <summary>
		/// These four overrides only forward to the base class.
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
		/// Stores the owning panel; no method in this class calls it.
		/// </summary>
		public virtual void BindParent(HotFixUIForm.BankLoanPanel parent)
		{
			this.m_Parent = parent;
		}

	}
}
