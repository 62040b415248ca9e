using System.Collections.Generic;
using CatLib;
using Newtonsoft.Json;
using SecondLife.Game.LifeSick;
using Wingjoy.Framework.Runtime;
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

        [JsonProperty("ExpertDoctors")]
        private Dictionary<EnumHospitalDepartment, List<string>> m_ExpertDoctors = new Dictionary<EnumHospitalDepartment, List<string>>();

        [JsonProperty("FamousDoctors")]
        private Dictionary<EnumHospitalDepartment, List<string>> m_FamousDoctors = new Dictionary<EnumHospitalDepartment, List<string>>();

        /// <summary>Three different doctors of the hospital: "Dr." and a family name.</summary>
        public List<string> GetThreeRandomDoctorName()
        {
            var lastNames = new List<string>(m_LastNames);
            var doctors = new List<string>();
            var random = App.Make<IFixedRandom>();
            while (doctors.Count < 3 && lastNames.Count > 0)
            {
                int index = random.Range(0, lastNames.Count);
                doctors.Add(string.Format(CoreMain.Loc.GS("[NameDatabase.DoctorFormat]"), lastNames[index]));
                lastNames.RemoveAt(index);
            }
            return doctors;
        }

        /// <summary>An expert of the department.</summary>
        public string GetRandomExpertDoctor(EnumHospitalDepartment department)
        {
            return Draw(m_ExpertDoctors[department]);
        }

        /// <summary>A famous doctor of the department.</summary>
        public string GetRandomFamousDoctor(EnumHospitalDepartment department)
        {
            return Draw(m_FamousDoctors[department]);
        }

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

        /// <summary>A family name and a given name of the gender.</summary>
        public string GetRandomFullNameWithGender(EnumGender gender)
        {
            return GetRandomLastName() + (gender == EnumGender.Male ? GetRandomMaleName() : GetRandomFemaleName());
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
