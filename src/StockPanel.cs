/*
 * Lists the current life's stock market in the shared stock-and-fund form, with a localized title
 * and the fund-total block hidden. Each time the form opens, it adds one item per stock, with held
 * stocks first.
 */
using System.Linq;
using SecondLife.Data;
using SecondLife.Game.LifeBank;
using UnityEngine;
using UnityEngine.UI;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;

namespace HotFixUIForm
{
    [UIPrefabName("GeneralStockAndFondsForm")]
    public class StockPanel : GeneralStockAndFondsForm
    {
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            m_TitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[BankFinancialPanel.StockMarket]");
            SetLayout();
        }

        public override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            LoadAllStock();
        }

        void SetLayout()
        {
            m_FundTotalInfoRectTransform.gameObject.SetActive(false);
            // Setting offsetMax to zero puts the viewport's top-right corner on its anchors.
            m_ScrollScrollRect.viewport.offsetMax = Vector2.zero;
        }

        void LoadAllStock()
        {
            var stockList = Life.CurrentLife.StockMarketDetail.Values.ToList();
            // Held stocks are matched by name against the holdings keys and keep market order.
            var holdList = stockList.FindAll(o => Life.CurrentLife.HoldStockDetail.ContainsKey(o.Name));
            foreach (var item in stockList)
            {
                // The remaining stocks are appended after the held ones, and the Contains check
                // stops duplicates. For example, market A, B, C with holding C gives C, A, B.
                if (!holdList.Contains(item))
                {
                    holdList.Add(item);
                }
            }

            foreach (var item in holdList)
            {
                LoadStockItem(item);
            }
        }
    }
}
