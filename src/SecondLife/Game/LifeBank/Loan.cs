using System;
using Newtonsoft.Json;

namespace SecondLife.Game.LifeBank
{
    /// <summary>
    /// 贷款
    /// A loan of the player: what it was taken for (Description, and the asset it bought, if any), the term in
    /// years (LoanYear), the years run (Years), the yearly rate in percent, and what is owed in all: the money lent
    /// and the simple interest of the whole term. It is paid back in equal yearly parts at each turn of the year.
    /// </summary>
    public class Loan
    {
        [JsonProperty]
        public string Description { get; private set; }

        [JsonProperty]
        public string AssetGUID { get; private set; }

        [JsonProperty]
        public int LoanYear { get; private set; }

        [JsonProperty]
        public int Years { get; internal set; }

        [JsonProperty]
        public float LoanRate { get; private set; }

        [JsonProperty]
        public long TotalLoanMoney { get; private set; }

        [JsonProperty]
        public long PaidMoney { get; internal set; }

        /// <summary>What is still owed.</summary>
        public long Value => TotalLoanMoney - PaidMoney;

        /// <summary>The part due at the end of this year: an equal share of the total, all that is owed once the term has run.</summary>
        public long LoanMoneyThisYear => Years >= LoanYear - 1 ? Value : Math.Min(Value, (long)Math.Ceiling((double)TotalLoanMoney / LoanYear));

        [JsonConstructor]
        private Loan()
        {
        }

        internal Loan(string description, string assetGuid, long money, int years, float loanRate)
        {
            Description = description;
            AssetGUID = assetGuid;
            LoanYear = years;
            LoanRate = loanRate;
            TotalLoanMoney = money + (long)Math.Round(money * loanRate / 100 * years);
        }
    }
}
