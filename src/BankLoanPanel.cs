/*
 * Sets up a bank loan panel by looking up its child UI elements by path and forwarding lifecycle
 * calls to three sub-groups: loan info, apply-loan window and repay-loan window. InstallField
 * creates each sub-group with Activator, binds it to its child GameObject and then to this panel,
 * and caches the labels, buttons and viewport. The init, update, open and dispose overrides each
 * call the base method first, then pass the call to the three groups in the same order. Those
 * overrides dereference fields that only InstallField fills, so InstallField has to run before
 * them.
 */
using System;
using SecondLife.Data;
using SecondLife.Game.LifeBank;
using SecondLife.Helper;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "BankLoanPanel")]
    public partial class BankLoanPanel : UIFormBase
    {
        /// <summary>
        /// These serialized fields start as null. They are filled by path lookups in InstallField;
        /// the three group fields hold plain objects created there, not components.
        /// </summary>
        [SerializeField]
        private BankLoanPanelNS.BankLoanInfoUIGroup m_BankLoanInfoUIGroup = null;
        [SerializeField]
        private BankLoanPanelNS.ApplyLoanWindowUIGroup m_ApplyLoanWindowUIGroup = null;
        [SerializeField]
        private BankLoanPanelNS.RepayLoanWindowUIGroup m_RepayLoanWindowUIGroup = null;
        [SerializeField]
        private TextMeshProUGUI m_TitleLabelTextMeshProUGUI = null;
        [SerializeField]
        private RectTransform m_ViewportRectTransform = null;
        [SerializeField]
        private Button m_RepayButton = null;
        [SerializeField]
        private TextMeshProUGUI m_RepayLabelTextMeshProUGUI = null;
        [SerializeField]
        private Button m_ApplyLoanButton = null;
        [SerializeField]
        private TextMeshProUGUI m_ApplyLoanLabelTextMeshProUGUI = null;
        [SerializeField]
        private Button m_ReturnButton = null;


        /// <summary>
        /// Transform.Find resolves slash-separated paths relative to this panel. A missing path
        /// returns null, and the following .gameObject or GetComponent then throws.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            m_BankLoanInfoUIGroup = Activator.CreateInstance<BankLoanPanelNS.BankLoanInfoUIGroup>();
            // The info group sits inside the scroll view, while both loan windows are direct
            // children of the panel, outside the scrolled content.
            m_BankLoanInfoUIGroup.BindGameObject(Transform.Find("Root/Scroll/BankLoanInfo").gameObject);
            m_BankLoanInfoUIGroup.BindParent(this);
            m_ApplyLoanWindowUIGroup = Activator.CreateInstance<BankLoanPanelNS.ApplyLoanWindowUIGroup>();
            m_ApplyLoanWindowUIGroup.BindGameObject(Transform.Find("ApplyLoanWindow").gameObject);
            m_ApplyLoanWindowUIGroup.BindParent(this);
            m_RepayLoanWindowUIGroup = Activator.CreateInstance<BankLoanPanelNS.RepayLoanWindowUIGroup>();
            m_RepayLoanWindowUIGroup.BindGameObject(Transform.Find("RepayLoanWindow").gameObject);
            m_RepayLoanWindowUIGroup.BindParent(this);
            m_TitleLabelTextMeshProUGUI = Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            m_ViewportRectTransform = Transform.Find("Root/Scroll/Viewport").GetComponent<RectTransform>();
            // The Repay and ApplyLoan buttons are inside the viewport content, so they scroll with
            // the list and move when the viewport offset changes.
            m_RepayButton = Transform.Find("Root/Scroll/Viewport/Content/Repay").GetComponent<Button>();
            m_RepayLabelTextMeshProUGUI = Transform.Find("Root/Scroll/Viewport/Content/Repay/RepayLabel").GetComponent<TextMeshProUGUI>();
            m_ApplyLoanButton = Transform.Find("Root/Scroll/Viewport/Content/ApplyLoan").GetComponent<Button>();
            m_ApplyLoanLabelTextMeshProUGUI = Transform.Find("Root/Scroll/Viewport/Content/ApplyLoan/ApplyLoanLabel").GetComponent<TextMeshProUGUI>();
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// userData goes unchanged to all three groups, in the order info, apply, repay.
        /// </summary>
        public override void InitSubUIGroup(object userData)
        {
            base.InitSubUIGroup(userData);
            m_BankLoanInfoUIGroup.OnInit(userData);
            m_ApplyLoanWindowUIGroup.OnInit(userData);
            m_RepayLoanWindowUIGroup.OnInit(userData);
        }

        /// <summary>
        /// Each update is passed to all three groups after the base update.
        /// </summary>
        public override void UpdateSubUIGroup()
        {
            base.UpdateSubUIGroup();
            m_BankLoanInfoUIGroup.OnUpdate();
            m_ApplyLoanWindowUIGroup.OnUpdate();
            m_RepayLoanWindowUIGroup.OnUpdate();
        }

        /// <summary>
        /// Each group gets the same open userData, after the base open logic.
        /// </summary>
        public override void OpenSubUIGroup(object userData)
        {
            base.OpenSubUIGroup(userData);
            m_BankLoanInfoUIGroup.OnFormOpen(userData);
            m_ApplyLoanWindowUIGroup.OnFormOpen(userData);
            m_RepayLoanWindowUIGroup.OnFormOpen(userData);
        }

        /// <summary>
        /// Groups are released after base disposal; the fields keep pointing at the released
        /// objects.
        /// </summary>
        public override void DisposeSubUIGroup()
        {
            base.DisposeSubUIGroup();
            m_BankLoanInfoUIGroup.Release();
            m_ApplyLoanWindowUIGroup.Release();
            m_RepayLoanWindowUIGroup.Release();
        }
    }
}
