using System.Collections.Generic;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 学业描述
    /// The texts of school life: what is said to a pupil who asks to quit school ({0} is the family member who answers)
    /// and to a university student, and the story lines of each campus event, by its name.
    /// </summary>
    public class StudyDescription
    {
        public List<string> QuitDescription = new List<string>();

        public List<string> QuitUniversity = new List<string>();

        public Dictionary<string, List<string>> UniversityActivityDescriptions = new Dictionary<string, List<string>>();
    }
}
