/*
 * Shows the player's bank account summary as a sub-group of the bank panel. InstallField binds the
 * caption and number texts by child path. OnInit fills the captions with localized strings once.
 * Refresh writes the current money, yearly income and yearly expenditure into the number texts.
 * Init and open never fill the numbers, so the owner must call Refresh to show or update them.
 */
using CatLib;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using WingjoyUtility.Runtime;
using Wingjoy.Framework.Runtime;
using static Wingjoy.Framework.Runtime.CoreMain;
using Wingjoy.Framework.Runtime.HotFix.UI;
using SecondLife.Data;
using SecondLife.Helper;

namespace HotFixUIForm.BankPanelNS
{
    /// <summary>
    ///账户资金信息面板界面子组
    /// </summary>
    public class BankAccountInfoUIGroup:UIGroupBase
    {
        #region FiledBind

        //此区域自动生成，请勿手动修改！生成时间：2025-11-21 16:55:41 

        [SerializeField]private BankPanel m_Parent;
        
        [SerializeField]private TextMeshProUGUI m_BankCardTitleTextMeshProUGUI;
        [SerializeField]private TextMeshProUGUI m_AccountBalanceTagTextMeshProUGUI;
        [SerializeField]private TextMeshProUGUI m_CanUseTagTextMeshProUGUI;
        [SerializeField]private TextMeshProUGUI m_IncomeTagTextMeshProUGUI;
        [SerializeField]private TextMeshProUGUI m_ExpenditureTagTextMeshProUGUI;
        [SerializeField]private TextMeshProUGUI m_AccountBalanceNumTextMeshProUGUI;
        [SerializeField]private TextMeshProUGUI m_CanUseNumTextMeshProUGUI;
        [SerializeField]private TextMeshProUGUI m_IncomeNumTextMeshProUGUI;
        [SerializeField]private TextMeshProUGUI m_ExpenditureNumTextMeshProUGUI;

        //此区域自动生成，请勿手动修改！生成时间：2025-11-21 16:55:41 
        #endregion

        // 安装字段
        public override void InstallField()
        {
            base.InstallField();

            // Each lookup uses a fixed child path under this group's Transform; if the prefab
            // hierarchy changes, Find returns null and GetComponent throws, so these path strings
            // must match the hierarchy.
            m_BankCardTitleTextMeshProUGUI = Transform.Find("InfoTitleRoot/BankCardTitle").GetComponent<TextMeshProUGUI>();
            m_AccountBalanceTagTextMeshProUGUI = Transform.Find("AccountBalanceTag").GetComponent<TextMeshProUGUI>();
            m_CanUseTagTextMeshProUGUI = Transform.Find("CanUseTag").GetComponent<TextMeshProUGUI>();
            m_IncomeTagTextMeshProUGUI = Transform.Find("IncomeTag").GetComponent<TextMeshProUGUI>();
            m_ExpenditureTagTextMeshProUGUI = Transform.Find("ExpenditureTag").GetComponent<TextMeshProUGUI>();
            m_AccountBalanceNumTextMeshProUGUI = Transform.Find("AccountBalanceRoot/AccountBalanceNum").GetComponent<TextMeshProUGUI>();
            m_CanUseNumTextMeshProUGUI = Transform.Find("CanUseRoot/CanUseNum").GetComponent<TextMeshProUGUI>();
            m_IncomeNumTextMeshProUGUI = Transform.Find("IncomeRoot/IncomeNum").GetComponent<TextMeshProUGUI>();
            m_ExpenditureNumTextMeshProUGUI = Transform.Find("ExpenditureRoot/ExpenditureNum").GetComponent<TextMeshProUGUI>();
        }

        //界面初始化
        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            // Only the static captions are set here, once per init; the number texts beside them
            // stay untouched until Refresh runs.
            m_BankCardTitleTextMeshProUGUI.text = Loc.GS("[BankAccountInfoUIGroupLogic.AccountInfo]");
            m_AccountBalanceTagTextMeshProUGUI.text = Loc.GS("[BankAccountInfoUIGroupLogic.AccountBalance]");
            m_CanUseTagTextMeshProUGUI.text = Loc.GS("[BankAccountInfoUIGroupLogic.CanUseNum]");
            m_IncomeTagTextMeshProUGUI.text = Loc.GS("[BankAccountInfoUIGroupLogic.IncomeThisYear]");
            m_ExpenditureTagTextMeshProUGUI.text = Loc.GS("[BankAccountInfoUIGroupLogic.ExpenditureThisYear]");
        }

        //子页面初始化
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
        }

        // 每帧刷新
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
        }
        
        //子页面打开
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
        }

        //刷新数据
        public void Refresh()
        {
            // All four values are read from the current life at call time, so the display is only
            // as fresh as the last Refresh call; each passes through the shared money formatter to
            // get its display string.
            m_AccountBalanceNumTextMeshProUGUI.text = CustomHelper.MoneyFormat(Life.CurrentLife.PlayerBank.Money);
            m_CanUseNumTextMeshProUGUI.text = CustomHelper.MoneyFormat(Life.CurrentLife.PlayerBank.Money);
            // Income and expenditure come from totals kept on the current life, not from the bank
            // object that supplies the balance.
            m_IncomeNumTextMeshProUGUI.text = CustomHelper.MoneyFormat(Life.CurrentLife.GetTotalIncome());
            m_ExpenditureNumTextMeshProUGUI.text = CustomHelper.MoneyFormat(Life.CurrentLife.GetTotalExpenditure());
        }

        //子页面关闭
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
        }

        //绑定父节点
        public virtual void BindParent(BankPanel parent)
        {
            // Stores the owning panel; nothing in this group reads m_Parent afterwards.
            m_Parent = parent;
        }
    }
}
