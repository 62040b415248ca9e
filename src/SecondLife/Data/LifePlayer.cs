using System.Collections.Generic;
using System.Linq;
using CatLib;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Data.LifeCity;
using SecondLife.Evnets;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeRegion;
using SecondLife.Helper;
using Wingjoy.Framework.Runtime;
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
    /// money, family ties (kept as IDs, the players read from the repository) and the places of their life (where
    /// they live, were born and are registered). Kept by the repository and saved with the world.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public partial class LifePlayer : AggregateRoot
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

        /// <summary>Where the player lives.</summary>
        [JsonProperty]
        public AreaData CurrentArea { get; private set; }

        /// <summary>Where the player's household is registered (户籍).</summary>
        [JsonProperty]
        public AreaData HukouArea { get; private set; }

        [JsonProperty]
        public AreaData BirthArea { get; private set; }

        public string CurrentCityName => CurrentArea.CityName;

        public EnumRegion CurrentRegion => CurrentArea.Region;

        /// <summary>The city the player lives in, from the city table.</summary>
        public LifeCityDefinition CurrentCityDefinition => DatabaseSet.GetDatabase<CityDatabase>().FindCityDefinitionByName(CurrentCityName);

        public EnumCityLevel CurrentCityLevel => CurrentCityDefinition.Level;

        /// <summary>他 or 她, as the player's gender.</summary>
        public string GenderProxy => Gender.GetThirdStr();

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

        /// <summary>True when the other player lives in the same city of the same region.</summary>
        public bool IsPlayerSameCurrentArea(LifePlayer other)
        {
            return CurrentArea.Region == other.CurrentArea.Region && CurrentArea.CityName == other.CurrentArea.CityName;
        }

        /// <summary>
        /// The word for what this player is to the self player (父亲, 女儿, 妻子, 朋友 …). An appellation that
        /// leaves the gender open takes the word of the player's gender (a Child is 儿子 or 女儿, a Spouse 丈夫 or
        /// 妻子); a parent-in-law is named as the self player's gender calls them (岳父 or 公公).
        /// </summary>
        public string GetAppellationName()
        {
            return CoreMain.Loc.GS("[Appellation." + AppellationWord() + "]");
        }

        /// <summary>The appellation as a label of the player as they stand: the name, marked 已故 for the dead.</summary>
        public string GetAppellationDescribe()
        {
            return IsDead ? string.Format(CoreMain.Loc.GS("[Appellation.DeadFormat]"), GetAppellationName()) : GetAppellationName();
        }

        /// <summary>The appellation followed by the full name (父亲王伟).</summary>
        public string GetAppellationAndName()
        {
            return GetAppellationName() + FullName;
        }

        /// <summary>The full name with the appellation after it (王伟（父亲）).</summary>
        public string GetNameAndAppellation()
        {
            return string.Format(CoreMain.Loc.GS("[Appellation.NameAndAppellationFormat]"), FullName, GetAppellationName());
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
            CurrentArea = HukouArea = BirthArea = new AreaData(ev.Region, ev.CityName);
        }

        /// <summary>The attribute of this name (Health, Mood, IQ, EQ, Looks, Virtue, Favorability …); null for none.</summary>
        internal IntField GetIntField(string name)
        {
            var property = typeof(LifePlayer).GetProperty(name);
            return property?.PropertyType == typeof(IntField) ? (IntField)property.GetValue(this) : null;
        }

        /// <summary>
        /// The key word of the appellation's text: the gendered word for an appellation that leaves the gender open,
        /// the English name for one that stands under several names or a Chinese one.
        /// </summary>
        private string AppellationWord()
        {
            bool male = Gender == EnumGender.Male;
            switch (Appellation)
            {
                case EnumAppellation.Self:
                    return "Self";
                case EnumAppellation.Parent:
                    return male ? "Father" : "Mother";
                case EnumAppellation.JoinParent:
                    return male ? "StepFather" : "StepMother";
                case EnumAppellation.Husband:
                case EnumAppellation.夫:
                    return "Husband";
                case EnumAppellation.Wife:
                case EnumAppellation.妻:
                    return "Wife";
                case EnumAppellation.Spouse:
                    return male ? "Husband" : "Wife";
                case EnumAppellation.Boyfriend:
                    return "Boyfriend";
                case EnumAppellation.Girlfriend:
                    return "Girlfriend";
                case EnumAppellation.Lover:
                case EnumAppellation.情侣:
                    return male ? "Boyfriend" : "Girlfriend";
                case EnumAppellation.Partner:
                case EnumAppellation.伴侣:
                    return "Partner";
                case EnumAppellation.Child:
                    return male ? "Son" : "Daughter";
                case EnumAppellation.Boy:
                case EnumAppellation.BabyBoy:
                    return "Son";
                case EnumAppellation.Girl:
                case EnumAppellation.BabyGirl:
                    return "Daughter";
                case EnumAppellation.FatherInLaw:
                    return SelfPlayer?.Gender == EnumGender.Female ? "HusbandFather" : "FatherInLaw";
                case EnumAppellation.MotherInLaw:
                    return SelfPlayer?.Gender == EnumGender.Female ? "HusbandMother" : "MotherInLaw";
                case EnumAppellation.儿媳:
                    return "DaughterInLaw";
                case EnumAppellation.女婿:
                    return "SonInLaw";
                case EnumAppellation.孙媳:
                    return "GrandsonWife";
                case EnumAppellation.孙婿:
                    return "GranddaughterHusband";
                case EnumAppellation.曾孙媳:
                    return "GreatGrandsonWife";
                case EnumAppellation.曾孙婿:
                    return "GreatGranddaughterHusband";
                case EnumAppellation.同居者:
                    return "Cohabitant";
                case EnumAppellation.暧昧对象:
                    return "Flirt";
                case EnumAppellation.暗恋对象:
                    return "Crush";
                case EnumAppellation.单恋对象:
                    return "OneSidedLove";
                case EnumAppellation.未婚未育:
                case EnumAppellation.未婚有育:
                    return "BlindDate";
                case EnumAppellation.调解师:
                    return "Mediator";
                default:
                    return Appellation.ToString();
            }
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
