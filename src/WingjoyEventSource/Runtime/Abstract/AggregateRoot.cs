using Newtonsoft.Json;

namespace WingjoyEventSource.Runtime.Abstract
{
    /// <summary>
    /// 聚合根
    /// An object of the world kept by the repository under its ID and saved with it (the life, each player).
    /// </summary>
    public abstract class AggregateRoot
    {
        /// <summary>The ID the repository gave it; unique in its world.</summary>
        [JsonProperty]
        public int ID { get; set; }
    }
}
