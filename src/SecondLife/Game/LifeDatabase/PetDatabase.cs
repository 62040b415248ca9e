using System.Collections.Generic;
using System.Linq;
using CatLib;
using SecondLife.Data;
using SecondLife.Game.LifePet;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 宠物表
    /// The species of pets and their breeds (Data/PetDatabase.json).
    /// </summary>
    public class PetDatabase
    {
        public List<PetSpecies> Tables = new List<PetSpecies>();

        public PetSpecies FindSpecies(string speciesId)
        {
            return Tables.Find(o => o.GUID == speciesId);
        }

        public PetBreed FindPetBreed(string speciesId, string breedId)
        {
            return FindSpecies(speciesId)?.PetBreeds.Find(o => o.GUID == breedId);
        }

        /// <summary>
        /// The answers of a chat about the pet, drawn from its species' topics: the right one put among the wrong
        /// ones at random, and its index.
        /// </summary>
        public KeyValuePair<List<string>, int> GetRandomChatList(LifePlayer.PetData pet)
        {
            var random = App.Make<IFixedRandom>();
            var topic = FindSpecies(pet.SpeciesId).ChatTopics.GetRandomElement(random);
            var answers = topic.WrongAnswers.ConvertAll(o => string.Format(o, pet.Name));
            int right = random.Range(0, answers.Count + 1);
            answers.Insert(right, string.Format(topic.RightAnswer, pet.Name));
            return new KeyValuePair<List<string>, int>(answers, right);
        }

        /// <summary>The names of the species and of the breed.</summary>
        public (string, string) GetSpeciesBreedName(string speciesId, string breedId)
        {
            return (FindSpecies(speciesId)?.Name, FindPetBreed(speciesId, breedId)?.Name);
        }

        /// <summary>This year's price of sterilizing each breed, by the breed's GUID.</summary>
        public Dictionary<string, int> GetSterilizePrice()
        {
            return Tables.SelectMany(o => o.PetBreeds).ToDictionary(o => o.GUID, o => o.SterilizePriceRange.RandomInRange(true));
        }
    }
}
