/*
 * Drives the bank through a GamePlayer in two ways. UI tests enter a new life with PlayerSteps,
 * then issue "click", "type" and "wait" commands by scene path and read back the shown text. Rule
 * tests start with entrance: false and call Life, LifeBank and the message bus directly. The state
 * being checked lives in static singletons (LifePlayer.SelfPlayer, Life.CurrentLife), so every
 * test starts a new game before it reads them. Sending CommandNextYear is what makes loans take
 * their yearly part and funds earn. The save test serialises the life, starts again on the same
 * directory and compares the JSON.
 */
using System;
using System.IO;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using HotFixPlayer;
using HotFixUIForm;
using SecondLife.API;
using SecondLife.CatlibBridge;
using SecondLife.Commands;
using SecondLife.Data;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeBank;
using SecondLife.Helper;
using Newtonsoft.Json;
using UnityEngine;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using WingjoyEventSource.Runtime.API;
using XCharts;
using Xunit;

namespace HotFix.Tests
{
    /// <summary>
    /// The bank, played from its lobby: savings, loans, the market overview, stocks and funds; and the rules they
    /// rest on (credit, the yearly repayment, the market's year, the save).
    /// </summary>
    public class BankTests
    {
        /// <summary>
        /// The lobby holds several clones of the same button name; a suffix "#n" picks the n-th
        /// one, and the first has no suffix (see the row suffix built in the stock test). Here "#2"
        /// opens loans and "#3" the market overview.
        /// </summary>
        private const string Lobby = "GeneralActivityUIForm#2/Root/Scroll/Viewport/Content/";

        private const string Loans = "BankLoanPanel/Root/Scroll/";

        private const string Market = "GeneralStockAndFondsForm/";

        /// <summary>
        /// A field initialiser, so xUnit's new instance per test gives each test its own directory
        /// under the temp path for NewLife and the save round trip.
        /// </summary>
        private readonly string m_SaveDir = Path.Combine(Path.GetTempPath(), "hotfix-tests-" + Guid.NewGuid());

        private GamePlayer m_Player;

        /// <summary>From the start: a life of three with cash, born in a city (village=true: in a village), in the bank's lobby.</summary>
        private void EnterBank(long cash, bool village = false)
        {
            // The predicate parses as (CurrentCityLevel == Village) == village. For example, a
            // city birth with village=false gives false == false, which is true, so that life is
            // accepted.
            m_Player = PlayerSteps.EnterNewLife(3, cash, p => p.CurrentCityLevel == EnumCityLevel.Village == village);
            m_Player.GoTo("银行");
        }

        /// <summary>A rule test's game: a new life with cash, no screens.</summary>
        private void NewLife(long cash)
        {
            // The message bus, LifePlayer.SelfPlayer and Life.CurrentLife are used only after
            // Start, and MoneyModifyEvent only after the new life exists, so these three steps
            // keep this order.
            m_Player = GamePlayer.Start(m_SaveDir, entrance: false);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            LifePlayer.SelfPlayer.MoneyModifyEvent(cash);
        }

        /// <summary>The next year while the screens are up: the dialogs it brings (an illness …) are closed.</summary>
        private void NextYear()
        {
            // Used only while screens are up; the dialogs the year opens would otherwise cover the
            // paths that later clicks use.
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            m_Player.CloseDialogs();
        }

        /// <summary>
        /// Read again on every use, so it follows whichever life was created last.
        /// </summary>
        private static long Cash => LifePlayer.SelfPlayer.Money.Value;

        private static LifeBank Bank => Life.CurrentLife.PlayerBank;

        [Fact]
        public void TheLobbyOpensSavingsAndItsCityCheckShutsWealthManagementInAVillage()
        {
            EnterBank(0, true);
            // The first lobby button is savings. The third one, wealth management, is reported
            // "not interactable" by Click, which returns that text rather than throwing.
            Assert.Equal(CoreMain.Loc.GS("[BankChooseServicesPanel.Ersparnisse]"), m_Player.Shown(Lobby + "GenericButton(Clone)"));
            Assert.Equal("not interactable: " + Lobby + "GenericButton(Clone)#3", m_Player.Click(Lobby + "GenericButton(Clone)#3"));

            m_Player.Run("click " + Lobby + "GenericButton(Clone)", "wait 1");

            Assert.True(CoreHotFix.UI.Has<BankPanel>());
            // Shown gives null for a path that is no longer on screen, so the lobby is gone once
            // BankPanel is open.
            Assert.Null(m_Player.Shown(Lobby + "GenericButton(Clone)"));
            Assert.Equal(CoreMain.Loc.GS("[BankPanelLogic.Ersparnisse]"), m_Player.Shown("BankPanel/Root/Title/TitleLabel"));
        }

        [Fact]
        public void ADepositMovesCashIntoTheAccountAndADepositOfNothingIsRefused()
        {
            EnterBank(200000);
            // Confirming with no amount typed gives the SaveAbort text. The second try with 50000
            // moves 200000 cash to 150000 cash and 50000 savings.
            m_Player.Run("click " + Lobby + "GenericButton(Clone)", "wait 1", "click BankPanel/Root/Scroll/Viewport/Content/Save",
                "click Dialog/Options/Option0");
            Assert.Equal(CoreMain.Loc.GS("[BankPanelLogic.SaveAbort]"), m_Player.Shown("Dialog/Text0"));
            m_Player.Run("click Dialog/Close", "click BankPanel/Root/Scroll/Viewport/Content/Save",
                "type Dialog/CountControl0/Value 50000", "click Dialog/Options/Option0");

            Assert.Equal(150000, Cash);
            Assert.Equal(50000, Bank.Money);
            Assert.Equal("5万", m_Player.Shown("BankPanel/Root/Scroll/BankAccountInfo/AccountBalanceRoot/AccountBalanceNum"));
        }

        [Fact]
        public void AWithdrawalTakesNoMoreThanTheBalance()
        {
            EnterBank(200000);
            // Deposits 30000 directly, leaving 170000 cash. Typing 90000 is then capped by the
            // count control to the 30000 balance. Withdrawing it restores 200000 cash, and a later
            // withdrawal of 1 from the empty account returns false.
            Assert.True(Life.CurrentLife.Ersparnisse(30000));
            m_Player.Run("click " + Lobby + "GenericButton(Clone)", "wait 1", "click BankPanel/Root/Scroll/Viewport/Content/Withdraw",
                "type Dialog/CountControl0/Value 90000");
            Assert.Equal("30000", m_Player.Shown("Dialog/CountControl0/Value"));
            m_Player.Run("click Dialog/Options/Option0");

            Assert.Equal(200000, Cash);
            Assert.Equal(0, Bank.Money);
            Assert.False(Life.CurrentLife.Abheben(1));
        }

        [Fact]
        public void ALoanIsAppliedForWithTheTwoDropdownsAndPrepaidInFull()
        {
            EnterBank(10000);
            const string window = "BankLoanPanel/ApplyLoanWindow/Root/";
            // Dropdown item 2 gives 100000 and item 3 gives 5 years, as the asserts on cash and
            // LoanYear show. Confirm stays not interactable until both dropdowns are set.
            m_Player.Run("click " + Lobby + "GenericButton(Clone)#2", "wait 1", "click " + Loans + "Viewport/Content/ApplyLoan",
                "click " + window + "MidRoot/ChooseNumDropdown", "click " + window + "MidRoot/ChooseNumDropdown/DropdownList/Item2");
            Assert.StartsWith("not interactable", m_Player.Click(window + "ApplyLoanConfirm"));
            m_Player.Run("click " + window + "MidRoot/ChooseYearDropdown", "click " + window + "MidRoot/ChooseYearDropdown/DropdownList/Item3",
                "click " + window + "ApplyLoanConfirm", "click Dialog/Close");

            var loan = Assert.Single(Bank.Loans);
            Assert.Equal((100000, 5), (Cash - 10000, loan.LoanYear));
            Assert.Equal(loan.Value.MoneyFormat(), m_Player.Shown(Loans + "BankLoanInfo/LoanRoot/FirstLoan/LoanLeftNum"));
            // After this loan the apply button is disabled.
            Assert.StartsWith("not interactable", m_Player.Click(Loans + "Viewport/Content/ApplyLoan"));

            // Traced with cash 110000: depositing 109000 leaves 1000 cash; adding loan.Value -
            // 100000 brings cash to loan.Value - 99000. Prepaying takes all of that, then 99000
            // from the 109000 savings, leaving 0 cash and 10000 savings.
            Assert.True(Life.CurrentLife.Ersparnisse(Cash - 1000));
            LifePlayer.SelfPlayer.MoneyModifyEvent(loan.Value - 100000);
            m_Player.Run("click " + Loans + "Viewport/Content/Repay", "click BankLoanPanel/RepayLoanWindow/Root/Prepay", "click Dialog/Options/Option0");

            Assert.Empty(Bank.Loans);
            Assert.Equal((0, 10000), (Cash, Bank.Money));
            Assert.Null(m_Player.Shown("BankLoanPanel/RepayLoanWindow/Root/Prepay"));
        }

        [Fact]
        public void WithTwoLoansTheSecondIsChosenForRepayment()
        {
            EnterBank(100000);
            Assert.True(Bank.Loan(Credit, 50000, 5));
            // The year passes between the two loans. Selecting SecondLoan before Repay makes the
            // repay window show Loans[1]'s remaining value.
            NextYear();
            Assert.True(Bank.Loan(Credit, 300000, 10));
            m_Player.Run("click " + Lobby + "GenericButton(Clone)#2", "wait 1", "click " + Loans + "BankLoanInfo/LoanRoot/SecondLoan", "click " + Loans + "Viewport/Content/Repay");

            Assert.Equal(Bank.Loans[1].Value.MoneyFormat(), m_Player.Shown("BankLoanPanel/RepayLoanWindow/Root/MidRoot/LoanLeftNum"));
        }

        /// <summary>
        /// Loan type passed as the first argument of every Bank.Loan call.
        /// </summary>
        private static string Credit => Constant.LocStr.Credit;

        [Fact]
        public void CreditIsTenTimesCashAndSavingsAtLeastFiftyThousandWithTwoLoansAtMost()
        {
            NewLife(20000);
            // With 20000 cash, 300000 is refused, yet the apply-loan behaviour is still recorded
            // as triggered. The 200000 loan (ten times the cash) is granted, a second one of 50000
            // is too, and a third is refused, so the count stays at 2.
            Assert.False(Bank.Loan(Credit, 300000, 2));
            Assert.True(Life.CurrentLife.IsBehaviorTriggered(LifeBank.ApplyLoanBehavior));
            Assert.True(Bank.Loan(Credit, 200000, 2));
            Assert.True(Bank.Loan(Credit, 50000, 1));
            Assert.False(Bank.Loan(Credit, 50000, 1));
            Assert.Equal(2, Bank.Loans.Count);
        }

        [Fact]
        public void EachYearALoanTakesItsPartFromCashThenSavingsAndTheLastYearTheRest()
        {
            NewLife(10000);
            Assert.True(Bank.Loan(Credit, 100000, 2));
            var loan = Bank.Loans[0];
            // For 100000 over 2 years the asserted total is 109500, and half of it, 54750, is due
            // in the first year.
            Assert.Equal((109500L, 54750L), (loan.TotalLoanMoney, loan.LoanMoneyThisYear));
            LifePlayer.SelfPlayer.MoneyModifyEvent(-80000);
            Assert.True(Life.CurrentLife.Ersparnisse(10000));
            // Savings grow by the deposit rate when the year turns. That happens before the
            // repayment, since the asserted PaidMoney includes the interest.
            long savings = 10000 + (long)Math.Round(10000 * Life.CurrentLife.DepositRate);

            App.Make<IMessageBus>().SendCommand(new CommandNextYear());

            // Traced: 110000 - 80000 - 10000 leaves 20000 cash and 10000 savings. Both are below
            // the 54750 due, so the loan takes all the cash, then all the savings with interest.
            Assert.Equal((0L, 0L, 20000 + savings), (Cash, Bank.Money, loan.PaidMoney));
            // In the last year the whole remaining value is due. When the next year turns the loan
            // is removed and its rest is taken from the 100000 added.
            Assert.Equal(loan.Value, loan.LoanMoneyThisYear);
            long rest = loan.Value;
            LifePlayer.SelfPlayer.MoneyModifyEvent(100000);
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            Assert.Empty(Bank.Loans);
            Assert.Equal(100000 - rest, Cash);
        }

        [Fact]
        public void TheOverviewChartsTheMarketIndexOfTheLastYears()
        {
            EnterBank(0);
            m_Player.Run("click " + Lobby + "GenericButton(Clone)#3", "wait 1");

            var index = Life.CurrentLife.GetStockMarketTotalData();
            // The chart's first series holds the market index per year, matching
            // GetStockMarketTotalData value for value. NowPrice shows the last value with two
            // decimals.
            var chart = GameObject.Find("UIRoot").transform.Find("BankFinancialPanel/Root/Scroll/ChartRoot/LineChart").GetComponent<LineChart>();
            Assert.Equal(index, chart.series.GetSerie(0).data.Select(d => (float)d.data[1]));
            Assert.Equal(index[index.Count - 1].ToString("0.00"), m_Player.Shown("BankFinancialPanel/Root/Scroll/ChartRoot/ChangedPriceBg/NowPrice"));
            Assert.Equal(index, Life.CurrentLife.GetTriggerBehaviorUserData("GetAllStockPercentData"));
        }

        [Fact]
        public void StocksAreBoughtWithinTheCashAndSoldLessTheFee()
        {
            EnterBank(100000);
            m_Player.Run("click " + Lobby + "GenericButton(Clone)#3", "wait 1", "click BankFinancialPanel/Root/Scroll/Viewport/Content/StockMarket", "wait 1");
            // A stock with no suspension years left can be traded. Its list row follows the order
            // of StockMarketDetail.Values, so index 0 maps to the bare clone name and index k to
            // "#k+1".
            var stock = Life.CurrentLife.StockMarketDetail.Values.First(s => s.RemainingStopTransactionTimes == 0);
            string item = Market + "Root/Scroll/Viewport/Content/StockFondsItem(Clone)";
            int row = Life.CurrentLife.StockMarketDetail.Values.ToList().IndexOf(stock);
            m_Player.Run("click " + item + (row == 0 ? "" : "#" + (row + 1)), "click " + Market + "DetaliWindow/Root/BtnRoot/Buy",
                "type Dialog/CountControl0/Value 99999999");
            // The typed count is capped at what the cash buys. For example, a price of 37.5 gives
            // floor(100000 / 37.5) = 2666.
            int most = (int)Math.Floor(100000 / stock.CurrentPrice);
            Assert.Equal(most.ToString(), m_Player.Shown("Dialog/CountControl0/Value"));
            m_Player.Run("type Dialog/CountControl0/Value 100", "click Dialog/Options/Option0", "click Dialog/Close");

            // Cost and proceeds are truncated to whole money. The sale fee is proceeds / 1000 in
            // integer division, so a sale of 3750 pays a fee of 3.
            long cost = (long)(100 * stock.CurrentPrice);
            Assert.Equal(100000 - cost, Cash);
            Assert.Equal(100, Life.CurrentLife.HoldStockDetail[stock.Name].HoldNumber);
            // The row text starts with the stock's name, two spaces, then the held count.
            Assert.StartsWith(stock.Name + "  100", m_Player.Shown(item));

            m_Player.Run("click " + item, "click " + Market + "DetaliWindow/Root/BtnRoot/Sell", "type Dialog/CountControl0/Value 100", "click Dialog/Options/Option0");
            long sold = (long)(100 * stock.CurrentPrice);
            Assert.Equal(100000 - cost + sold - sold / 1000, Cash);
            Assert.False(Life.CurrentLife.HoldStockDetail.ContainsKey(stock.Name));
        }

        [Fact]
        public void FundsAreBoughtLessTheFeeSoldByMoneyAndEarnWithTheYear()
        {
            EnterBank(200000);
            m_Player.Run("click " + Lobby + "GenericButton(Clone)#3", "wait 1", "click BankFinancialPanel/Root/Scroll/Viewport/Content/FundMarket", "wait 1",
                "click " + Market + "Root/Scroll/Viewport/Content/StockFondsItem(Clone)", "click " + Market + "DetaliWindow/Root/BtnRoot/Buy",
                "type Dialog/CountControl0/Value 100000", "click Dialog/Options/Option0", "click Dialog/Close");
            var fund = Life.CurrentLife.FondsMarketDetail.Values.First();
            var hold = Life.CurrentLife.HoldFundsDetail[fund.Name];
            // Buying 100000 of the first fund holds 99900: 100 is kept as the fee. Selling is
            // typed as an amount of money, so 40000 returns exactly 40000 to cash.
            Assert.Equal((100000L, 99900L), (Cash, hold.HoldMoney));
            Assert.Equal("99900.00", m_Player.Shown(Market + "Root/Scroll/FundTotalInfo/TotalNum"));

            m_Player.Run("click " + Market + "Root/Scroll/Viewport/Content/StockFondsItem(Clone)", "click " + Market + "DetaliWindow/Root/BtnRoot/Sell",
                "type Dialog/CountControl0/Value 40000", "click Dialog/Options/Option0");
            Assert.Equal((140000L, 59900L), (Cash, hold.HoldMoney));

            NextYear();
            // The fund's last Datas entry is the year's rate. For example, 0.05 gives round(59900
            // × 0.05) = 2995, which is added to the holding, FondsYear and TotalEarn.
            long gain = (long)Math.Round(59900 * (double)fund.Datas[fund.Datas.Count - 1]);
            Assert.Equal((59900 + gain, gain, gain), (hold.HoldMoney, hold.FondsYear, Life.CurrentLife.TotalEarn));
        }

        [Fact]
        public void ASuspendedStockCantBeTradedForTwoYearsAndKeepsItsPrice()
        {
            NewLife(100000);
            var market = Life.CurrentLife.StockMarketDetail.Values;
            StockInfo stock;
            // Years are advanced until some stock shows 2 suspension years remaining. That stock
            // was suspended by the last turn of the year.
            do
            {
                App.Make<IMessageBus>().SendCommand(new CommandNextYear());
                stock = market.FirstOrDefault(s => s.RemainingStopTransactionTimes == 2);
            }
            while (stock == null);
            float price = stock.CurrentPrice;

            Assert.Equal(StockInfo.StockState.Suspension, stock.CurrentStockState);
            // While it is suspended, BuyStock returns 2. One year later CheckStockState gives 1
            // and the price is unchanged. After the second year the stock is Normal again, and
            // buying one at its price returns 0.
            Assert.Equal(2, Life.BuyStock(Life.CurrentLife, stock.Name, 1, 1000));
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            Assert.Equal((1, price), (Life.CurrentLife.CheckStockState(stock.Name), stock.CurrentPrice));
            App.Make<IMessageBus>().SendCommand(new CommandNextYear());
            Assert.Equal(StockInfo.StockState.Normal, stock.CurrentStockState);
            Assert.Equal(0, Life.BuyStock(Life.CurrentLife, stock.Name, 1, (long)stock.CurrentPrice));
            // Asking for 2 shares with only 1 money and false as the last argument gives
            // StockMarket.NotTraded.
            Assert.Equal(StockMarket.NotTraded, Life.BuyStock(Life.CurrentLife, stock.Name, 2, 1, false));
        }

        [Fact]
        public void SavingsLoansStocksAndFundsComeBackInTheNextStart()
        {
            NewLife(500000);
            Assert.True(Life.CurrentLife.Ersparnisse(100000));
            Assert.True(Bank.Loan(Credit, 300000, 5));
            var stock = Life.CurrentLife.StockMarketDetail.Values.First(s => s.RemainingStopTransactionTimes == 0);
            Assert.Equal(0, Life.BuyStock(Life.CurrentLife, stock.Name, 10, (long)(10 * stock.CurrentPrice)));
            Life.BuyFunds(Life.CurrentLife, "成长混合", 20000);
            // The JSON of the whole life is taken after savings, a loan, a stock and a fund are
            // set up, to compare against the restarted game.
            string saved = JsonConvert.SerializeObject(Life.CurrentLife);

            GamePlayer.Start(m_SaveDir, entrance: false);
            // InitSystems returns a UniTask. The short Wait lets the player loop run it to
            // completion before its status is checked.
            var init = App.Make<Main>().InitSystems();
            m_Player.Wait(0.1f);

            Assert.Equal(UniTaskStatus.Succeeded, init.Status);
            Assert.Equal(saved, JsonConvert.SerializeObject(Life.CurrentLife));
            Assert.Equal(100000, Bank.Money);
            Assert.Equal(10, Life.CurrentLife.HoldStockDetail[stock.Name].HoldNumber);
        }
    }
}
