using System.Collections.Generic;

namespace SecondLife.Game.LifeInPrison
{
    /// <summary>
    /// 服刑数据
    /// A prisoner's state: the prisoner's number, the crime, the term and the years left, the prison points, the
    /// cell, whether a call was granted this year, and the sentences served before.
    /// </summary>
    public class InPrisonData
    {
        public string CriminalNumber;

        /// <summary>The crime.</summary>
        public string Name;

        public int Prisonterm;

        public int CurPrisonterm;

        public int Score;

        public string CellName;

        /// <summary>A call out of the prison was granted and is being made.</summary>
        public bool IsPrisonCall;

        public List<InPrisonRecord> InPrisonRecords = new List<InPrisonRecord>();

        /// <summary>A sentence: the crime, the term, and the age the prisoner went in.</summary>
        public class InPrisonRecord
        {
            public string Name;

            public int Prisonterm;

            public int Age;
        }
    }
}
