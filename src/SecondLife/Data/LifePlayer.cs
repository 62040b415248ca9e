using System.Collections.Generic;
using System.Linq;
using CatLib;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Evnets;
using WingjoyEventSource.Runtime.Abstract;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;
using WingjoyEventSource.Runtime.Implement;

namespace SecondLife.Data
{
    /// <summary>
    /// 人生角色
    /// A person of the life, the self player or one of the people around them: name, gender, age, attributes,
    /// money and family ties (kept as IDs, the players read from the repository). Kept by the repository and saved
    /// with the world.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class LifePlayer : AggregateRoot
    {
        /// <summary>Raised on the event dispatcher when someone of the self player's circle dies; the sender is a DeadInfo.</summary>
        public const string OtherDeathEvent = "LifePlayer.OtherDeathEvent";

        /// <summary>The upper bound of the attributes (health, mood, IQ, EQ, looks, virtue, favorability).</summary>
        private const int AttributeMax = 100;

        private const int AgeMax = 150;

        /// <summary>The first age of each life stage after the first.</summary>
        private static readonly int[] s_StageAges = { 3, 12, 36, 60 };

        /// <summary>The player the game is played as.</summary>
        public static LifePlayer SelfPlayer { get; set; }

        [JsonProperty]
        public string FirstName { get; private set; }

        [JsonProperty]
        public string LastName { get; private set; }

        public string FullName => LastName + FirstName;

        [JsonProperty]
        public EnumGender Gender { get; private set; }

        /// <summary>What this player is to the self player.</summary>
        [JsonProperty]
        public EnumAppellation Appellation { get; private set; }

        [JsonProperty]
        public bool IsDead { get; private set; }

        [JsonProperty]
        public IntField Age { get; private set; } = new IntField(0, 0, AgeMax);

        [JsonProperty]
        public IntField Health { get; private set; } = new IntField(0, 0, AttributeMax);

        [JsonProperty]
        public IntField Mood { get; private set; } = new IntField(0, 0, AttributeMax);

        [JsonProperty]
        public IntField IQ { get; private set; } = new IntField(0, 0, AttributeMax);

        [JsonProperty]
        public IntField EQ { get; private set; } = new IntField(0, 0, AttributeMax);

        [JsonProperty]
        public IntField Looks { get; private set; } = new IntField(0, 0, AttributeMax);

        [JsonProperty]
        public IntField Virtue { get; private set; } = new IntField(0, 0, AttributeMax);

        /// <summary>How much this player likes the self player.</summary>
        [JsonProperty]
        public IntField Favorability { get; private set; } = new IntField(0, 0, AttributeMax);

        /// <summary>The cash in hand.</summary>
        [JsonProperty]
        public LongField Money { get; private set; } = new LongField(0);

        [JsonProperty]
        public int FatherID { get; private set; }

        [JsonProperty]
        public int MotherID { get; private set; }

        /// <summary>The ID of the partner (lover or spouse); 0 for none.</summary>
        [JsonProperty]
        public int LoverID { get; private set; }

        public EnumLifeStage LifeStage
        {
            get
            {
                int stage = 0;
                while (stage < s_StageAges.Length && Age.Value >= s_StageAges[stage])
                {
                    stage++;
                }
                return (EnumLifeStage)stage;
            }
        }

        public bool IsPlayerSelf => SelfPlayer != null && SelfPlayer.ID == ID;

        public LifePlayer Father => Find(FatherID);

        public LifePlayer Mother => Find(MotherID);

        /// <summary>The partner (lover or spouse); null for none.</summary>
        public LifePlayer Lover => Find(LoverID);

        /// <summary>The players whose father or mother this player is.</summary>
        public List<LifePlayer> Children => AllPlayers().Where(p => p.FatherID == ID || p.MotherID == ID).ToList();

        /// <summary>True when the player has no living partner.</summary>
        public bool IsSingle()
        {
            var lover = Lover;
            return lover == null || lover.IsDead;
        }

        /// <summary>The other players whose appellation is one of these.</summary>
        public List<LifePlayer> GetPlayers(List<EnumAppellation> appellations)
        {
            return AllPlayers().Where(p => p != this && appellations.Contains(p.Appellation)).ToList();
        }

        /// <summary>Changes the cash by this amount (a cost is negative), recorded as an event and saved.</summary>
        public void MoneyModifyEvent(long money)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventModifyMoney>(ID);
            ev.FillData(money);
            Money.Value += ev.Money;
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>Sets up a new player from its creation event.</summary>
        internal void Init(EventPlayerInit ev)
        {
            FirstName = ev.FirstName;
            LastName = ev.LastName;
            Gender = ev.Gender;
            Appellation = ev.Appellation;
            Age.Value = ev.Age;
            Health.Value = ev.Health;
            Mood.Value = ev.Mood;
            IQ.Value = ev.IQ;
            EQ.Value = ev.EQ;
            Looks.Value = ev.Looks;
            Virtue.Value = ev.Virtue;
            Favorability.Value = ev.Favorability;
            Money.Value = ev.Money;
            FatherID = ev.FatherID;
            MotherID = ev.MotherID;
            LoverID = ev.LoverID;
        }

        /// <summary>The attribute of this name (Health, Mood, IQ, EQ, Looks, Virtue, Favorability …); null for none.</summary>
        internal IntField GetIntField(string name)
        {
            var property = typeof(LifePlayer).GetProperty(name);
            return property?.PropertyType == typeof(IntField) ? (IntField)property.GetValue(this) : null;
        }

        private static LifePlayer Find(int id)
        {
            return id == 0 ? null : App.Make<IRepository>().Get<LifePlayer>(id);
        }

        private static IEnumerable<LifePlayer> AllPlayers()
        {
            return ((Repository)App.Make<IRepository>()).GetAll<LifePlayer>();
        }

        /// <summary>Who died: the sender of OtherDeathEvent.</summary>
        public class DeadInfo
        {
            public int DeadID;

            public EnumAppellation DeadAppellation;
        }
    }
}
