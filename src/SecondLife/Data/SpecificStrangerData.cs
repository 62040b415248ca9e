namespace SecondLife.Data
{
    /// <summary>
    /// 具体陌生人
    /// A stranger met this year (at the park, the matchmaking corner, the cinema …): their own GUID, age, how much
    /// they like the self player's kind of people, their family's wealth (0 poor to 3 rich), the pet they bring
    /// along and the data they join the life with.
    /// </summary>
    public class SpecificStrangerData
    {
        public string GUID;

        public int Age;

        public int LikePercent;

        public int FamilyCondition;

        public LifePlayer.PetData CarryPet;

        public StrangerData data;

        public string GetFullName()
        {
            return data.LastName + data.FirstName;
        }
    }
}
