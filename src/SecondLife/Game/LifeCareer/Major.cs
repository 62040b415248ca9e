using SecondLife.Game.LifeItem;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 专业
    /// A major a university teaches: its ID and name, how many years it takes, whether it is an art major (open
    /// only to students who sat an art exam), and its yearly tuition.
    /// </summary>
    public class Major
    {
        public int ID;

        public string Name;

        public int Years;

        public bool IsArtMajor;

        /// <summary>What a year of the major costs.</summary>
        public ItemPrice AnnualTuitionCost;
    }
}
