using System.Collections.Generic;

namespace SecondLife.Data
{
    /// <summary>
    /// 学校经历
    /// A school a player went to: its name and stage, the university's GUID and the major (university only), and the
    /// scores of the exam that ended it (the middle exam's five, the high exam's four).
    /// </summary>
    public class SchoolRecord
    {
        public string Name;

        public SchoolStage Stage;

        public string UniversityGuid;

        public int MajorID;

        public string MajorName;

        public List<int> Scores = new List<int>();
    }
}
