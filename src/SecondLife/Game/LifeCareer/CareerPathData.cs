using Newtonsoft.Json;

namespace SecondLife.Game.LifeCareer
{
    /// <summary>
    /// 职业路径
    /// A player's way through work: the job held now (null for none).
    /// </summary>
    public class CareerPathData
    {
        [JsonProperty]
        public JobData CurrentJobData { get; internal set; }
    }
}
