namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 专业
    /// A major a university teaches: its ID and name, how many years it takes and whether it is an art major (open
    /// only to students who sat an art exam).
    /// </summary>
    public class Major
    {
        public int ID;

        public string Name;

        public int Years;

        public bool IsArtMajor;
    }
}
