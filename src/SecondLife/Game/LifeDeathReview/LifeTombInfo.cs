using System.Collections.Generic;
using Newtonsoft.Json;
using SecondLife.Data;
using SecondLife.Game.LifeFacial;

namespace SecondLife.Game.LifeDeathReview
{
    /// <summary>
    /// 墓碑信息
    /// The record of a finished life that its tombstone shows and the leaderboards keep: the name on the boards, the
    /// self player's name, age, cash, native place, children, mood and virtue, a summary, the trophies won, the looks
    /// and clothes of the photo, the tombstone style, and whether it went to the server.
    /// </summary>
    public class LifeTombInfo
    {
        /// <summary>The life's record of years (age, line), as the tombstone's life record lists it: the life in play's.</summary>
        [JsonIgnore]
        public static List<KeyValuePair<int, string>> StaticHistoryRecord => Life.CurrentLife?.GetHistoryRecords() ?? new List<KeyValuePair<int, string>>();

        /// <summary>The name the record stands under on the leaderboards (the self player's name until one is chosen).</summary>
        public string SaveName;

        public string Name;

        public int Age;

        public long Money;

        public string NativePlace;

        public List<string> ChildrenName = new List<string>();

        public int Mood;

        public int Virtue;

        public string LifeSummary;

        public List<string> TrophyGuids = new List<string>();

        public LifeAvatar Avatar;

        public LifePlayer.ClothData Cloth;

        /// <summary>The tombstone style the life was laid to rest under (TombstoneTypeDataBase).</summary>
        public int TombstoneIdx;

        public bool RecordUploaded;
    }
}
