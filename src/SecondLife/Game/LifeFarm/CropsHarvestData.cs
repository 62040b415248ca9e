namespace SecondLife.Game.LifeFarm
{
    /// <summary>
    /// 作物收成
    /// A lot of harvested crop: its years since the harvest (Age), the units, the years it still keeps (TimeOut, which
    /// tells lots of one crop apart) and the factor its age puts on its price.
    /// </summary>
    public class CropsHarvestData
    {
        public string GUID;

        public string Name;

        public EnumCropsType CropsType;

        public int Age;

        public int HarvestCount;

        public int TimeOut;

        public float TimeCoefficient = 1;
    }
}
