namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 明星订单
    /// A work or commercial order a star may take: its name, kind (a work order's JobOrder, or a commercial one),
    /// the pay and the heat it brings, and the least heat a star needs to be offered it.
    /// </summary>
    public class StarOrder
    {
        public string Name;

        public bool IsCommercial;

        public EnumJobOrder JobOrder;

        public EnumCommercialOrder CommercialOrder;

        /// <summary>An order of a television show (drawn at the television cell).</summary>
        public bool IsTelevision;

        public long Pay;

        public int Heat;

        public int MinHeat;
    }
}
