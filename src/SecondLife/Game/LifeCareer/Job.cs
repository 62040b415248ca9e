using SecondLife.Data;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 职位
    /// A job of a career: its rank in the career (Id), its name and icon, the major it asks for (none for any), the
    /// least IQ and EQ it takes, the yearly salary it pays, and the comprehension (职业领悟) and years in the job
    /// that a promotion from it asks.
    /// </summary>
    public class Job
    {
        public int Id;

        public string Name;

        public string Major;

        public AssetReferenceSprite Icon;

        public int NeedIQ;

        public int NeedEQ;

        public Vector2Int SalaryRange;

        /// <summary>The comprehension of the career this job asks before a promotion: full comprehension of the job.</summary>
        public int Comprehension;

        /// <summary>The years in this job before a promotion.</summary>
        public int NeedWorkYears;

        /// <summary>True when the player has the IQ, EQ and major that the job asks.</summary>
        public static bool IsJobRequirementReached(LifePlayer player, Job job, Career career)
        {
            return player.IQ.Value >= job.NeedIQ && player.EQ.Value >= job.NeedEQ
                && (string.IsNullOrEmpty(job.Major) || job.Major == player.MajorName);
        }
    }
}
