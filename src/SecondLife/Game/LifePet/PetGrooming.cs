using System.Collections.Generic;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物美容
    /// The grooming a shop offers the pets of some species: its projects.
    /// </summary>
    public class PetGrooming
    {
        public string GUID;

        public string Name;

        public List<string> SuitableSpecies = new List<string>();

        public List<PetGroomingProject> PetGroomingProjects = new List<PetGroomingProject>();
    }
}
