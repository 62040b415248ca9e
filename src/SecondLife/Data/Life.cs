using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CatLib;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Game.LifeStickers;
using UnityEngine;
using WingjoyEventSource.Runtime.Abstract;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Implement;

namespace SecondLife.Data
{
    /// <summary>
    /// 人生
    /// The one life being played: its self player, the years it has run, the behaviours triggered this year (each
    /// with a count and the data it left), its history and the self player's bank account. Kept by the repository
    /// and saved with the world.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class Life : AggregateRoot
    {
        /// <summary>Event names raised on the event dispatcher for the entrance to open a panel.</summary>
        public const string OpenBagPanel = "Life.OpenBagPanel";

        public const string OpenLotteryPanel = "Life.OpenLotteryPanel";

        public const string OpenRelationshipPanel = "Life.OpenRelationshipPanel";

        public const string PutTapSorce = "Life.PutTapSorce";

        public const string BackToMainPanel = "Life.BackToMainPanel";

        public const string SingTestBackToMain = "Life.SingTestBackToMain";

        public const string DanceTestBackToMain = "Life.DanceTestBackToMain";

        public const string SignRaceContractBackToMain = "Life.SignRaceContractBackToMain";

        /// <summary>The lowest and highest yearly deposit rate.</summary>
        private const double MinDepositRate = 0.01;

        private const double MaxDepositRate = 0.04;

        [JsonProperty]
        private Dictionary<string, Behavior> m_Behaviors = new Dictionary<string, Behavior>();

        [JsonProperty]
        private List<HistoryRecord> m_HistoryRecords = new List<HistoryRecord>();

        [JsonProperty]
        private List<HistoryRecord> m_NewHistoryRecords = new List<HistoryRecord>();

        /// <summary>The life in play; null before one is created or loaded.</summary>
        public static Life CurrentLife { get; set; }

        /// <summary>The ID of the self player.</summary>
        [JsonProperty]
        internal int PlayerID { get; set; }

        /// <summary>The years the life has run.</summary>
        [JsonProperty]
        internal int GameTime { get; set; }

        /// <summary>Which life of the save this is (周目): 1 for the first, one more for each new life.</summary>
        [JsonProperty]
        public int CurrentWeekOrder { get; internal set; }

        /// <summary>The self player's bank account.</summary>
        [JsonProperty]
        public LifeBank PlayerBank { get; private set; } = new LifeBank();

        /// <summary>The interest the bank pays this year, as a fraction of the balance.</summary>
        [JsonProperty]
        public double DepositRate { get; private set; }

        /// <summary>
        /// Takes up the life the store's current world holds: Life.CurrentLife and LifePlayer.SelfPlayer come from
        /// it (null when the world holds none).
        /// </summary>
        public static void Load()
        {
            var repository = (Repository)App.Make<IRepository>();
            repository.Load();
            CurrentLife = repository.GetAll<Life>().FirstOrDefault();
            LifePlayer.SelfPlayer = CurrentLife == null ? null : repository.Get<LifePlayer>(CurrentLife.PlayerID);
        }

        /// <summary>
        /// Records that the behaviour happened this year, keeping the data given (none keeps what it had) and, when
        /// addCount, counting it once more. It holds until the next year or ClearTirggerBehavior.
        /// </summary>
        public void TriggerBehavior(string key, object userData = null, bool addCount = true)
        {
            if (!m_Behaviors.TryGetValue(key, out var behavior))
            {
                m_Behaviors[key] = behavior = new Behavior();
            }
            if (userData != null)
            {
                behavior.UserData = userData;
            }
            if (addCount)
            {
                behavior.Count++;
            }
        }

        public bool IsBehaviorTriggered(string key)
        {
            return m_Behaviors.ContainsKey(key);
        }

        /// <summary>The data the behaviour left this year; null when it has none or did not happen.</summary>
        public object GetTriggerBehaviorUserData(string key)
        {
            return m_Behaviors.TryGetValue(key, out var behavior) ? behavior.UserData : null;
        }

        /// <summary>How many times the behaviour was counted this year.</summary>
        public int GetTriggerBehaviorCount(string key)
        {
            return m_Behaviors.TryGetValue(key, out var behavior) ? behavior.Count : 0;
        }

        /// <summary>The behaviour's count and data; null when it did not happen this year.</summary>
        public BehaviorTriggerInfo? GetBehaviorTriggerInfo(string key)
        {
            if (!m_Behaviors.TryGetValue(key, out var behavior))
            {
                return null;
            }
            return new BehaviorTriggerInfo { Count = behavior.Count, UserData = behavior.UserData };
        }

        /// <summary>Replaces the data of a behaviour that happened this year; does nothing otherwise.</summary>
        public void ChangeTriggerBehaviorData(string key, object userData)
        {
            if (m_Behaviors.TryGetValue(key, out var behavior))
            {
                behavior.UserData = userData;
            }
        }

        /// <summary>Forgets the behaviour, as if it had not happened this year.</summary>
        public void ClearTirggerBehavior(string key)
        {
            m_Behaviors.Remove(key);
        }

        /// <summary>Adds a line to the history; it is kept at the self player's present age by FlushHistoryRecords.</summary>
        public void HistoryRecordAdd(string content, EnumDecsribeStyle decsribeStyle = EnumDecsribeStyle.Normal,
            EnumStickersUse stickersUse = EnumStickersUse.None, string stickerParam = null)
        {
            m_NewHistoryRecords.Add(new HistoryRecord
            {
                Content = content,
                DecsribeStyle = decsribeStyle,
                StickersUse = stickersUse,
                StickerParam = stickerParam,
            });
        }

        /// <summary>Files the lines added since the last flush under the self player's present age.</summary>
        public void FlushHistoryRecords()
        {
            int age = LifePlayer.SelfPlayer?.Age.Value ?? 0;
            foreach (var record in m_NewHistoryRecords)
            {
                record.Age = age;
                m_HistoryRecords.Add(record);
            }
            m_NewHistoryRecords.Clear();
        }

        /// <summary>Rolls this year's deposit rate.</summary>
        internal void RollDepositRate(IFixedRandom random)
        {
            DepositRate = random.Range(MinDepositRate, MaxDepositRate);
        }

        /// <summary>
        /// The turn of the year: the behaviours of the year are forgotten, the bank balance earns this year's
        /// interest and the next year's rate is rolled.
        /// </summary>
        internal void NextYear(IFixedRandom random)
        {
            GameTime++;
            m_Behaviors.Clear();
            PlayerBank.Money += (long)Math.Round(PlayerBank.Money * DepositRate);
            RollDepositRate(random);
        }

        /// <summary>A behaviour's count and data.</summary>
        public struct BehaviorTriggerInfo
        {
            public int Count;

            public object UserData;
        }

        /// <summary>A behaviour of the year; its data is saved with its type so that it loads back as it was.</summary>
        private class Behavior
        {
            public int Count;

            [JsonIgnore]
            public object UserData;

            public string DataType;

            public string DataJson;

            [OnSerializing]
            private void OnSerializing(StreamingContext context)
            {
                DataType = UserData == null ? null : SQLLiteEventStore.TypeName(UserData.GetType());
                DataJson = UserData == null ? null : JsonConvert.SerializeObject(UserData);
            }

            [OnDeserialized]
            private void OnDeserialized(StreamingContext context)
            {
                if (DataType == null)
                {
                    return;
                }
                var type = Type.GetType(DataType);
                if (type == null)
                {
                    Debug.LogError("The saved data of a behaviour has an unknown type: " + DataType);
                    return;
                }
                UserData = JsonConvert.DeserializeObject(DataJson, type);
            }
        }

        /// <summary>A line of the history.</summary>
        private class HistoryRecord
        {
            public int Age;

            public string Content;

            public EnumDecsribeStyle DecsribeStyle;

            public EnumStickersUse StickersUse;

            public string StickerParam;
        }
    }
}
