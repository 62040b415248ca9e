using System;
using System.Collections.Generic;
using CatLib;
using Newtonsoft.Json;
using SecondLife.Evnets;
using SecondLife.Game.LifeBank;
using SecondLife.Game.LifeDialog;
using Wingjoy.Framework.Runtime;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;

namespace SecondLife.Data
{
    /// <summary>
    /// 银行账户
    /// The self player's bank account; its balance earns the life's deposit rate each year. It lends too: at most
    /// two loans at a time, one application a year, each within the player's credit, paid back at each turn of the
    /// year from the cash and then the balance.
    /// </summary>
    public class LifeBank
    {
        /// <summary>The behaviour of the year that a loan was applied for.</summary>
        public const string ApplyLoanBehavior = "ApplyLoan";

        private const int MaxLoans = 2;

        /// <summary>The credit of a player with nothing: a loan up to it is granted, and up to ten times the cash and savings above it.</summary>
        private const long MinCredit = 50000;

        private const int CreditTimes = 10;

        /// <summary>The balance.</summary>
        [JsonProperty]
        public long Money { get; internal set; }

        /// <summary>The loans not yet paid back, oldest first.</summary>
        [JsonProperty]
        public List<Loan> Loans { get; private set; } = new List<Loan>();

        /// <summary>The yearly rate in percent of a loan of this many years.</summary>
        private static float LoanRate(int years)
        {
            return years <= 1 ? 4.35f : years <= 5 ? 4.75f : 4.9f;
        }

        /// <summary>
        /// Applies for a loan of money for years, paid out to the self player's cash; counts as this year's
        /// application. Refused (false) with two loans running, or beyond the player's credit.
        /// </summary>
        public bool Loan(string description, long money, int years)
        {
            var player = LifePlayer.SelfPlayer;
            if (!Grant(description, null, money, years, LoanRate(years)))
            {
                return false;
            }
            player.Money.Value += money;
            SaveLoanEvent(player, description, money);
            return true;
        }

        /// <summary>
        /// Lends money for years to pay for the asset of the GUID (nothing is paid out; without interest when
        /// interestFree); counts as this year's application. Refused (false) as Loan is.
        /// </summary>
        public bool AssetLoan(string description, string assetGuid, long money, int years, bool interestFree)
        {
            if (!Grant(description, assetGuid, money, years, interestFree ? 0 : LoanRate(years)))
            {
                return false;
            }
            SaveLoanEvent(LifePlayer.SelfPlayer, description, 0);
            return true;
        }

        /// <summary>
        /// Counts this year's application and adds the loan unless two run or it is beyond the player's credit (the
        /// player is told of a refusal).
        /// </summary>
        private bool Grant(string description, string assetGuid, long money, int years, float rate)
        {
            var player = LifePlayer.SelfPlayer;
            Life.CurrentLife.TriggerBehavior(ApplyLoanBehavior);
            long credit = Math.Max(MinCredit, (player.Money.Value + Money) * CreditTimes);
            if (Loans.Count >= MaxLoans || money <= 0 || years <= 0 || money > credit)
            {
                DialogFactory.Dialog().SetTitle(CoreMain.Loc.GS("[ActivityPanelLogic.Bank.ToLoan]"))
                    .AddText(CoreMain.Loc.GS("[Bank.LoanRefused]")).Show();
                return false;
            }
            Loans.Add(new Loan(description, assetGuid, money, years, rate));
            return true;
        }

        /// <summary>Pays back the whole of the loan that is value owed from the cash, then the balance; false when there is none such or both are short.</summary>
        public bool PrepaymentLoan(string description, long value, string assetGuid)
        {
            var player = LifePlayer.SelfPlayer;
            var loan = Loans.Find(o => o.Description == description && o.AssetGUID == assetGuid && o.Value == value);
            if (loan == null || player.Money.Value + Money < value)
            {
                return false;
            }
            long fromCash = Math.Min(value, Math.Max(0, player.Money.Value));
            player.Money.Value -= fromCash;
            Money -= value - fromCash;
            Loans.Remove(loan);
            SaveLoanEvent(player, description, -value);
            return true;
        }

        /// <summary>
        /// Moves money into (positive) or out of (negative) the balance; withCash takes it from or gives it to the
        /// self player's cash, otherwise it is paid by card or into the account. The caller saves the transfer.
        /// </summary>
        public void MoneyInOut(long money, bool withCash)
        {
            Money += money;
            if (withCash)
            {
                LifePlayer.SelfPlayer.Money.Value -= money;
            }
        }

        /// <summary>The turn of the year: each loan's part of the year is paid from the cash, then the balance, as far as they go.</summary>
        internal void NextYear(LifePlayer player)
        {
            foreach (var loan in Loans.ToArray())
            {
                long fromCash = Math.Min(loan.LoanMoneyThisYear, Math.Max(0, player.Money.Value));
                long fromBank = Math.Min(loan.LoanMoneyThisYear - fromCash, Money);
                player.Money.Value -= fromCash;
                Money -= fromBank;
                loan.PaidMoney += fromCash + fromBank;
                loan.Years++;
                if (loan.Value == 0)
                {
                    Loans.Remove(loan);
                }
            }
        }

        private static void SaveLoanEvent(LifePlayer player, string description, long money)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventLoan>(player.ID);
            ev.FillData(description, money);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }
    }
}
