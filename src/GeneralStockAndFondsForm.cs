/*
 * Drives a bank trading screen that lists stocks and funds as rows in a scroll view and opens a
 * shared detail window with a price chart, figures and buy and sell buttons. OnInit loads the icon
 * atlas and the row prefab and subscribes to the stock and fund modify events; OnOpen empties the
 * list, and outside callers then fill it through LoadStockItem and LoadFundsItem, which record
 * each row by name. Clicking a row calls an OpenDetail overload that switches the window between
 * its stock and fund sections, draws the chart through LoadDetailChart and rebinds the buttons.
 * The buttons open count dialogs whose OK handlers call the Life trading methods and then show a
 * result tip.
 */
using System.Collections.Generic;
using System.Linq;
using Cysharp.Threading.Tasks;
using SecondLife.API;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeBank;
using SecondLife.Game.LifeDialog;
using SecondLife.Helper;
using SecondLife.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using XCharts;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using Wingjoy.Framework.Runtime.HotFix.UI;

namespace HotFixUIForm
{
    /// <summary>
    /// One form serves both kinds of asset. Most methods come in a StockInfo and a StockFondsInfo
    /// overload that share the same detail window widgets, so each OpenDetail must set every
    /// section's visibility itself rather than rely on the previous state.
    /// </summary>
    public class GeneralStockAndFondsForm : UIFormBase
    {
        /// <summary>
        /// The serialized references below are all reassigned by InstallField from fixed child
        /// paths, so values set in the inspector are overwritten whenever InstallField runs.
        /// </summary>
        [SerializeField]
        public ScrollRect m_ScrollScrollRect;
        [SerializeField]
        private Button m_ReturnButton;
        [SerializeField]
        public TextMeshProUGUI m_TitleLabelTextMeshProUGUI;
        [SerializeField]
        private Image m_RootImage;
        [SerializeField]
        private TextMeshProUGUI m_WindowTitleTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_ChartTitleTextMeshProUGUI;
        [SerializeField]
        private LineChart m_ChartLineChart;
        [SerializeField]
        private Button m_BuyButton;
        [SerializeField]
        private TextMeshProUGUI m_BuyLabelTextMeshProUGUI;
        [SerializeField]
        private Button m_SellButton;
        [SerializeField]
        private TextMeshProUGUI m_SellLabelTextMeshProUGUI;
        [SerializeField]
        private Button m_DetaliWindowCloseButton;
        [SerializeField]
        private RectTransform m_DetaliWindowRectTransform;
        [SerializeField]
        private TextMeshProUGUI m_PriceStartTextMeshProUGUI;
        [SerializeField]
        private Image m_DetailBoardImage;
        [SerializeField]
        private TextMeshProUGUI m_DetailBoardPercentChangedTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_PriceLastYearTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_PriceChangedTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_CurrentPriceTextMeshProUGUI;
        [SerializeField]
        private VerticalLayoutGroup m_BtnRootVerticalLayoutGroup;
        [SerializeField]
        public TextMeshProUGUI m_HighestPriceTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_LowestPriceTextMeshProUGUI;
        [SerializeField]
        public TextMeshProUGUI m_HadNumTextMeshProUGUI;
        [SerializeField]
        public TextMeshProUGUI m_PriceWhenBuyTextMeshProUGUI;
        [SerializeField]
        public RectTransform m_StockInfoRootRectTransform;
        [SerializeField]
        public RectTransform m_FundInfoRootRectTransform;
        [SerializeField]
        public TextMeshProUGUI m_HoldNumLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_HoldNumTextMeshProUGUI;
        [SerializeField]
        public TextMeshProUGUI m_ProfitThisYearLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_ProfitThisYearTextMeshProUGUI;
        [SerializeField]
        public TextMeshProUGUI m_ProfitRateThisYearLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_ProfitRateThisYearTextMeshProUGUI;
        [SerializeField]
        public TextMeshProUGUI m_ProfitRateTotalLabelTextMeshProUGUI;
        [SerializeField]
        private TextMeshProUGUI m_ProfitRateTotalTextMeshProUGUI;
        [SerializeField]
        public RectTransform m_FundTotalInfoRectTransform;
        [SerializeField]
        public TextMeshProUGUI m_TotalNumLabelTextMeshProUGUI;
        [SerializeField]
        public TextMeshProUGUI m_TotalNumTextMeshProUGUI;
        [SerializeField]
        public TextMeshProUGUI m_ProfitYearLabelTextMeshProUGUI;
        [SerializeField]
        public TextMeshProUGUI m_ProfitYearTextMeshProUGUI;
        [SerializeField]
        public TextMeshProUGUI m_ProfitTotalLabelTextMeshProUGUI;
        [SerializeField]
        public TextMeshProUGUI m_ProfitTotalTextMeshProUGUI;
        [SerializeField]
        public TextMeshProUGUI m_ProfitYearRateLabelTextMeshProUGUI;
        [SerializeField]
        public TextMeshProUGUI m_ProfitYearRateTextMeshProUGUI;
        [SerializeField]
        public RectTransform m_FundRootRectTransform;
        [SerializeField]
        public TextMeshProUGUI m_FundNameTextMeshProUGUI;
        [SerializeField]
        public TextMeshProUGUI m_FundLableTextMeshProUGUI;
        /// <summary>
        /// Loaded in OnInit and used to pick the row and detail board sprites by name.
        /// </summary>
        private UnityEngine.U2D.SpriteAtlas iconAtlas;
        /// <summary>
        /// Row prefab loaded in OnInit. Each row holds both a Stock and a Fund child plus a HasTag
        /// marker, and the load methods activate only the child that fits the asset.
        /// </summary>
        public GameObject StockFondsItem;
        /// <summary>
        /// 存储已经持有的股票的键值对
        /// </summary>
        private Dictionary<string, Transform> _stockGameObject;
        /// <summary>
        /// 存储已经持有基金的键值对
        /// </summary>
        private Dictionary<string, Transform> _fundsGameObject;

        /// <summary>
        /// Binds every widget field by path. The stock detail widgets live under
        /// DetaliWindow/Root/StockInfoRoot, the held-fund widgets under FundInfoRoot, the
        /// unheld-fund name under FundRoot, and the fund totals under Root/Scroll/FundTotalInfo.
        /// </summary>
        public override void InstallField()
        {
            base.InstallField();
            // Each lookup walks a fixed path under this form's transform, so the paths must match
            // the prefab hierarchy; Transform.Find returns null for a missing path, the chained
            // GetComponent call then throws, and the fields after it stay unassigned.
            this.m_ScrollScrollRect = this.Transform.Find("Root/Scroll").GetComponent<ScrollRect>();
            this.m_ReturnButton = this.Transform.Find("Return").GetComponent<Button>();
            this.m_TitleLabelTextMeshProUGUI = this.Transform.Find("Root/Title/TitleLabel").GetComponent<TextMeshProUGUI>();
            this.m_RootImage = this.Transform.Find("DetaliWindow/Root").GetComponent<Image>();
            this.m_WindowTitleTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/WindowTitleBg/WindowTitle").GetComponent<TextMeshProUGUI>();
            this.m_ChartTitleTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/ChartRoot/ChartTitle").GetComponent<TextMeshProUGUI>();
            this.m_ChartLineChart = this.Transform.Find("DetaliWindow/Root/ChartRoot/Chart").GetComponent<LineChart>();
            this.m_BuyButton = this.Transform.Find("DetaliWindow/Root/BtnRoot/Buy").GetComponent<Button>();
            this.m_BuyLabelTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/BtnRoot/Buy/BuyLabel").GetComponent<TextMeshProUGUI>();
            this.m_SellButton = this.Transform.Find("DetaliWindow/Root/BtnRoot/Sell").GetComponent<Button>();
            this.m_SellLabelTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/BtnRoot/Sell/SellLabel").GetComponent<TextMeshProUGUI>();
            this.m_DetaliWindowCloseButton = this.Transform.Find("DetaliWindow/Root/DetaliWindowClose").GetComponent<Button>();
            this.m_DetaliWindowRectTransform = this.Transform.Find("DetaliWindow").GetComponent<RectTransform>();
            this.m_PriceStartTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/StockInfoRoot/PriceStart").GetComponent<TextMeshProUGUI>();
            this.m_DetailBoardImage = this.Transform.Find("DetaliWindow/Root/DetailBoard").GetComponent<Image>();
            this.m_DetailBoardPercentChangedTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/DetailBoard/DetailBoardPercentChanged").GetComponent<TextMeshProUGUI>();
            this.m_PriceLastYearTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/StockInfoRoot/PriceLastYear").GetComponent<TextMeshProUGUI>();
            this.m_PriceChangedTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/StockInfoRoot/PriceChanged").GetComponent<TextMeshProUGUI>();
            this.m_CurrentPriceTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/StockInfoRoot/CurrentPrice").GetComponent<TextMeshProUGUI>();
            this.m_BtnRootVerticalLayoutGroup = this.Transform.Find("DetaliWindow/Root/BtnRoot").GetComponent<VerticalLayoutGroup>();
            this.m_HighestPriceTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/StockInfoRoot/HighestPrice").GetComponent<TextMeshProUGUI>();
            this.m_LowestPriceTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/StockInfoRoot/LowestPrice").GetComponent<TextMeshProUGUI>();
            this.m_HadNumTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/StockInfoRoot/HadNum").GetComponent<TextMeshProUGUI>();
            this.m_PriceWhenBuyTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/StockInfoRoot/PriceWhenBuy").GetComponent<TextMeshProUGUI>();
            this.m_StockInfoRootRectTransform = this.Transform.Find("DetaliWindow/Root/StockInfoRoot").GetComponent<RectTransform>();
            this.m_FundInfoRootRectTransform = this.Transform.Find("DetaliWindow/Root/FundInfoRoot").GetComponent<RectTransform>();
            this.m_HoldNumLabelTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/FundInfoRoot/HoldNumLabel").GetComponent<TextMeshProUGUI>();
            this.m_HoldNumTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/FundInfoRoot/HoldNum").GetComponent<TextMeshProUGUI>();
            this.m_ProfitThisYearLabelTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/FundInfoRoot/ProfitThisYearLabel").GetComponent<TextMeshProUGUI>();
            this.m_ProfitThisYearTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/FundInfoRoot/ProfitThisYear").GetComponent<TextMeshProUGUI>();
            this.m_ProfitRateThisYearLabelTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/FundInfoRoot/ProfitRateThisYearLabel").GetComponent<TextMeshProUGUI>();
            this.m_ProfitRateThisYearTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/FundInfoRoot/ProfitRateThisYear").GetComponent<TextMeshProUGUI>();
            this.m_FundTotalInfoRectTransform = this.Transform.Find("Root/Scroll/FundTotalInfo").GetComponent<RectTransform>();
            this.m_TotalNumLabelTextMeshProUGUI = this.Transform.Find("Root/Scroll/FundTotalInfo/TotalNumLabel").GetComponent<TextMeshProUGUI>();
            this.m_TotalNumTextMeshProUGUI = this.Transform.Find("Root/Scroll/FundTotalInfo/TotalNum").GetComponent<TextMeshProUGUI>();
            this.m_ProfitYearLabelTextMeshProUGUI = this.Transform.Find("Root/Scroll/FundTotalInfo/ProfitYearLabel").GetComponent<TextMeshProUGUI>();
            this.m_ProfitYearTextMeshProUGUI = this.Transform.Find("Root/Scroll/FundTotalInfo/ProfitYear").GetComponent<TextMeshProUGUI>();
            this.m_ProfitTotalLabelTextMeshProUGUI = this.Transform.Find("Root/Scroll/FundTotalInfo/ProfitTotalLabel").GetComponent<TextMeshProUGUI>();
            this.m_ProfitTotalTextMeshProUGUI = this.Transform.Find("Root/Scroll/FundTotalInfo/ProfitTotal").GetComponent<TextMeshProUGUI>();
            this.m_ProfitYearRateLabelTextMeshProUGUI = this.Transform.Find("Root/Scroll/FundTotalInfo/ProfitYearRateLabel").GetComponent<TextMeshProUGUI>();
            this.m_ProfitYearRateTextMeshProUGUI = this.Transform.Find("Root/Scroll/FundTotalInfo/ProfitYearRate").GetComponent<TextMeshProUGUI>();
            this.m_FundRootRectTransform = this.Transform.Find("DetaliWindow/Root/FundRoot").GetComponent<RectTransform>();
            this.m_FundNameTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/FundRoot/FundName").GetComponent<TextMeshProUGUI>();
            this.m_FundLableTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/FundRoot/FundLable").GetComponent<TextMeshProUGUI>();
            this.m_ProfitRateTotalLabelTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/FundInfoRoot/ProfitRateTotalLabel").GetComponent<TextMeshProUGUI>();
            this.m_ProfitRateTotalTextMeshProUGUI = this.Transform.Find("DetaliWindow/Root/FundInfoRoot/ProfitRateTotal").GetComponent<TextMeshProUGUI>();
        }

        /// <summary>
        /// The four sub UI group overrides only forward to the base class and add no behaviour of
        /// their own.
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
        /// Each access to these three titles runs a fresh localisation lookup rather than reading a
        /// cached string.
        /// </summary>
        string StockTitle { get => CoreMain.Loc.GS("[BankFinancialPanel.StockTransition]"); }
        string FundTitle { get => CoreMain.Loc.GS("[BankFinancialPanel.FundTransition]"); }
        string TipTitle { get => CoreMain.Loc.GS("[ActivityPanelLogic.Bank.TipsForBuyingAndSellingStocks]"); }

        /// <summary>
        /// Runs once, before any OnOpen. It creates the name-to-row dictionaries that OnOpen clears
        /// and the load methods fill, and it must load StockFondsItem and iconAtlas before any row
        /// is instantiated.
        /// </summary>
        public override void OnInit(object userData)
        {
            base.OnInit(userData);
            _stockGameObject = new Dictionary<string, Transform>();
            _fundsGameObject = new Dictionary<string, Transform>();
            // Both assets are fetched by name from the database set. A null result here would
            // surface only later, in Instantiate or GetSprite.
            iconAtlas = SecondLife.Game.LifeDatabase.DatabaseSet.GetAsset<UnityEngine.U2D.SpriteAtlas>("IconAtlas");
            StockFondsItem = SecondLife.Game.LifeDatabase.DatabaseSet.GetAsset<GameObject>("StockFondsItem");
            m_BuyLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[BankFinancialPanel.Buy]");
            m_SellLabelTextMeshProUGUI.text = CoreMain.Loc.GS("[BankFinancialPanel.Sell]");
            // The event subscriptions made here last for the form's whole lifetime and are removed
            // only in OnDispose, not on close.
            BindTopBtns();
            // Listeners are cleared first so the close handler added next is the only one on the
            // return button.
            m_ReturnButton.onClick.RemoveAllListeners();
            CustomHelper.AddReturnListenerWithAudio(m_ReturnButton,
               () =>
            {
                CoreHotFix.UI.Close(this);
            }, GameObject);
        }

        /// <summary>
        /// The method is async void, so callers cannot await the fade. The clearing steps run
        /// before the first await, which means the list is empty as soon as OnOpen returns.
        /// </summary>
        public override async void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // Clearing both maps together with the scroll content keeps them in step with the rows
            // on screen. Without this, the next LoadStockItem or LoadFundsItem would call
            // Dictionary.Add on a name already present from the last opening and throw.
            _stockGameObject.Clear();
            _fundsGameObject.Clear();
            CustomHelper.ClearChilds(m_ScrollScrollRect.content);
            await UIAnim.ShowFade(GameObject);
        }

        /// <summary>
        /// Removes exactly the two handlers that BindTopBtns registered, so no event reaches a
        /// disposed form.
        /// </summary>
        public override void OnDispose()
        {
            base.OnDispose();
            CustomHelper.LifeEventRemoveListener(Life.StockModifyEvent, HoldStockModify);
            CustomHelper.LifeEventRemoveListener(Life.FundsModifyEvent, HoldFundsModify);
        }

        /// <summary>
        /// 绑定显示顶栏数据变化
        /// </summary>
        private void BindTopBtns()
        {
            CustomHelper.LifeEventDispatcherRegiter(Life.StockModifyEvent, HoldStockModify);
            CustomHelper.LifeEventDispatcherRegiter(Life.FundsModifyEvent, HoldFundsModify);
        }

        /// <summary>
        /// Handles the stock modify event. The sender must be the stock name as a string, or the
        /// cast throws; names with no loaded row are ignored.
        /// </summary>
        private void HoldStockModify(object sender, System.EventArgs e)
        {
            string key = (string)sender;
            Transform trans;
            // The row text is rebuilt from HoldStockDetail at event time. A held stock shows its
            // name, two spaces, the formatted share count and the share unit; a stock no longer
            // held shows just its name with the tag hidden.
            if (_stockGameObject.TryGetValue(key, out trans))
            {
                if (Life.CurrentLife.HoldStockDetail.ContainsKey(key))
                {
                    trans.Find("HasTag").gameObject.SetActive(true);
                    trans.Find("Stock/CompanyName").GetComponent<TextMeshProUGUI>().text = $"{key}  {Life.CurrentLife.HoldStockDetail[key].HoldNumber.MoneyFormat()}{Constant.LocStr.Gu}";
                }
                else
                {
                    trans.Find("HasTag").gameObject.SetActive(false);
                    trans.Find("Stock/CompanyName").GetComponent<TextMeshProUGUI>().text = key;
                }
                // Any change, including a full sale, moves the row to the top of the scroll list.
                trans.transform.SetAsFirstSibling();
            }
        }

        /// <summary>
        /// 加载股票Item
        /// </summary>
        /// <param name="stock"></param>
        public void LoadStockItem(StockInfo stock)
        {
            // Each call adds one row under the scroll content. Names must be unique per opening,
            // because Dictionary.Add throws on a duplicate key.
            Button button = Object.Instantiate(StockFondsItem, m_ScrollScrollRect.content.transform).GetComponent<Button>();
            _stockGameObject.Add(stock.Name, button.transform);
            button.transform.Find("Stock").gameObject.SetActive(true);
            // This is the same held and not-held text rule that HoldStockModify applies, set here
            // for the first time.
            if (Life.CurrentLife.HoldStockDetail.ContainsKey(stock.Name))
            {
                button.transform.Find("HasTag").gameObject.SetActive(true);
                button.transform.Find("Stock/CompanyName").GetComponent<TextMeshProUGUI>().text = $"{stock.Name}  {Life.CurrentLife.HoldStockDetail[stock.Name].HoldNumber.MoneyFormat()}{Constant.LocStr.Gu}";
            }
            else
            {
                button.transform.Find("HasTag").gameObject.SetActive(false);
                button.transform.Find("Stock/CompanyName").GetComponent<TextMeshProUGUI>().text = $"{stock.Name}";
            }
            // The price shows two decimals, so 12.5 displays as 12.50.
            button.transform.Find("Stock/Price").GetComponent<TextMeshProUGUI>().text = $"{stock.CurrentPrice:0.00}";
            // A suspended stock shows the localised suspension label instead of a change.
            // Otherwise LastPercentError is treated as a fraction and scaled by 100 before
            // formatting, so 0.0523 is passed as 5.23 and a percent sign is appended.
            button.transform.Find("Stock/PercentChanged").GetComponent<TextMeshProUGUI>().text = stock.CurrentStockState == StockInfo.StockState.Suspension ? CoreMain.Loc.GS("[BankFinancialPanel.Suspension]") : $"{CustomHelper.ConvertToStockNumFormat(stock.LastPercentError * 100)}%";
            // The row background sprite follows the same state rule as the detail board: grey when
            // suspended, red when the last change is above zero, and green otherwise, zero
            // included.
            SetBoardColor(button.transform.GetComponent<Image>(), stock);
            // Clearing listeners before adding the audio click handler keeps exactly one
            // OpenDetail call per click on this row.
            button.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(button,
               () =>
            {
                OpenDetail(stock);
            });
        }

        /// <summary>
        /// Colours the detail board image by tint rather than by sprite. The suspended, rising and
        /// other branches match SetBoardColor's order, so a stock with LastPercentError exactly 0
        /// gets the green tint.
        /// </summary>
        private void SetBoardInColor(Image ins, StockInfo stock)
        {
            //k线展示处的颜色更深色
            Color color = Color.red;
            if (stock.CurrentStockState == StockInfo.StockState.Suspension)
            {
                iconAtlas.GetSprite("FirmGrey");
                color = new Color(0.58f, 0.6f, 0.63f, 1f);
            }
            else if (stock.LastPercentError > 0)
            {
                iconAtlas.GetSprite("FirmRed");
                color = new Color(0.92f, 0.58f, 0.61f, 1f);
            }
            else
            {
                iconAtlas.GetSprite("FirmGreen");
                color = new Color(0.36f, 0.73f, 0.66f, 1f);
            }
            ins.color = color;
        }

        /// <summary>
        /// Swaps the row sprite from the icon atlas. Suspension is checked first, so a suspended
        /// stock is grey whatever its last change.
        /// </summary>
        private void SetBoardColor(Image ins, StockInfo stock)
        {
            Sprite sprite;
            if (stock.CurrentStockState == StockInfo.StockState.Suspension)
            {
                sprite = iconAtlas.GetSprite("FirmGrey");
            }
            else if (stock.LastPercentError > 0)
            {
                sprite = iconAtlas.GetSprite("FirmRed");
            }
            else
            {
                sprite = iconAtlas.GetSprite("FirmGreen");
            }
            ins.sprite = sprite;
        }

        /// <summary>
        /// 打开详情界面
        /// </summary>
        /// <param name="stock"></param>
        private void OpenDetail(StockInfo stock)
        {
            // The stock view shows the stock info block and the percent board and hides both fund
            // blocks, because the fund overload may have left them visible.
            m_DetaliWindowRectTransform.gameObject.SetActive(true);
            m_StockInfoRootRectTransform.gameObject.SetActive(true);
            m_FundInfoRootRectTransform.gameObject.SetActive(false);
            m_FundRootRectTransform.gameObject.SetActive(false);
            // Holding is read once here and decides whether the buy price and held count come from
            // HoldStockDetail or from placeholders.
            bool hold = Life.CurrentLife.HoldStockDetail.ContainsKey(stock.Name);
            m_RootImage.gameObject.SetActive(true);
            m_WindowTitleTextMeshProUGUI.text = CoreMain.Loc.GS("[BankFinancialPanel.StockMarket]");
            m_ChartTitleTextMeshProUGUI.gameObject.SetActive(true);
            m_ChartTitleTextMeshProUGUI.text = $"{stock.Name}  [{stock.CompannyCode}]";
            // The chart plots each entry of stock.Datas by its Price. The label callback receives
            // the point index and looks up BuySellDatas at that same index, so BuySellDatas needs
            // at least as many entries as Datas.
            LoadDetailChart(stock.Datas.Select(o => o.Price).ToList(), false, (idx, value) =>
            {
                var content = string.Empty;
                // A point is labelled only when buy and sold money differ. The label reads buy
                // when more money was bought than sold and sell otherwise; equal amounts,
                // including both zero, return an empty label.
                if (stock.BuySellDatas[idx].BuyMoney != stock.BuySellDatas[idx].SoldMoney)
                {
                    if (stock.BuySellDatas[idx].BuyMoney > stock.BuySellDatas[idx].SoldMoney)
                    {
                        content = $"<color=white>买入</color>";
                    }
                    else
                    {
                        content = $"<color=white>卖出</color>";
                    }
                }
                return content;
            });
            // The opening price is passed unformatted, while the last-year, highest and lowest
            // prices are preformatted to two decimals before being placed into their localised
            // formats.
            m_PriceStartTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[BankFinancialPanel.PriceStartFormat]"), stock.Opening);
            m_PriceLastYearTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[BankFinancialPanel.PriceLastYearFormat]"), $"{stock.LastPrice:0.00}");
            m_HighestPriceTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[BankFinancialPanel.HighestPriceFormat]"), $"{stock.Highest:0.00}");
            m_LowestPriceTextMeshProUGUI.text = string.Format(CoreMain.Loc.GS("[BankFinancialPanel.LowestPriceFormat]"), $"{stock.Lowest:0.00}");
            // Both the price and the change text take the down colour only when LastPriceError is
            // below zero, so an unchanged price uses the up colour.
            m_CurrentPriceTextMeshProUGUI.color = stock.LastPriceError < 0 ? Constant.Color.StockFondsDownColor : Constant.Color.StockFondsUpColor;
            m_CurrentPriceTextMeshProUGUI.text = $"{stock.CurrentPrice:0.00}";
            m_PriceChangedTextMeshProUGUI.color = stock.LastPriceError < 0 ? Constant.Color.StockFondsDownColor : Constant.Color.StockFondsUpColor;
            m_PriceChangedTextMeshProUGUI.text = $"{CustomHelper.ConvertToStockNumFormat(stock.LastPriceError)}";
            // A held stock shows the averaged buy price from GetBuyPrice and its share count;
            // otherwise a localised not-held label and 0 are shown.
            if (hold)
            {
                m_PriceWhenBuyTextMeshProUGUI.text = GetBuyPrice(stock.Name).ToString("0.00");
                m_HadNumTextMeshProUGUI.text = Life.CurrentLife.HoldStockDetail[stock.Name].HoldNumber.ToString();
            }
            else
            {
                m_PriceWhenBuyTextMeshProUGUI.text = CoreMain.Loc.GS("[Bank.Share.HoldNot]");
                m_HadNumTextMeshProUGUI.text = "0";
            }
            // The board is shown again here because the fund overload hides it.
            m_DetailBoardImage.gameObject.SetActive(true);
            if (stock.CurrentStockState == StockInfo.StockState.Suspension)
            {
                m_DetailBoardPercentChangedTextMeshProUGUI.text = CoreMain.Loc.GS("[BankFinancialPanel.Suspension]");
            }
            else
            {
                m_DetailBoardPercentChangedTextMeshProUGUI.text = $"{CustomHelper.ConvertToStockNumFormat(stock.LastPercentError * 100)}%";
            }
            // The board text is set first and the tint applied afterwards; the sprite on this
            // image is never changed.
            SetBoardInColor(m_DetailBoardImage, stock);
            // Rebinding the buttons on every open makes their handlers capture this stock rather
            // than the one last shown.
            SetBuySellBtnState(stock);
        }

        /// <summary>
        /// 计算买入平均值
        /// </summary>
        /// <param name="stockName"></param>
        /// <returns></returns>
        private float GetBuyPrice(string stockName)
        {
            // Assumes the stock is held, since the indexer throws KeyNotFoundException otherwise;
            // OpenDetail calls this only in its held branch.
            List<Life.TransactionRecord> records = Life.CurrentLife.HoldStockDetail[stockName].TransactionRecords;
            List<float> prices = new List<float>();
            foreach (var item in records)
            {
                // Each record contributes Price divided by Number, and the cast to float keeps the
                // fraction.
                prices.Add((float)item.Price / item.Number);
            }
            // The result is a plain mean of per-record unit prices, not weighted by share count.
            // For records of (Price 100, Number 10) and (Price 300, Number 20), the unit prices 10
            // and 15 average to 12.5, whereas total cost over total shares would give 400 / 30 ≈
            // 13.33.
            return prices.Sum() / prices.Count;
        }

        /// <summary>
        /// 加载详情的k线图
        /// </summary>
        /// <param name="data"></param>
        private void LoadDetailChart(List<float> data, bool isRate, DelegateSerieLabelFormatter formatter)
        {
            // Existing data is removed first so repeated opens draw one series rather than
            // stacking them. A single new series at index 0 then receives all points.
            m_ChartLineChart.RemoveData();
            var serie = m_ChartLineChart.AddSerie(SerieType.Line, "sample");
            serie.lineStyle.color = new Color32((242), (101), (109), (255));
            serie.symbol.type = SerieSymbolType.Circle;
            // The formatter decides each point's label text, and labels stay hidden until the
            // fade-in animation finishes, when the callback below turns them on.
            serie.label.formatterFunction = formatter;
            serie.label.position = SerieLabel.Position.Outside;
            serie.label.autoOffset = true;
            serie.label.offset = new Vector3(0, 30, 0);
            serie.animation.fadeInFinishCallback = () =>
            {
                serie.label.show = true;
            };
            // When isRate is true the chart picks its own range; both callers pass false, so the
            // custom range below is the path in use.
            if (isRate)
            {
                m_ChartLineChart.yAxis0.minMaxType = Axis.AxisMinMaxType.Default;
            }
            else
            {
                // Max and Min throw on an empty list, so the data passed in must have at least one
                // point.
                float maxNum = data.Max();
                float minNum = data.Min();
                float difference = maxNum - minNum;
                // The spread is raised to at least 8 so that nearly flat data still gets a visible
                // band. For prices 10, 12 and 11 the spread of 2 becomes 8, giving min (int)(10 −
                // 2) = 8 and max (int)(12 + 8) = 20.
                difference = difference >= 8 ? difference : 8;
                m_ChartLineChart.yAxis0.minMaxType = Axis.AxisMinMaxType.Custom;
                // The axis puts a quarter of the spread below the lowest point and a full spread
                // above the highest. The int casts truncate toward zero, so for min 5 and spread
                // 25 the lower bound (int)(5 − 6.25) becomes −1, not −2.
                m_ChartLineChart.yAxis0.min = (int)(minNum - difference / 4);
                m_ChartLineChart.yAxis0.max = (int)(maxNum + difference);
            }
            // The x-axis labels are "x" followed by the point index, so the chart index matches
            // the list index that the formatter uses for BuySellDatas.
            for (int i = 0; i < data.Count; i++)
            {
                m_ChartLineChart.AddXAxisData("x" + i);
                m_ChartLineChart.AddData(0, data[i]);
            }
        }

        /// <summary>
        /// 设置买入卖出按钮是否显示
        /// </summary>
        /// <param name="stock"></param>
        private void SetBuySellBtnState(StockInfo stock)
        {
            // Buy always starts interactable here, and the suspension check at the end can still
            // turn it off.
            m_BuyButton.interactable = true;
            m_BuyButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_BuyButton,
               () =>
            {
                // RemainingStopTransactionTimes is read when the button is clicked, not when the
                // window opens. A value of 0 opens the buy dialog; any other value is handed to
                // HandleCheckState with isBuy set and zero count and price.
                if (stock.RemainingStopTransactionTimes == 0)
                {
                    BuyClick(stock);
                }
                else
                {
                    HandleCheckState(stock.RemainingStopTransactionTimes, true, 0, 0);
                }
            });
            // Sell is enabled only for a held stock, which keeps SellClick's HoldStockDetail
            // lookup from reaching a missing key.
            if (Life.CurrentLife.HoldStockDetail.ContainsKey(stock.Name))
            {
                m_SellButton.interactable = true;
                m_SellButton.onClick.RemoveAllListeners();
                CustomHelper.AddListenerWithAudio(m_SellButton,
                   () =>
                {
                    if (stock.RemainingStopTransactionTimes == 0)
                    {
                        SellClick(stock);
                    }
                    else
                    {
                        HandleCheckState(stock.RemainingStopTransactionTimes, false, 0, 0);
                    }
                });
            }
            else
            {
                m_SellButton.interactable = false;
            }
            // This check comes last so that suspension overrides both earlier enable decisions,
            // whether or not the stock is held.
            if (stock.CurrentStockState == StockInfo.StockState.Suspension)
            {
                m_BuyButton.interactable = false;
                m_SellButton.interactable = false;
            }
        }
        #region 基金和股票

        /// <summary>
        /// With isBuy true, stopTime 2 or 1 gives a trading-limit tip and any other value gives the
        /// buy success message. With isBuy false, 2 or 1 likewise gives a limit tip and any other
        /// value gives the sell success message with its fee.
        /// </summary>
        private void HandleCheckState(int stopTime, bool isBuy, int num, long price)
        {
            if (isBuy)
            {
                if (stopTime == 2)
                    DialogFactory.Dialog(EnumDialogType.Tip).SetTitle(TipTitle).AddText(CoreMain.Loc.GS("[ActivityPanelLogic.Bank.TwoYearLimit]")).Show();
                else if (stopTime == 1)
                    DialogFactory.Dialog(EnumDialogType.Tip).SetTitle(TipTitle).AddText(CoreMain.Loc.GS("[ActivityPanelLogic.Bank.ReduceOneYearLimit]")).Show();
                else
                    DialogFactory.Dialog(EnumDialogType.Tip).SetTitle(StockTitle).AddText(string.Format(CoreMain.Loc.GS("[BankFinancialPanel.BuyStockSuccessFormat]"), num.MoneyFormat(), price.MoneyFormat())).Show();
            }
            else
            {
                if (stopTime == 2)
                    DialogFactory.Dialog(EnumDialogType.Tip).SetTitle(TipTitle).AddText(CoreMain.Loc.GS("[ActivityPanelLogic.Bank.TwoYearLimit]")).Show();
                else if (stopTime == 1)
                    DialogFactory.Dialog(EnumDialogType.Tip).SetTitle(TipTitle).AddText(CoreMain.Loc.GS("[ActivityPanelLogic.Bank.ReduceOneYearLimit]")).Show();
                else
                {
                    // The sell fee is one thousandth of the proceeds, rounded down. For 12345 the
                    // fee is floor(12.345) = 12, and anything under 1000 gives a fee of 0.
                    var tariff = (long)(System.Math.Floor(price * 0.001));
                    DialogFactory.Dialog(EnumDialogType.Tip).SetTitle(StockTitle).AddText(string.Format(CoreMain.Loc.GS("[BankFinancialPanel.SellStockSuccessFormat]"), num.MoneyFormat(), price.MoneyFormat(), tariff.MoneyFormat())).Show();
                }
            }
        }

        /// <summary>
        /// 购买股票
        /// </summary>
        /// <param name="stockName"></param>
        /// <param name="num"></param>
        /// <param name="price"></param>
        private void BuyStock(string stockName, int num, long price)
        {
            // Life.BuyStock returns a code that HandleCheckState turns into a message: 2 or 1
            // gives a trading-limit tip, and any other value gives the success text with this
            // count and total.
            var stopTime = Life.BuyStock(Life.CurrentLife, stockName, num, price);
            HandleCheckState(stopTime, true, num, price);
            // The detail window is closed after every attempt, whatever code came back.
            m_DetaliWindowRectTransform.gameObject.SetActive(false);
        }

        /// <summary>
        /// 出售股票
        /// </summary>
        /// <param name="stockName"></param>
        /// <param name="num"></param>
        /// <param name="price"></param>
        private void SellStock(string stockName, int num, long price)
        {
            // Selling goes through the same Life.BuyStock entry point as buying, with its last
            // argument false, and the returned code is shown with the sell wording.
            var stopTime = Life.BuyStock(Life.CurrentLife, stockName, num, price, false);
            HandleCheckState(stopTime, false, num, price);
            m_DetaliWindowRectTransform.gameObject.SetActive(false);
        }

        /// <summary>
        /// Fund rows only toggle the held tag and move to the top. Unlike stock rows, their name
        /// text carries no amount and so is not rebuilt.
        /// </summary>
        private void HoldFundsModify(object sender, System.EventArgs e)
        {
            string key = (string)sender;
            Transform trans;
            if (_fundsGameObject.TryGetValue(key, out trans))
            {
                // Holding is read from HoldFundsDetail at event time, so a fund sold down to
                // nothing loses its tag once it leaves that map.
                var hold = Life.CurrentLife.HoldFundsDetail.ContainsKey(key);
                trans.Find("HasTag").gameObject.SetActive(hold);
                trans.transform.SetAsFirstSibling();
            }
        }



        /// <summary>
        /// 加载基金Item
        /// </summary>
        /// <param name="stockFonds"></param>
        public void LoadFundsItem(StockFondsInfo stockFonds)
        {
            // As with stocks, each fund name may be loaded only once per opening because of
            // Dictionary.Add.
            Button button = Object.Instantiate(StockFondsItem, m_ScrollScrollRect.content.transform).GetComponent<Button>();
            _fundsGameObject.Add(stockFonds.Name, button.transform);
            var hold = Life.CurrentLife.HoldFundsDetail.ContainsKey(stockFonds.Name);
            button.transform.Find("HasTag").gameObject.SetActive(hold);
            button.transform.Find("Fund").gameObject.SetActive(true);
            button.transform.Find("Fund/FundsName").GetComponent<TextMeshProUGUI>().text = stockFonds.Name;
            // The last entry of Datas is the most recent change rate, so Datas must not be empty
            // or the index of −1 throws.
            var num = stockFonds.Datas[stockFonds.Datas.Count - 1];
            // The sprite name is built from the sign of that rate. Unlike the stock rule, a rate
            // of exactly 0 counts as red here.
            button.transform.GetComponent<Image>().sprite = iconAtlas.GetSprite($"Firm{(num >= 0 ? "Red" : "Green")}");
            // The rate is a fraction scaled by 100 for display, so 0.034 is passed as 3.4 before
            // the percent sign is added.
            button.transform.Find("Fund/PercentChanged").GetComponent<TextMeshProUGUI>().text = $"{CustomHelper.ConvertToStockNumFormat(num * 100)}%";
            button.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(button,
               () =>
            {
                OpenDetail(stockFonds);
            });
        }

        /// <summary>
        /// Fills the shared window for a fund. A held fund shows the FundInfoRoot figures, and an
        /// unheld one shows only the FundRoot name block.
        /// </summary>
        private void OpenDetail(StockFondsInfo fund)
        {
            m_DetaliWindowRectTransform.gameObject.SetActive(true);
            m_RootImage.gameObject.SetActive(true);
            m_StockInfoRootRectTransform.gameObject.SetActive(false);
            var hold = Life.CurrentLife.HoldFundsDetail.ContainsKey(fund.Name);
            m_FundInfoRootRectTransform.gameObject.SetActive(hold);
            m_FundRootRectTransform.gameObject.SetActive(!hold);
            m_WindowTitleTextMeshProUGUI.text = CoreMain.Loc.GS("[BankFinancialPanel.FundMarket]");
            // The chart title is hidden in the fund view, though its text is still filled in.
            m_ChartTitleTextMeshProUGUI.gameObject.SetActive(false);
            m_ChartTitleTextMeshProUGUI.text = $"{fund.Name}  [{fund.Code}]";
            // Datas holds per-period change rates, which are converted into a price path before
            // charting.
            List<float> list = new List<float>(fund.Datas.Count);
            //处理数据，求出计算后的价格
            for (int i = 0; i < fund.Datas.Count; i++)
            {
                // Each price compounds the rate onto the previous computed price, or onto
                // FondPrice for the first entry. With FondPrice 10 and rates 0.5 and −0.25 the
                // prices are 15 and 11.25.
                var price = (1 + fund.Datas[i]) * (i == 0 ? fund.FondPrice : list[i - 1]);
                //不做四舍五入，保留小数点后两位
                list.Add(((int)(price * 100)) / 100f);
            }
            // Each step builds on the already truncated value, so truncation error carries
            // forward. The labels follow the same buy and sell rule as the stock chart, indexed
            // into fund.BuySellDatas.
            LoadDetailChart(list, false, (idx, value) =>
            {
                var content = string.Empty;
                if (fund.BuySellDatas[idx].BuyMoney != fund.BuySellDatas[idx].SoldMoney)
                {
                    if (fund.BuySellDatas[idx].BuyMoney > fund.BuySellDatas[idx].SoldMoney)
                    {
                        content = $"<color=white>买入</color>";
                    }
                    else
                    {
                        content = $"<color=white>卖出</color>";
                    }
                }
                return content;
            });
            // The percent board belongs to the stock view only, so it is hidden here.
            m_DetailBoardImage.gameObject.SetActive(false);
            if (hold)
            {
                var holdFunds = Life.CurrentLife.HoldFundsDetail[fund.Name];
                m_HoldNumTextMeshProUGUI.text = holdFunds.HoldMoney.MoneyFormat();
                m_ProfitThisYearTextMeshProUGUI.text = holdFunds.FondsYear.MoneyFormat();
                m_ProfitRateTotalTextMeshProUGUI.text = holdFunds.TotalEarn.MoneyFormat();
                // The total and yearly profit figures use the up colour for zero or more and the
                // down colour below zero.
                m_ProfitRateTotalTextMeshProUGUI.color = holdFunds.TotalEarn >= 0 ? Constant.Color.StockFondsUpColor : Constant.Color.StockFondsDownColor;
                var color = holdFunds.FondsYear >= 0 ? Constant.Color.StockFondsUpColor : Constant.Color.StockFondsDownColor;
                m_ProfitThisYearTextMeshProUGUI.color = color;
                // The yearly rate is shown only when this year's profit is above zero, taken from
                // the latest Datas entry scaled by 100. Zero or a loss shows a dash instead.
                if (holdFunds.FondsYear > 0)
                {
                    m_ProfitRateThisYearTextMeshProUGUI.color = color;
                    m_ProfitRateThisYearTextMeshProUGUI.text = $"{CustomHelper.ConvertToStockNumFormat(fund.Datas[fund.Datas.Count - 1] * 100)}%";
                }
                else
                {
                    m_ProfitRateThisYearTextMeshProUGUI.text = "-";
                }
            }
            else
            {
                m_FundNameTextMeshProUGUI.text = fund.Name;
            }
            // Rebinds both buttons so that they act on this fund.
            SetBuySellBtnState(fund);
        }

        /// <summary>
        /// Unlike the stock version, this one checks neither suspension nor remaining stop times:
        /// buy is always enabled and sell depends only on holding.
        /// </summary>
        private void SetBuySellBtnState(StockFondsInfo fund)
        {
            m_BuyButton.interactable = true;
            m_BuyButton.onClick.RemoveAllListeners();
            CustomHelper.AddListenerWithAudio(m_BuyButton,
               () =>
            {
                BuyClick(fund);
            });
            // Sell is enabled only when the fund appears in HoldFundsDetail, which SellClick's
            // lookup relies on.
            if (Life.CurrentLife.HoldFundsDetail.ContainsKey(fund.Name))
            {
                m_SellButton.interactable = true;
                m_SellButton.onClick.RemoveAllListeners();
                CustomHelper.AddListenerWithAudio(m_SellButton,
                   () =>
                {
                    SellClick(fund);
                });
            }
            else
            {
                m_SellButton.interactable = false;
            }
        }
        /// <summary>
        /// The amount passed to Life.BuyFunds is the whole spend, and the tip splits it into the
        /// invested part, price minus tariff, and the tariff itself.
        /// </summary>
        private void BuyStockFonds(string stockFondsName, long price)
        {
            Life.BuyFunds(Life.CurrentLife, stockFondsName, price);
            // The fee rate is 0.06% above 1,000,000 and 0.1% otherwise, rounded up. For 1000 the
            // fee is 1, for exactly 1,000,000 it is 1000, and for 2,000,000 it is 1200.
            var tariff = (long)(System.Math.Ceiling(price > 1000000 ? price * 0.0006 : price * 0.001));
            DialogFactory.Dialog(EnumDialogType.Tip).SetTitle(FundTitle).AddText(string.Format(CoreMain.Loc.GS("[BankFinancialPanel.BuyFundsSuccessFormat]"), (price - tariff).MoneyFormat(), tariff.MoneyFormat())).Show();
            m_DetaliWindowRectTransform.gameObject.SetActive(false);
        }

        /// <summary>
        /// 出售基金
        /// </summary>
        /// <param name="fundName"></param>
        /// <param name="price"></param>
        private void SellStockFonds(string fundName, long price)
        {
            // Selling reuses Life.BuyFunds with false, and the tip reports the chosen amount with
            // no fee.
            Life.BuyFunds(Life.CurrentLife, fundName, price, false);
            DialogFactory.Dialog(EnumDialogType.Tip).SetTitle(FundTitle).AddText(string.Format(CoreMain.Loc.GS("[BankFinancialPanel.SellFundsSuccessFormat]"), price.MoneyFormat())).Show();
            m_DetaliWindowRectTransform.gameObject.SetActive(false);
        }
        #endregion

        #region 股票的买入和出售
        /// <summary>
        /// 买入股票的事件
        /// </summary>
        /// <param name="stock"></param>
        private void BuyClick(StockInfo stock)
        {
            // Buying is offered only while some stock remains, and the player must be able to pay
            // for at least one share at the current price.
            if (stock.NumberOfRemainingStock > 0)
            {
                if (LifePlayer.SelfPlayer.Money.Value < stock.CurrentPrice)
                {
                    DialogFactory.Dialog(EnumDialogType.Tip).SetTitle(StockTitle).AddText(CoreMain.Loc.GS("[BankFinancialPanel.CantBuyOneStock]")).Show();
                    return;
                }
                // The dialog maximum is the number of whole shares that cash covers. With 1000
                // cash and a price of 30, floor(33.33) gives 33.
                var chooseMaxCount = (int)System.Math.Floor(LifePlayer.SelfPlayer.Money.Value / stock.CurrentPrice);
                long money = 0;
                TextMeshProUGUI totalText = null;
                // The count control starts at 1 within the range 1 to that maximum. Its callback
                // recomputes the total as count times price, truncated, so 3 shares at 12.5 cost
                // 37, and writes it into totalText, which AddText assigns further down the chain.
                var dialog = DialogFactory.Dialog(EnumDialogType.Normal).SetTitle(StockTitle).AddText(CoreMain.Loc.GS("[BankFinancialPanel.ChooseStockNum]"))
                                    .AddCountControl(1, 1, chooseMaxCount, (a) =>
                                    {
                                        money = (long)(a * stock.CurrentPrice);
                                        totalText.text = string.Format(CoreMain.Loc.GS("[TotalMoneyFormat]"), money.MoneyFormat());
                                    }, out var ins, 10)
                                    .AddText(string.Format(CoreMain.Loc.GS("[TotalMoneyFormat]"), ((long)stock.CurrentPrice).MoneyFormat()), out totalText, false);
                // Sets money to match the control's starting count of 1, so pressing OK without
                // moving the control buys one share at the truncated price.
                money = (long)(1 * stock.CurrentPrice);
                dialog.AddOption(Constant.LocStr.OK,
                                    () =>
                                    {
                                        // Cash is checked again at confirm time against the total
                                        // from the latest callback. CheckStockState must then
                                        // return 0 before the trade goes through; any other code
                                        // is shown as a tip.
                                        if (money > LifePlayer.SelfPlayer.Money.Value)
                                        {
                                            DialogFactory.Dialog(EnumDialogType.Tip).SetTitle(StockTitle).AddText(CoreMain.Loc.GS("[BankFinancialPanel.CantPayStockChoosed]")).Show();
                                            return;
                                        }
                                        int resultCode = Life.CurrentLife.CheckStockState(stock.Name);
                                        if (resultCode == 0)
                                        {
                                            // The share count is parsed from the control's text
                                            // while money comes from the callback, so both must
                                            // reflect the same selection.
                                            BuyStock(stock.Name, int.Parse(ins.Value.text), money);
                                        }
                                        else
                                        {
                                            HandleCheckState(resultCode, true, 0, 0);
                                        }
                                    })
                                    .AddOption(Constant.LocStr.Cancel)
                                    .Show();
            }
            else
            {
                DialogFactory.Dialog(EnumDialogType.Tip).SetTitle(StockTitle).AddText(CoreMain.Loc.GS("[BankFinancialPanel.StockSoldOut]")).Show();
            }
        }

        /// <summary>
        /// 买入基金的事件
        /// </summary>
        /// <param name="stockFonds"></param>
        private void BuyClick(StockFondsInfo stockFonds)
        {
            // Funds are bought by amount of money, with 1000 as both the minimum and the dialog's
            // starting value.
            long money = 1000;
            if (LifePlayer.SelfPlayer.Money.Value < money)
            {
                DialogFactory.Dialog(EnumDialogType.Tip).SetTitle(FundTitle).AddText(CoreMain.Loc.GS("[BankFinancialPanel.CantBuyOneFund]")).Show();
                return;
            }
            TextMeshProUGUI moneyText = null;
            // The dialog text shows the amount already held in this fund, or 0 when it is not
            // held.
            var holdNum = Life.CurrentLife.HoldFundsDetail.ContainsKey(stockFonds.Name) ? Life.CurrentLife.HoldFundsDetail[stockFonds.Name].HoldMoney : 0;
            // The control ranges from 1000 to all of the player's cash. Each change stores the
            // amount in money and refreshes the text with the same tiered fee as BuyStockFonds, so
            // the preview matches the fee later shown in the tip.
            DialogFactory.Dialog(EnumDialogType.Normal).SetTitle(FundTitle).AddText(string.Format(CoreMain.Loc.GS("[BankFinancialPanel.ChooseFundsNum]"), stockFonds.Name, holdNum.MoneyFormat()))
                                    .AddCountControl(money, money, LifePlayer.SelfPlayer.Money.Value, (a) =>
                                    {
                                        money = a;
                                        long tariff = (long)(System.Math.Ceiling(money > 1000000 ? money * 0.0006 : money * 0.001));
                                        moneyText.text = string.Format(CoreMain.Loc.GS("[BankFinancialPanel.FundsMoney]"), money.MoneyFormat(), tariff.MoneyFormat());
                                    }, out CountControl ins, 100)
                                    .AddText(string.Format(CoreMain.Loc.GS("[BankFinancialPanel.FundsMoney]"), money, (long)(System.Math.Ceiling(money > 1000000 ? money * 0.0006 : money * 0.001))), out moneyText, false)
                                    .AddOption(Constant.LocStr.OK,
                                    () =>
                                    {
                                        // The parsed control text is checked against current cash,
                                        // but the purchase itself uses money from the last
                                        // callback.
                                        if (long.Parse(ins.Value.text) > LifePlayer.SelfPlayer.Money.Value)
                                        {
                                            DialogFactory.Dialog(EnumDialogType.Tip).SetTitle(FundTitle).AddText(CoreMain.Loc.GS("[BankFinancialPanel.CantPayFundsChoosed]")).Show();
                                            return;
                                        }
                                        BuyStockFonds(stockFonds.Name, money);
                                    })
                                    .AddOption(Constant.LocStr.Cancel)
                                    .Show();
        }

        /// <summary>
        /// 卖出股票的事件
        /// </summary>
        /// <param name="stock"></param>
        private void SellClick(StockInfo stock)
        {
            long sellCount = 1;
            // Assumes the stock is held, which SetBuySellBtnState guarantees by enabling sell only
            // then.
            int holdCount = Life.CurrentLife.HoldStockDetail[stock.Name].HoldNumber;

            // The count control runs from 1 to the number of shares held. Its change callback does
            // nothing, so the count is read from the control text only when OK is pressed.
            DialogFactory.Dialog(EnumDialogType.Normal).SetTitle(StockTitle).AddText(string.Format(CoreMain.Loc.GS("[BankFinancialPanel.ChooseStockNumToSellFormat]"), holdCount.MoneyFormat()))
                                    .AddCountControl(1, 1, holdCount, (a) =>
                                    {
                                    }, out CountControl ins, 10)
                                    .AddOption(Constant.LocStr.OK,
                                    () =>
                                    {
                                        if (sellCount == 0)
                                        {
                                            DialogFactory.Dialog(EnumDialogType.Tip).SetTitle(StockTitle).AddText(CoreMain.Loc.GS("[BankFinancialPanel.SellZeroStock]")).Show();
                                            return;
                                        }
                                        // The same CheckStockState gate as buying: only code 0
                                        // sells, and other codes are shown as a tip with the sell
                                        // wording.
                                        int resultCode = Life.CurrentLife.CheckStockState(stock.Name);
                                        if (resultCode == 0)
                                        {
                                            // Proceeds are the parsed count times the current
                                            // price, truncated to a whole amount, so 3 shares at
                                            // 12.5 give 37.
                                            SellStock(stock.Name, int.Parse(ins.Value.text), (long)(int.Parse(ins.Value.text) * stock.CurrentPrice));
                                        }
                                        else
                                        {
                                            HandleCheckState(resultCode, false, 0, 0);
                                        }

                                    })
                                    .AddOption(Constant.LocStr.Cancel)
                                    .Show();
        }

        /// <summary>
        /// 卖出基金的事件
        /// </summary>
        /// <param name="stockFonds"></param>
        private void SellClick(StockFondsInfo stockFonds)
        {
            // For funds, the holding is a money amount, and it becomes the upper bound of the
            // control.
            long holdCount = Life.CurrentLife.HoldFundsDetail[stockFonds.Name].HoldMoney;
            DialogFactory.Dialog(EnumDialogType.Normal).SetTitle(FundTitle).AddText(string.Format(CoreMain.Loc.GS("[BankFinancialPanel.ChooseFundNumToSellFormat]"), holdCount.MoneyFormat()))
                                    .AddCountControl(1, 1, holdCount, (a) =>
                                    {
                                    }, out CountControl ins, 10)
                                    .AddOption(Constant.LocStr.OK,
                                    () =>
                                    {
                                        // The amount to sell is parsed from the control text when
                                        // OK is pressed and passed straight to SellStockFonds.
                                        SellStockFonds(stockFonds.Name, long.Parse(ins.Value.text));
                                    })
                                    .AddOption(Constant.LocStr.Cancel)
                                    .Show();
        }
        #endregion
    }
}
