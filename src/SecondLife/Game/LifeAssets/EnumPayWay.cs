namespace SecondLife.Game.LifeAssets
{
    /// <summary>
    /// 付款方式
    /// How an asset is paid for: in cash, from the bank balance, by a loan, together with the lover, or from the family's means.
    /// </summary>
    public enum EnumPayWay
    {
        Cash,
        BankCard,
        Loan,
        JointPurchase,
        FamilyPropertyRight,
    }
}
