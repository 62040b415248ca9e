/*
 * Shows a bill popup for the current life. Each time it opens, it rebuilds an income section and
 * an expenditure section as rich-text labels from the current life's dictionaries, then fades the
 * panel in; tapping the panel closes it. InstallField binds every serialized field by its child
 * path under the panel's transform. OnInit fills the fixed localized texts and wires the close
 * handler, and OnOpen calls RefreshBill before the fade. RefreshBill first hides every section and
 * then re-enables only the parts that have data, so what a previous open showed never carries
 * over.
 */
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Helper;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "BillPanel")]
    public class BillPanel : UIFormBase
    {
        /// <summary>
        /// These fields are bound in InstallField by hierarchy path; the total labels sit inside
        /// their background objects, so showing or hiding a background also shows or hides its
        /// total.
        /// </summary>
        [SerializeField] private Button m_BillPanelButton;
        [SerializeField] private RectTransform m_RootRectTransform;
        [SerializeField] private TMPro.TextMeshProUGUI m_TitleTextMeshProUGUI;
        [SerializeField] private TMPro.TextMeshProUGUI m_TapAnywhereTipTextMeshProUGUI;
        [SerializeField] private RectTransform m_ScrollRectTransform;
        [SerializeField] private RectTransform m_ContentRectTransform;
        [SerializeField] private TMPro.TextMeshProUGUI m_IncomeLabelTextMeshProUGUI;
        [SerializeField] private RectTransform m_IncomeTotalBgRectTransform;
        [SerializeField] private TMPro.TextMeshProUGUI m_TotalIncomeLabelTextMeshProUGUI;
        [SerializeField] private RectTransform m_MidLineRectTransform;
        [SerializeField] private TMPro.TextMeshProUGUI m_ExpenditureLabelTextMeshProUGUI;
        [SerializeField] private RectTransform m_ExpenditureTotalBgRectTransform;
        [SerializeField] private TMPro.TextMeshProUGUI m_TotalExpenditureLabelTextMeshProUGUI;


        public override void OnInit(object userData)
        {
            base.OnInit(userData);

            // The title and tip texts do not depend on bill data, so they are set once here rather
            // than on every open.
            m_TitleTextMeshProUGUI.text = CoreMain.Loc.GS("[BillPanel.Title]");
            m_TapAnywhereTipTextMeshProUGUI.text = CoreMain.Loc.GS("[TapAnywhereToContinueTip]");

            // Clearing the runtime listeners first keeps a repeated OnInit from stacking a second
            // close handler on the same button.
            m_BillPanelButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(m_BillPanelButton, () => { CoreHotFix.UI.Close(this); }, GameObject);
        }


        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // The labels are filled before the fade starts, so the panel never fades in with stale
            // or empty text.
            RefreshBill();
            await UIAnim.ShowFade(GameObject);
        }

        private void RefreshBill()
        {
            // Everything starts hidden; each block below turns on only the objects for which it
            // produced content.
            SetAllRootActive(false);
            var incomeLabelStr = string.Empty;
            long totalIncome = 0;
            // With no income entries, incomeLabelStr stays empty, and that empty string later
            // decides both the divider and the no-record fallback.
            if (Life.CurrentLife.IncomeDictionary.Count > 0)
            {
                incomeLabelStr += "<b><color=#753637><size=54>" + CoreMain.Loc.GS("[BillPanel.Income]") +
                                  "</size></color></b>\n";
                foreach (var income in Life.CurrentLife.IncomeDictionary)
                {
                    // Each entry becomes one line of key, formatted amount and currency suffix.
                    // For example, entries of 3000 and 500 give two lines and a totalIncome of
                    // 3500 for the total label.
                    incomeLabelStr += income.Key + " " + CustomHelper.MoneyFormat(income.Value) +
                                      ConstantVariable.Constant.LocStr.Yuan + "\n";
                    totalIncome += income.Value;
                }

                m_IncomeLabelTextMeshProUGUI.text = incomeLabelStr;
                m_TotalIncomeLabelTextMeshProUGUI.text = "<b>" +
                                                         string.Format(CoreMain.Loc.GS("[TotalMoneyFormatNoPoint]"),
                                                             CustomHelper.MoneyFormat(totalIncome)) + "</b>\n";
                m_IncomeLabelTextMeshProUGUI.gameObject.SetActive(true);
                m_IncomeTotalBgRectTransform.gameObject.SetActive(true);
            }

            var expenditureLabelStr = string.Empty;
            // The heading is added whenever either spending dictionary has entries, so the expenditure
            // section shows even if every entry is family-flagged and no partner qualifies. The total
            // then reads 0.
            if (Life.CurrentLife.ExpenditureDictionary.Count > 0 ||
                Life.CurrentLife.FamilyExpenditureDictionary.Count > 0)
            {
                // totalIncome is reused as the expenditure sum, so it must be reset here.
                // Otherwise income 3500 plus expenses of 1200 and 300 would show a total of 5000
                // instead of 1500.
                totalIncome = 0;
                expenditureLabelStr += "<b><color=#753637><size=54>" + CoreMain.Loc.GS("[BillPanel.expenditure]") +
                                       "</size></color></b>\n";
                var isTitlePersonal = false;
                var isTitleFamily = false;
                // The partner is read once; it decides below whether any family spending is listed
                // or counted.
                var lover = LifePlayer.SelfPlayer.Lover;
                foreach (var expenditure in Life.CurrentLife.ExpenditureDictionary)
                {
                    // In ExpenditureDictionary, Value.Key is the amount and Value.Value marks
                    // family spending, so false entries are personal. The personal sub-heading is
                    // written once, before the first such entry.
                    if (expenditure.Value.Value == false)
                    {
                        if (isTitlePersonal == false)
                        {
                            expenditureLabelStr += "<b><color=#753637><size=40>" +
                                                   CoreMain.Loc.GS("[Bill.PersonalExpenditure]") + "</size></color></b>\n";
                            isTitlePersonal = true;
                        }


                        expenditureLabelStr += expenditure.Key + " " + CustomHelper.MoneyFormat(expenditure.Value.Key) +
                                               ConstantVariable.Constant.LocStr.Yuan + "\n";
                        totalIncome += expenditure.Value.Key;
                    }
                }

                // The pattern also rejects a null lover. Unless a partner exists, is alive and is
                // in the Lover state, family-flagged entries and FamilyExpenditureDictionary
                // entries are left out of both the text and the total.
                if (lover is { IsDead: false, EmotionalState: EnumEmotionalState.Lover })
                {
                    // A second pass over the same dictionary puts every family-flagged entry after
                    // all personal ones, whatever order the dictionary enumerates in.
                    foreach (var expenditure in Life.CurrentLife.ExpenditureDictionary)
                    {
                        if (expenditure.Value.Value)
                        {
                            if (isTitleFamily == false)
                            {
                                expenditureLabelStr += "<b><color=#753637><size=40>" +
                                                       CoreMain.Loc.GS("[Bill.FamilyExpenditure]") +
                                                       "</size></color></b>\n";
                                isTitleFamily = true;
                            }


                            expenditureLabelStr += expenditure.Key + " " +
                                                   CustomHelper.MoneyFormat(expenditure.Value.Key) +
                                                   ConstantVariable.Constant.LocStr.Yuan + "\n";
                            totalIncome += expenditure.Value.Key;
                        }
                    }

                    // Here the amount is read from Value.Value, not Value.Key as in
                    // ExpenditureDictionary. The shared isTitleFamily flag lets one family heading
                    // cover both sources.
                    foreach (var expenditure in Life.CurrentLife.FamilyExpenditureDictionary)
                    {
                        if (isTitleFamily == false)
                        {
                            expenditureLabelStr += "<b><color=#753637><size=40>" +
                                                   CoreMain.Loc.GS("[Bill.FamilyExpenditure]") + "</size></color></b>\n";
                            isTitleFamily = true;
                        }

                        expenditureLabelStr += expenditure.Key + " " +
                                               CustomHelper.MoneyFormat(expenditure.Value.Value) +
                                               ConstantVariable.Constant.LocStr.Yuan + "\n";
                        totalIncome += expenditure.Value.Value;
                    }
                }


                // The total uses the same format key as income, fed with the combined personal and
                // qualifying family amounts.
                m_ExpenditureLabelTextMeshProUGUI.text = expenditureLabelStr;
                m_TotalExpenditureLabelTextMeshProUGUI.text = "<b>" +
                                                              string.Format(
                                                                  CoreMain.Loc.GS("[TotalMoneyFormatNoPoint]"),
                                                                  CustomHelper.MoneyFormat(totalIncome)) + "</b>\n";
                m_ExpenditureLabelTextMeshProUGUI.gameObject.SetActive(true);
                m_ExpenditureTotalBgRectTransform.gameObject.SetActive(true);
            }

            // The divider appears only when both sections were built; a single section has nothing
            // to separate.
            if (incomeLabelStr != string.Empty && expenditureLabelStr != string.Empty)
            {
                m_MidLineRectTransform.gameObject.SetActive(true);
            }

            //兜底读取，当为空时显示没有记录
            var labelStr = incomeLabelStr + "\n" + expenditureLabelStr;
            // When neither section produced text, the income label is reused to show the no-record
            // message. The totals and their backgrounds stay hidden from the earlier reset.
            if (incomeLabelStr + expenditureLabelStr == string.Empty)
            {
                labelStr = CoreMain.Loc.GS("[BillPanel.NoBillRecord]");
                m_IncomeLabelTextMeshProUGUI.text = labelStr;
                m_IncomeLabelTextMeshProUGUI.gameObject.SetActive(true);
            }
        }

        /// <summary>
        ///     控制Root下收入/支出标签、分割线和对应背景图的显隐
        /// </summary>
        private void SetAllRootActive(bool isActive)
        {
            // Hiding the total backgrounds also hides the total labels inside them. Their old text
            // is not cleared, but RefreshBill overwrites it before showing them again.
            m_IncomeLabelTextMeshProUGUI.gameObject.SetActive(isActive);
            m_ExpenditureLabelTextMeshProUGUI.gameObject.SetActive(isActive);
            m_IncomeTotalBgRectTransform.gameObject.SetActive(isActive);
            m_ExpenditureTotalBgRectTransform.gameObject.SetActive(isActive);
            m_MidLineRectTransform.gameObject.SetActive(isActive);
            m_ExpenditureLabelTextMeshProUGUI.gameObject.SetActive(isActive);
        }

        public override void InstallField()
        {
            base.InstallField();
            // The button sits on the panel's own root object, which matches the tap-anywhere tip
            // shown to close it.
            m_BillPanelButton = Transform.GetComponent<Button>();
            // Every path must match the prefab hierarchy exactly. Transform.Find returns null for
            // a missing child, and the chained GetComponent call then throws.
            m_RootRectTransform = Transform.Find("Root").GetComponent<RectTransform>();
            m_TitleTextMeshProUGUI = Transform.Find("Root/Title").GetComponent<TMPro.TextMeshProUGUI>();
            m_TapAnywhereTipTextMeshProUGUI = Transform.Find("Root/TapAnywhereTip").GetComponent<TMPro.TextMeshProUGUI>();
            m_ScrollRectTransform = Transform.Find("Root/Scroll").GetComponent<RectTransform>();
            m_ContentRectTransform = Transform.Find("Root/Scroll/Viewport/Content").GetComponent<RectTransform>();
            m_IncomeLabelTextMeshProUGUI =
                Transform.Find("Root/Scroll/Viewport/Content/IncomeLabel").GetComponent<TMPro.TextMeshProUGUI>();
            m_IncomeTotalBgRectTransform = Transform.Find("Root/Scroll/Viewport/Content/IncomeTotalBg")
                .GetComponent<RectTransform>();
            m_TotalIncomeLabelTextMeshProUGUI =
                Transform.Find("Root/Scroll/Viewport/Content/IncomeTotalBg/TotalIncomeLabel")
                    .GetComponent<TMPro.TextMeshProUGUI>();
            m_MidLineRectTransform =
                Transform.Find("Root/Scroll/Viewport/Content/MidLine").GetComponent<RectTransform>();
            m_ExpenditureLabelTextMeshProUGUI = Transform.Find("Root/Scroll/Viewport/Content/ExpenditureLabel")
                .GetComponent<TMPro.TextMeshProUGUI>();
            m_ExpenditureTotalBgRectTransform = Transform.Find("Root/Scroll/Viewport/Content/ExpenditureTotalBg")
                .GetComponent<RectTransform>();
            m_TotalExpenditureLabelTextMeshProUGUI = Transform
                .Find("Root/Scroll/Viewport/Content/ExpenditureTotalBg/TotalExpenditureLabel")
                .GetComponent<TMPro.TextMeshProUGUI>();
        }

        #region 脚本工具生成的代码

        /// <summary>
        /// These sub-group hooks only forward to the base class and add no behaviour of their own.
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

        #endregion
    }
}
