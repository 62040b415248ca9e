namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 年度可租地块
    /// A plot the town offers for rent this year.
    /// </summary>
    public class FarmLandYearsData
    {
        public string GUID;

        public string Name;

        public string ModuleName;

        public EnumFarmlandType FarmlandType;

        public int Acres;

        public int Fertile;

        public int ThisYearRent;
    }
}
