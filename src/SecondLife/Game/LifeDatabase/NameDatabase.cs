using System.Collections.Generic;
using CatLib;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 姓名表
    /// Family names and given names for men and women (Data/NameDatabase.json), drawn with the game's random.
    /// </summary>
    public class NameDatabase
    {
        [JsonProperty("LastNames")]
        private List<string> m_LastNames = new List<string>();

        [JsonProperty("MaleNames")]
        private List<string> m_MaleNames = new List<string>();

        [JsonProperty("FemaleNames")]
        private List<string> m_FemaleNames = new List<string>();

        public string GetRandomLastName()
        {
            return Draw(m_LastNames);
        }

        public string GetRandomMaleName()
        {
            return Draw(m_MaleNames);
        }

        public string GetRandomFemaleName()
        {
            return Draw(m_FemaleNames);
        }

        /// <summary>count different given names of children of the gender.</summary>
        public List<string> GetRandomChildNames(EnumGender gender, int count)
        {
            return (gender == EnumGender.Male ? m_MaleNames : m_FemaleNames).GetRandomSpecificNumElement(count);
        }

        private static string Draw(List<string> names)
        {
            return names[App.Make<IFixedRandom>().Range(0, names.Count)];
        }
    }
}
