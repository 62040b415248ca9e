using SecondLife.Game.LifeCareer;

namespace SecondLife.Game.LifeDatabase
{
    /// <summary>
    /// 招聘信息
    /// A job offered at the talent market: the career and job, the company offering it, the salary and whether the
    /// company is one of the city's big ones.
    /// </summary>
    public class FindJobInfo
    {
        public Career Career { get; }

        public Job Job { get; }

        public string Company { get; }

        public long Salary { get; }

        public bool IsBigCompany { get; }

        public FindJobInfo(Career career, Job job, string company, long salary, bool isBigCompany)
        {
            Career = career;
            Job = job;
            Company = company;
            Salary = salary;
            IsBigCompany = isBigCompany;
        }
    }
}
