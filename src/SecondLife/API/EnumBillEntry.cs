namespace SecondLife.API
{
    /// <summary>
    /// 账单条目
    /// What a line of the year's bill is for; its text is "[EnumBillEntry.Name]" in the localization table.
    /// </summary>
    public enum EnumBillEntry
    {
        Restaurant,
        Recharge,
        Shopping,
        CoffeeShopConsumption,
        BuyExhibitionTicket,
        SuperBrain,
        WatchMovie,
        CareerProjectBonus,
        Phone,
        TravelMoneyBill,

        /// <summary>The year's salary.</summary>
        Salary,

        GameCard,
        Lottery,

        Wedding,

        GiveMoney,

        FamilyTrain,
        Hospital,
        Gym,
        Donation,
        BuyAsset,
        SellAsset,
        SellItem,
    }
}
