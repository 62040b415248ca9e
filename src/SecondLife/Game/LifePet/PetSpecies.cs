using System.Collections.Generic;

namespace SecondLife.Game.LifePet
{
    /// <summary>
    /// 宠物物种配置
    /// A species of the pet table: its breeds, the names its young are given and the age it can breed from.
    /// </summary>
    public class PetSpecies
    {
        public string GUID;

        public string Name;

        public int CanBreedingAge;

        public List<string> SpeciesNameLibrary = new List<string>();

        public List<PetBreed> PetBreeds = new List<PetBreed>();

        /// <summary>What the owners of the species like to chat about.</summary>
        public List<PetChatTopic> ChatTopics = new List<PetChatTopic>();
    }
}
