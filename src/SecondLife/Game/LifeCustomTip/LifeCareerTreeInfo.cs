using SecondLife.Data;

namespace SecondLife.Game.LifeCustomTip
{
    /// <summary>
    /// 职业晋升路线提示
    /// The self player's career as a ladder: each job from the lowest with its salary, the current one marked.
    /// </summary>
    public class LifeCareerTreeInfo : CustomTipBase
    {
        protected override void OnShow(object userData)
        {
            var path = LifePlayer.SelfPlayer.CareerPathData;
            var career = path.GetCareer();
            AddText("Title", career.Name);
            foreach (var job in career.Jobs)
            {
                string mark = job.Id == path.CurrentJobData.JobId ? "（当前）" : string.Empty;
                AddText("Job" + job.Id, string.Format("{0}{1}  年薪{2}~{3}元", job.Name, mark, job.SalaryRange.x, job.SalaryRange.y));
            }
        }
    }
}
