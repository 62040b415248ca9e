/*
 * Shows a bank panel with an overall stock market summary and a line chart of its percent data,
 * plus buttons that lead to the stock and fund panels. InstallField looks up every widget by its
 * transform path. OnInit sets the localized labels once, creates the empty data list and binds the
 * buttons. Each OnOpen rebuilds the summary and the chart and then fades the panel in. The chart
 * data is generated once and stored on the current life under the behavior key
 * "GetAllStockPercentData", so a later panel instance reads back the stored list instead of
 * generating new data.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.UI;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;
using TMPro;
using UnityEngine.UI;
using SecondLife.Helper;
using Cysharp.Threading.Tasks;
using XCharts;

namespace HotFixUIForm
{
    [UIPrefabName(Name = "BankFinancialPanel")]
    public class BankFinancialPanel : UIFormBase
    {
        /// <summary>
        /// InstallField overwrites these serialized references by path, so a renamed prefab child
        /// makes Transform.Find return null and the GetComponent call throw.
        /// </summary>
        [SerializeField] private TextMeshProUGUI m_TitleLabelTextMeshProUGUI;
        
        [SerializeField] private TextMeshProUGUI m_ChartTitleTextMeshProUGUI;
        [SerializeField] private LineChart m_LineChartLineChart;
        [SerializeField] private TextMeshProUGUI m_NowPriceTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_ChangedPriceTextMeshProUGUI;
        [SerializeField] private Image m_ChangedPercentImage;
        [SerializeField] private TextMeshProUGUI m_ChangePercentLabelTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_HighiestTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_LowestTextMeshProUGUI;
        [SerializeField] private TextMeshProUGUI m_ClosePriceTextMeshProUGUI;
        
        [SerializeField] private Button m_StockMarketButton;
        [SerializeField] private TextMeshProUGUI m_StockMarketLabelTextMeshProUGUI;
        [SerializeField] private Button m_FundMarketButton;
        [SerializeField] private TextMeshProUGUI m_FundMarketLabelTextMeshProUGUI;
        
        
        [SerializeField] private Button m_ReturnButton;

        /// <summary>
        /// Holds the series added by the latest LoadStockMarketChart; each refresh replaces it with
        /// a new one.
        /// </summary>
        private XCharts.Serie serie;
        /// <summary>
        /// Starts empty in OnInit, and a Count of zero is what tells LoadStockTotalData to read the
        /// stored data back from the current life.
        /// </summary>
        private List<float> totalStockMarketPercentData;
        
        /// <summary>
        /// OnInit and OnOpen write to these widgets, so the lookups must have run before either of
        /// them.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            
            m_TitleLabelTextMeshProUGUI = Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            
            m_ChartTitleTextMeshProUGUI = Transform.Find("Root/Scroll/ChartRoot/ChartTitle").GetComponent<TextMeshProUGUI>();
            m_LineChartLineChart = Transform.Find("Root/Scroll/ChartRoot/LineChart").GetComponent<LineChart>();
            m_NowPriceTextMeshProUGUI = Transform.Find("Root/Scroll/ChartRoot/ChangedPriceBg/NowPrice").GetComponent<TextMeshProUGUI>();
            m_ChangedPriceTextMeshProUGUI = Transform.Find("Root/Scroll/ChartRoot/ChangedPriceBg/ChangedPrice").GetComponent<TextMeshProUGUI>();
            m_ChangedPercentImage = Transform.Find("Root/Scroll/ChartRoot/ChangedPriceBg/ChangedPercent").GetComponent<Image>();
            m_ChangePercentLabelTextMeshProUGUI = Transform.Find("Root/Scroll/ChartRoot/ChangedPriceBg/ChangedPercent/ChangePercentLabel").GetComponent<TextMeshProUGUI>();
            m_HighiestTextMeshProUGUI = Transform.Find("Root/Scroll/ChartRoot/HighiestBg/Highiest").GetComponent<TextMeshProUGUI>();
            m_LowestTextMeshProUGUI = Transform.Find("Root/Scroll/ChartRoot/HighiestBg/Lowest").GetComponent<TextMeshProUGUI>();
            m_ClosePriceTextMeshProUGUI = Transform.Find("Root/Scroll/ChartRoot/HighiestBg/ClosePrice").GetComponent<TextMeshProUGUI>();
            
            m_StockMarketButton = Transform.Find("Root/Scroll/Viewport/Content/StockMarket").GetComponent<Button>();
            m_StockMarketLabelTextMeshProUGUI = Transform.Find("Root/Scroll/Viewport/Content/StockMarket/StockMarketLabel").GetComponent<TextMeshProUGUI>();
            m_FundMarketButton = Transform.Find("Root/Scroll/Viewport/Content/FundMarket").GetComponent<Button>();
            m_FundMarketLabelTextMeshProUGUI = Transform.Find("Root/Scroll/Viewport/Content/FundMarket/FundMarketLabel").GetComponent<TextMeshProUGUI>();
            
            
            // Unlike the other widgets, Return is looked up from the form root rather than under
            // "Root".
            m_ReturnButton = Transform.Find("Return").GetComponent<Button>();
        }

        /// <summary>
        /// The four sub-UI-group overrides only forward to the base class and add no behaviour.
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

        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The empty list lets a new panel instance take the stored-data branch in
            // LoadStockTotalData when the behavior was already triggered earlier.
            totalStockMarketPercentData = new List<float>();
            
            // The title reuses a localization key from the BankChooseServicesPanel namespace.
            m_TitleLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[BankChooseServicesPanel.ManageMoney]");
            

            m_StockMarketLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[BankFinancialPanel.StockMarket]");
            m_FundMarketLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[BankFinancialPanel.FundMarket]");
            m_ChartTitleTextMeshProUGUI.text = CoreMain.Loc.GS("[BankFinancialPanel.ChartTitle]");
            
            BindButtons();
        }

        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Runs on every open, so the prices and the chart reflect the current life data before
            // the fade-in starts.
            RefreshChart();
            await SecondLife.Helper.UIAnim.ShowFade(GameObject);
        }

        private void BindButtons()
        {
            // Listeners are cleared before each handler is added, so calling BindButtons again
            // does not stack duplicate handlers.
            m_ReturnButton.onClick.RemoveAllListeners();
            m_ReturnButton.AddReturnListenerWithAudio(() => CoreHotFix.UI.Close(this), GameObject);
            m_StockMarketButton.onClick.RemoveAllListeners();
            // The panel finishes fading out before StockPanel is opened in TopSwitch mode, and no
            // click sound plays first because needFirstAudio is false.
            m_StockMarketButton.AddListenerWithAudio(async () =>
            {
                await SecondLife.Helper.UIAnim.HideFade(GameObject);
                CoreHotFix.UI.Open<StockPanel>(mode: OpenMode.TopSwitch);
            }, needFirstAudio: false);
            m_FundMarketButton.onClick.RemoveAllListeners();
            m_FundMarketButton.AddListenerWithAudio(async () =>
            {
                await SecondLife.Helper.UIAnim.HideFade(GameObject);
                CoreHotFix.UI.Open<FundsPanel>(mode: OpenMode.TopSwitch);
            }, needFirstAudio: false);
        }

        private void RefreshChart()
        {
            // Clears the chart first, so the series and x-axis labels added below do not pile up
            // across opens.
            m_LineChartLineChart.RemoveData();
            
            LoadSummaryLabel();
            // Must run before LoadStockMarketChart, which reads totalStockMarketPercentData.
            LoadStockTotalData();
            
            LoadStockMarketChart();
        }

        private void LoadSummaryLabel()
        {
            float highPrice = SecondLife.Data.Life.CurrentLife.GetAllStockHighestPrice();
            m_HighiestTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[BankFinancialPanel.HighestPriceFormat]"), highPrice.ToString("0.00"));
            float lowPrice = SecondLife.Data.Life.CurrentLife.GetAllStockLowestPrice();
            m_LowestTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[BankFinancialPanel.LowestPriceFormat]"), lowPrice.ToString("0.00"));
            float yesterdayPrice = SecondLife.Data.Life.CurrentLife.GetAllStockYesterdayPrice();
            m_ClosePriceTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[BankFinancialPanel.PriceLastYearFormat]"), yesterdayPrice.ToString("0.00"));
            
            float todayPrice = SecondLife.Data.Life.CurrentLife.GetAllStockCurrentPrice();
            m_NowPriceTextMeshProUGUI.text = todayPrice.ToString("0.00");
            
            // Positive changes use red and zero or negative changes use the other color. For
            // example, today 105.50 and yesterday 100.00 give a change of 5.50, shown in red, with
            // a percent of 5.5.
            float changedPrice = todayPrice - yesterdayPrice;
            m_ChangedPriceTextMeshProUGUI.text = SecondLife.Helper.CustomHelper.ConvertToStockNumFormat(changedPrice);
            m_ChangedPriceTextMeshProUGUI.color = changedPrice > 0 ? Color.red : new Color(0.215f, 0.682f, 0.556f, 1);
            m_ChangedPercentImage.color = changedPrice > 0 ? Color.red : new Color(0.215f, 0.682f, 0.556f, 1);
            m_ChangePercentLabelTextMeshProUGUI.text = SecondLife.Helper.CustomHelper.ConvertToStockNumFormat(changedPrice / yesterdayPrice * 100) + "%";
        }

        private void LoadStockTotalData()
        {
            // On the first call the data is generated and stored as the behavior's user data.
            // Later calls with an empty field read that stored value, so every open shows the same
            // series.
            if (!SecondLife.Data.Life.CurrentLife.IsBehaviorTriggered("GetAllStockPercentData"))
            {
                totalStockMarketPercentData = SecondLife.Data.Life.CurrentLife.GetStockMarketTotalData();
                SecondLife.Data.Life.CurrentLife.TriggerBehavior("GetAllStockPercentData", totalStockMarketPercentData);
            }
            else if (totalStockMarketPercentData.Count == 0)
            {
                // The cast relies on the value stored by TriggerBehavior above being a
                // List<float>.
                List<float> totalData = (List<float>)SecondLife.Data.Life.CurrentLife.GetTriggerBehaviorUserData("GetAllStockPercentData");
                totalStockMarketPercentData = totalData;
            } 
        }

        private void LoadStockMarketChart()
        {
            // AddData below writes to series index 0, which is this series because RefreshChart
            // cleared the chart before it was added.
            serie = m_LineChartLineChart.AddSerie(SerieType.Line, CoreMain.Loc.GS("[BankFinancialPanel.StockMarket]"));
            serie.lineStyle.color = new Color32(242, 101, 109, 255);
            serie.symbol.type = SerieSymbolType.Circle;
            // The custom y-axis range pads both ends by a spread of at least 16, divided by 8. For
            // example, max 12 and min 3 give a spread of 9, which is raised to 16. That makes the
            // padding 2, so the axis runs from 1 to 14. The (int) casts truncate toward zero.
            m_LineChartLineChart.yAxis0.minMaxType = Axis.AxisMinMaxType.Custom;
            float totalMax = totalStockMarketPercentData.Max();
            float totalMin = totalStockMarketPercentData.Min();
            float tempVal = totalMax - totalMin;
            tempVal = tempVal >= 16 ? tempVal : 16;
            m_LineChartLineChart.yAxis0.min = (int)(totalMin - tempVal / 8);
            m_LineChartLineChart.yAxis0.max = (int)(totalMax + tempVal / 8);
            // Each point gets an x label "x0", "x1" and so on, in list order.
            for (int index = 0; index < totalStockMarketPercentData.Count; index++)
            {
                m_LineChartLineChart.AddXAxisData("x" + index);
                m_LineChartLineChart.AddData(0, totalStockMarketPercentData[index]);
            }
        }
    }
} 
