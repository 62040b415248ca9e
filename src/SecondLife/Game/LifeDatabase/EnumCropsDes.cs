namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 作物描述
    /// A line that FarmingSeriesDatabase.GetCropsDes writes about a crop; several panels name one line differently
    /// (the price: Price, OriginalPrice, Sell; the yield: Yield, Output, Production …), and those give the same line.
    /// </summary>
    public enum EnumCropsDes
    {
        Price,
        OriginalPrice,
        Sell,
        Rate,
        Yield,
        Output,
        Production,
        Time,
        Age,
        Quality,
        PrimeVlue,
        Season,
        ImportClimate,
        ImportSoil,
        FarmingLand,
        Fertility,
        Separatable,
        SeedAndHarvest,
        SeedsNotHarvest,
    }
}
