/*
 * Shows the fund market: a summary of the player's fund holdings and this year's profit, followed
 * by one item per market fund, with held funds listed first. OnInit fixes the labels and layout
 * and subscribes to the fund modify event, which OnDispose unsubscribes, so the listener lives as
 * long as the form instance. Each OnOpen recomputes the summary from Life.CurrentLife and loads
 * the fund items, while a fund modify event refreshes only the total holdings text.
 */
using System.Linq;
using SecondLife.Data;
using SecondLife.Game.LifeBank;
using SecondLife.Helper;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralStockAndFondsForm")]
    public class FundsPanel : GeneralStockAndFondsForm
    {
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[BankFinancialPanel.FundMarket]");
            m_TotalNumLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[FundsPanel.TotalNum]");
            m_ProfitYearLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[FundsPanel.ProfitThisYear]");
            m_ProfitYearRateLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[FundsPanel.ProfitRateThisYear]");
            m_HoldNumLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[FundsPanel.HoldNum]");
            m_ProfitThisYearLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[FundsPanel.ProfitThisYear]");
            m_ProfitRateThisYearLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[FundsPanel.ProfitRateThisYear]");
            SetLayout();
            // Registered once per form instance; the removal in OnDispose must use the same event
            // and handler to detach it.
            CustomHelper.LifeEventDispatcherRegiter(Life.FundsModifyEvent, OnFundModify);
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            RefreshTotalInfo();
            LoadAllFunds();
        }

        public override void OnDispose()
        {
            base.OnDispose();
            CustomHelper.LifeEventRemoveListener(Life.FundsModifyEvent, OnFundModify);
        }

        // about layout
        private void SetLayout()
        {
            m_FundTotalInfoRectTransform.gameObject.SetActive(true);
            // Moves the scroll viewport's top edge down by 455 units so the list starts below the
            // total info block made visible above.
            m_ScrollScrollRect.viewport.offsetMax = new Vector2(0f, -455f);
        }

        private void RefreshTotalInfo()
        {
            long totalFunds = 0;
            long yearEarn = 0;
            foreach (var funds in Life.CurrentLife.HoldFundsDetail.Values)
            {
                totalFunds += funds.HoldMoney;
                yearEarn += funds.FondsYear;
            }

            m_TotalNumTextMeshProUGUI.text = CustomHelper.MoneyFormat(totalFunds);
            m_ProfitTotalTextMeshProUGUI.text = CustomHelper.MoneyFormat(Life.CurrentLife.TotalEarn);
            m_ProfitYearTextMeshProUGUI.text = CustomHelper.MoneyFormat(yearEarn);
            if (Life.CurrentLife.HoldFundsDetail.Count > 0)
            {
                // Whenever any fund is held, a year gain of zero or less takes the down color.
                var yearColor = yearEarn > 0
                    ? SecondLife.Definition.ConstantVariable.Constant.Color.StockFondsUpColor
                    : SecondLife.Definition.ConstantVariable.Constant.Color.StockFondsDownColor;
                m_ProfitYearTextMeshProUGUI.color = yearColor;
                m_ProfitYearRateTextMeshProUGUI.color = yearColor;
                // The rate compares this year's earnings with holdings minus those earnings; for
                // holdings of 1100 and a year gain of 100 it gives 100 * 100 / 1000 = 10, shown as
                // 10%.
                m_ProfitYearRateTextMeshProUGUI.text = CustomHelper.ConvertToStockNumFormat(yearEarn * 100f / (totalFunds - yearEarn)) + "%";
            }
            else
            {
                m_ProfitYearTextMeshProUGUI.color = Color.white;
                m_ProfitYearRateTextMeshProUGUI.color = Color.white;
                m_ProfitYearRateTextMeshProUGUI.text = "0";
            }

            if (Life.CurrentLife.TotalEarn != 0)
            {
                var totalEarnColor = Life.CurrentLife.TotalEarn > 0
                    ? SecondLife.Definition.ConstantVariable.Constant.Color.StockFondsUpColor
                    : SecondLife.Definition.ConstantVariable.Constant.Color.StockFondsDownColor;
                m_ProfitTotalTextMeshProUGUI.color = totalEarnColor;
            }
            else
            {
                m_ProfitTotalTextMeshProUGUI.color = Color.white;
                // Replaces the MoneyFormat text written earlier, so a zero total earning always
                // reads as plain 0.
                m_ProfitTotalTextMeshProUGUI.text = "0";
            }
        }

        private void LoadAllFunds()
        {
            var values = Life.CurrentLife.FondsMarketDetail.Values.ToList();
            // Held funds come first, in the market dictionary's order; only funds present in
            // FondsMarketDetail can appear, so a held fund missing from the market list is not
            // shown.
            var holdFunds = values.FindAll(o => Life.CurrentLife.HoldFundsDetail.ContainsKey(o.Name));
            foreach (var stockFund in values)
            {
                // Skips funds already added as held, so a held fund is not loaded a second time.
                if (holdFunds.Contains(stockFund)) continue;
                holdFunds.Add(stockFund);
            }
            foreach (var fund in holdFunds)
            {
                LoadFundsItem(fund);
            }
        }

        private void OnFundModify(object sender, System.EventArgs e)
        {
            var totalFunds = 0f;
            foreach (var funds in Life.CurrentLife.HoldFundsDetail.Values)
            {
                totalFunds += funds.HoldMoney;
            }
            
            // Only the total holdings text is refreshed here, formatted with two decimals rather
            // than MoneyFormat; holdings of 1200 and 350 show as 1550.00.
            m_TotalNumTextMeshProUGUI.text = totalFunds.ToString("0.00");
        }
    }
}
