namespace SecondLife.Game.LifeTask
{
    /// <summary>
    /// 商场功能
    /// Which shop or deed of the market a task counts (the argument of AchivementTaskCenter.TaskCheck).
    /// </summary>
    public enum EnumMarketFunction
    {
        Buy,
        BuyItem,
        KindOfBuy,
        Store,
        Snack,
        Fun_Lucky_Shop,
    }
}
