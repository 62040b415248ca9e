using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using CatLib;
using CatLib.EventDispatcher;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Model3D;
using SecondLife.Commands;
using SecondLife.Data.LifeCity;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Evnets;
using SecondLife.Game.LifeAssets;
using SecondLife.Game.LifeCarRace;
using SecondLife.Game.LifeCareer;
using SecondLife.Game.LifeCloth;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeDeathReview;
using SecondLife.Game.LifeDialog;
using SecondLife.Game.LifeDream;
using SecondLife.Game.LifeEvent;
using SecondLife.Game.LifeFacial;
using SecondLife.Game.LifeFarm;
using SecondLife.Game.LifeHobbyKey;
using SecondLife.Game.LifeInPrison;
using SecondLife.Game.LifeItem;
using SecondLife.Game.LifeModel;
using SecondLife.Game.LifePet;
using SecondLife.Game.LifeRealtionship;
using SecondLife.Game.LifeRegion;
using SecondLife.Game.LifeSick;
using SecondLife.Game.LifeStarCareer;
using SecondLife.Game.LifeTalent;
using SecondLife.Game.LifeTrophy;
using SecondLife.Game.LifeWeekOrder;
using SecondLife.Helper;
using SecondLife.Systems;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Wingjoy.Framework.Runtime;
using Wingjoy.Framework.Runtime.HotFix;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Abstract;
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

        /// <summary>The title and text of the news of the player's death, and its cause; null while alive.</summary>
        [JsonProperty]
        public string DeadTitle { get; private set; }

        [JsonProperty]
        public string DeadContent { get; private set; }

        [JsonProperty]
        public string DeathReason { get; private set; }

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

        /// <summary>The feel for the arts, raised by exhibitions …</summary>
        [JsonProperty]
        public IntField ArtAbility { get; private set; } = new IntField(0, 0, AttributeMax);

        /// <summary>The power of reasoning, raised by exhibitions …</summary>
        [JsonProperty]
        public IntField RationalAbility { get; private set; } = new IntField(0, 0, AttributeMax);

        /// <summary>How drunk the player is (0 sober).</summary>
        [JsonProperty]
        public IntField DrinkValue { get; private set; } = new IntField(0, 0, AttributeMax);

        /// <summary>What the player likes, by kind of thing.</summary>
        [JsonProperty]
        public Dictionary<EnumGoodsTag, List<string>> Preferences { get; private set; } = new Dictionary<EnumGoodsTag, List<string>>();

        /// <summary>For each liking of Preferences, kind by kind in order: whether the self player has found it out.</summary>
        [JsonProperty]
        public List<bool> PreferencesIsUnlock { get; private set; } = new List<bool>();

        /// <summary>The player's hobby, "age stage/hobby" of the hobby table; empty until one is drawn.</summary>
        [JsonProperty]
        public string AgestageHobbyKey { get; internal set; }

        /// <summary>Draws what the new player likes, none of it found out yet.</summary>
        private void RollPreferences()
        {
            Preferences = DatabaseSet.GetDatabase<HobbyKeyDataBase>().RollPreferences();
            PreferencesIsUnlock = Enumerable.Repeat(false, Preferences.Values.Sum(o => o.Count)).ToList();
        }

        /// <summary>How much this player likes the self player.</summary>
        [JsonProperty]
        public IntField Favorability { get; private set; } = new IntField(0, 0, AttributeMax);

        /// <summary>How full the player is (饱腹度).</summary>
        [JsonProperty]
        public IntField Satiety { get; private set; } = new IntField(0, 0, AttributeMax);

        /// <summary>The satiety changes by value (kept within its bounds), saved.</summary>
        public void SatietyModifyEvent(int value)
        {
            LifeEventHelper.ModifyPropertyValueEvent(this, nameof(Satiety), value, value);
        }

        /// <summary>The cash in hand.</summary>
        [JsonProperty]
        public LongField Money { get; private set; } = new LongField(0);

        [JsonProperty]
        public int FatherID { get; private set; }

        [JsonProperty]
        public int MotherID { get; private set; }

        /// <summary>The ID of the partner (lover or spouse); 0 for none.</summary>
        [JsonProperty]
        public int LoverID { get; internal set; }

        /// <summary>True once the player has dreamt the strange dream (once a life).</summary>
        [JsonProperty]
        public bool StrangeDreamed { get; private set; }

        /// <summary>Where the player lives.</summary>
        [JsonProperty]
        public AreaData CurrentArea { get; private set; }

        /// <summary>Where the player's household is registered (户籍).</summary>
        [JsonProperty]
        public AreaData HukouArea { get; private set; }

        [JsonProperty]
        public AreaData BirthArea { get; private set; }

        /// <summary>The homes the player owns.</summary>
        [JsonProperty]
        public List<RealEstateData> RealEstates { get; private set; } = new List<RealEstateData>();

        /// <summary>What the player has given to the public good (公益值).</summary>
        [JsonProperty]
        public long CommonwealValue { get; internal set; }

        /// <summary>The cars the player owns.</summary>
        [JsonProperty]
        public List<CarData> HoldCars { get; private set; } = new List<CarData>();

        /// <summary>The illnesses the player has had, the cured ones too.</summary>
        [JsonProperty]
        public List<SickData> Sicks { get; private set; } = new List<SickData>();

        /// <summary>The plastic surgeries the player has had, by name.</summary>
        [JsonProperty]
        public List<string> Plastics { get; private set; } = new List<string>();

        public string CurrentCityName => CurrentArea.CityName;

        public EnumRegion CurrentRegion => CurrentArea.Region;

        /// <summary>The city the player lives in, from the city table.</summary>
        public LifeCityDefinition CurrentCityDefinition => DatabaseSet.GetDatabase<CityDatabase>().FindCityDefinitionByName(CurrentCityName);

        public EnumCityLevel CurrentCityLevel => CurrentCityDefinition.Level;

        /// <summary>他 or 她, as the player's gender.</summary>
        public string GenderProxy => Gender.GetThirdStr();

        /// <summary>True while the activity is switched on (CityDatabase.DisabledActivities does not list it).</summary>
        public bool IsActivityEnabled(EnumActivitiesType activity)
        {
            return !DatabaseSet.GetDatabase<CityDatabase>().DisabledActivities.Contains(activity);
        }

        /// <summary>他 or 她, how the story speaks of the player.</summary>
        public string GetThirdName()
        {
            return GenderProxy;
        }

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

        /// <summary>True when the household registration stands in the city the player lives in.</summary>
        public bool IsHuKouInSameArea()
        {
            return HukouArea.Region == CurrentArea.Region && HukouArea.CityName == CurrentArea.CityName;
        }

        /// <summary>The player takes newName as the surname (isLastName) or the given name, saved as an event.</summary>
        public static void ChangeName(LifePlayer player, string newName, bool isLastName)
        {
            if (isLastName)
            {
                player.LastName = newName;
            }
            else
            {
                player.FirstName = newName;
            }
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[LifePlayer.ChangeNameFormat]"), player.FullName));
            var ev = WingjoyEventsFactory.CreateEvent<EventPlayerChangeName>(player.ID);
            ev.FillData(newName, isLastName);
            player.SaveEvents(new List<IEvent> { ev });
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

        [JsonProperty]
        private LifeAvatar m_Avatar;

        [JsonProperty]
        private ClothData m_CurrentCloth;

        /// <summary>The player's looks: drawn after their gender, stage and looks when first needed, grown into each new life stage.</summary>
        public LifeAvatar Avatar
        {
            get
            {
                var avatars = DatabaseSet.GetDatabase<AvatarDatabase>();
                if (m_Avatar == null)
                {
                    m_Avatar = avatars.GetRandomAvatar(Gender, LifeStage, Looks.Value);
                }
                else if (m_Avatar.LifeStage != LifeStage)
                {
                    avatars.GrowAvatar(m_Avatar, LifeStage);
                }
                return m_Avatar;
            }
        }

        /// <summary>The shade of the skin colour, from 0 (the lightest) to 100 (the darkest).</summary>
        public int CalColorValue(Color color)
        {
            return Mathf.Clamp(Mathf.RoundToInt((LifeAvatar.LightSkin.r - color.r) / (LifeAvatar.LightSkin.r - LifeAvatar.DarkSkin.r) * 100), 0, 100);
        }

        /// <summary>The skin turns value shades darker (lighter when negative), within 0 to 100; recorded as an event and saved.</summary>
        public void ModifySkinColor(int value)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventModifySkinColor>(ID);
            ev.FillData(Mathf.Clamp(CalColorValue(Avatar.SkinColor) + value, 0, 100));
            Avatar.SkinColor = LifeAvatar.LightSkin + (LifeAvatar.DarkSkin - LifeAvatar.LightSkin) * (ev.Value / 100f);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The clothes the player wears: everyday clothes of their gender and stage until they put on others, and again once they outgrow them.</summary>
        public ClothData CurrentCloth
        {
            get
            {
                if (m_CurrentCloth == null || m_CurrentCloth.LifeStage != LifeStage)
                {
                    m_CurrentCloth = DatabaseSet.GetDatabase<ClothDatabase>().GetRandomDefaultCloth(LifeStage, Gender);
                }
                return m_CurrentCloth;
            }
        }

        /// <summary>The player puts on the clothes (a copy of them), or takes them off for everyday clothes (null).</summary>
        public void WearCloth(ClothData cloth)
        {
            m_CurrentCloth = cloth?.Clone();
        }

        /// <summary>
        /// Shows the player's model with the hairstyle (its place among the stage's) in the colour (a texture of it): a
        /// look tried on. The player keeps it only through LifeEventHelper.HairModifeEvent.
        /// </summary>
        public void ModifyHair(int hairId, int hairTexId)
        {
            ModelFactory.GetPlayerModel(this).ChangeHair(hairId, hairTexId);
        }

        /// <summary>
        /// 服装数据
        /// A set of clothes: the outfit's gender and stage, its cut (ModelIndex; a one-piece is negative, -1 - its
        /// variant) and version, the variant worn of each component of the jacket, trousers and shoes, and whether it is
        /// a job's work clothes.
        /// </summary>
        public class ClothData
        {
            /// <summary>The name of the node under a model's root that holds the clothes it wears.</summary>
            public const string NodeName = "Cloth";

            public EnumGender Gender;

            public EnumLifeStage LifeStage;

            public int ModelIndex;

            public int Version;

            public List<int> JacketIndexs = new List<int>();

            public List<int> PantIndexs = new List<int>();

            public List<int> ShoeIndexs = new List<int>();

            public bool IsCareerCloth;

            public ClothData Clone()
            {
                var clone = (ClothData)MemberwiseClone();
                clone.JacketIndexs = new List<int>(JacketIndexs);
                clone.PantIndexs = new List<int>(PantIndexs);
                clone.ShoeIndexs = new List<int>(ShoeIndexs);
                return clone;
            }

            /// <summary>
            /// Dresses the model under root in these clothes: a node Cloth under it holds one node for each component
            /// worn, named {component}_{variant} (Skin_{variant} for a one-piece); then onEquipped runs.
            /// </summary>
            public UniTask EquipCloth(UnityEngine.Transform root, Action onEquipped = null, bool isUI = false)
            {
                UnEquipCloth(root);
                var cloth = new UnityEngine.GameObject(NodeName).transform;
                cloth.SetParent(root, false);
                if (ModelIndex < 0)
                {
                    new UnityEngine.GameObject($"{ClothSuit.BodySkinKey}_{-1 - ModelIndex}").transform.SetParent(cloth, false);
                }
                else
                {
                    var model = DatabaseSet.GetDatabase<ClothDatabase>().Models[ModelIndex];
                    Wear(cloth, model.JacketComponents, JacketIndexs);
                    Wear(cloth, model.PantComponents, PantIndexs);
                    Wear(cloth, model.ShoeComponents, ShoeIndexs);
                }
                onEquipped?.Invoke();
                return UniTask.CompletedTask;
            }

            /// <summary>Takes the clothes off the model under root.</summary>
            public void UnEquipCloth(UnityEngine.Transform root)
            {
                var cloth = root.Find(NodeName);
                if (cloth != null)
                {
                    cloth.SetParent(null);
                    UnityEngine.Object.Destroy(cloth.gameObject);
                }
            }

            private static void Wear(UnityEngine.Transform cloth, List<string> components, List<int> variants)
            {
                for (int i = 0; i < components.Count; i++)
                {
                    new UnityEngine.GameObject($"{components[i]}_{variants[i]}").transform.SetParent(cloth, false);
                }
            }
        }

        /// <summary>The player's farm (not built until IsUnlockFarm), the seeds held and the harvested lots in the warehouse.</summary>
        [JsonProperty]
        public HoldFarmData HoldFarmData { get; private set; } = new HoldFarmData();

        [JsonProperty]
        public List<CropsSeedData> HoldCropsSeeds { get; private set; } = new List<CropsSeedData>();

        [JsonProperty]
        public List<CropsHarvestData> HoldCropsHarves { get; private set; } = new List<CropsHarvestData>();

        /// <summary>The acres of all the farm's plots.</summary>
        public int GetAllLandCapcity()
        {
            return HoldFarmData.HoldFarmLandDatas.Sum(land => land.Acres);
        }

        /// <summary>This year's rent of the plots that pay rent.</summary>
        public int GetAllLandRent()
        {
            return HoldFarmData.HoldFarmLandDatas.Where(land => land.RentFreeYears == 0).Sum(land => land.ThisYearRent);
        }

        /// <summary>
        /// The turn of the year for the player's farm: the lots in the warehouse age (their price falls a tenth a
        /// year, to half) and spoil, seeds age and spoil, and the farm's plots and order move on (HoldFarmData.NextYear).
        /// </summary>
        public void FarmDataUpdate()
        {
            foreach (var lot in HoldCropsHarves)
            {
                lot.Age++;
                lot.TimeOut--;
                lot.TimeCoefficient = System.Math.Max(0.5f, 1 - 0.1f * lot.Age);
            }
            HoldCropsHarves.RemoveAll(lot => lot.TimeOut < 0);
            HoldCropsSeeds.ForEach(seed => seed.TimeOutSeed--);
            HoldCropsSeeds.RemoveAll(seed => seed.TimeOutSeed < 0);
            HoldFarmData.NextYear(this, DatabaseSet.GetDatabase<FarmingSeriesDatabase>(), Life.CurrentLife.GetCurrentWeatherInfo(), App.Make<IFixedRandom>());
        }

        /// <summary>
        /// The farm gains fame experience (loses it when negative, not below 0); each time it reaches the need of its
        /// fame level it rises a level and takes that level's bonuses.
        /// </summary>
        public void FarmFameExpUp(int exp)
        {
            var table = DatabaseSet.GetDatabase<FarmingSeriesDatabase>();
            var farm = HoldFarmData;
            farm.Exp = System.Math.Max(0, farm.Exp + exp);
            while (farm.FameLevel < EnumFameLevel.Level3 && farm.Exp >= table.GetFarmFameLevel(farm.FameLevel).ExpNeed)
            {
                farm.Exp -= table.GetFarmFameLevel(farm.FameLevel).ExpNeed;
                farm.FameLevel++;
                farm.FarmFameResults = new Dictionary<EnumFarmFameResult, int>(table.GetFarmFameLevel(farm.FameLevel).Results);
            }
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

        /// <summary>The chance in percent of a yearly illness is doubled at a health below this.</summary>
        private const int PoorHealth = 30;

        /// <summary>
        /// Pays a doctor's fee: a parent who can pay it pays for a player under 18, else the player; returns who
        /// paid ("[HospitalPanel.me]" for the player).
        /// </summary>
        public string DoctorCureSick(long fee)
        {
            var payer = Age.Value < 18 ? new[] { Father, Mother }.FirstOrDefault(o => o != null && !o.IsDead && o.Money.Value >= fee) : null;
            if (payer == null)
            {
                MoneyModifyEvent(-fee);
                Life.CurrentLife.RecordBill(EnumBillEntry.Hospital, -fee);
                return CoreMain.Loc.GS("[HospitalPanel.me]");
            }
            payer.MoneyModifyEvent(-fee);
            return payer.GetAppellationName();
        }

        /// <summary>The player falls ill with the illness of this GUID or name (once until it is cured), recorded as an event and saved.</summary>
        public void GetSick(string sickGuid)
        {
            var sick = DatabaseSet.GetDatabase<SickDatabase>().GetSick(sickGuid);
            if (sick == null || Sicks.Exists(o => o.Name == sick.Name && !o.IsCured))
            {
                return;
            }
            Sicks.Add(new SickData { Name = sick.Name });
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventPlayerSick>(ID);
            ev.FillData(sick.Name, true);
            events.Add(ev);
            HandleSick(sick.Name, true);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The player is cured of the illness.</summary>
        public void SickCured(Sick sick)
        {
            foreach (var data in Sicks.FindAll(o => o.Name == sick.Name))
            {
                data.IsCured = true;
            }
        }

        /// <summary>
        /// What an illness does: getting it (isGetSick) applies its results and, for the self player, tells of it;
        /// a treatment (isTreat) adds the cure to the history and tells of it.
        /// </summary>
        public void HandleSick(string sickName, bool isGetSick = false, bool isTreat = false)
        {
            var sick = DatabaseSet.GetDatabase<SickDatabase>().GetSick(sickName);
            if (isGetSick)
            {
                App.Make<LifeCondition>().InitCurrentPlayer(this);
                App.Make<Influence>().GetResult(sick.Results);
                App.Make<LifeCondition>().InitCurrentPlayer(null);
                if (IsPlayerSelf)
                {
                    string text = string.Format(CoreMain.Loc.GS("[LifePlayer.GetSickFormat]"), sick.Name);
                    Life.CurrentLife.HistoryRecordAdd(text);
                    Constant.UIMsg.SelfGetSick.LifeEventDispatcherRaiseEvent(new KeyValuePair<string, Sick>(text, sick));
                }
            }
            if (isTreat && IsPlayerSelf)
            {
                string text = string.Format(CoreMain.Loc.GS("[LifePlayer.CureSickFormat]"), sick.Name);
                Life.CurrentLife.HistoryRecordAdd(text);
                Constant.UIMsg.SelfCure.LifeEventDispatcherRaiseEvent(new KeyValuePair<string, Sick>(text, sick));
            }
        }

        /// <summary>The turn of the year: the player may fall ill with each illness not had now, twice as likely in poor health.</summary>
        internal void SickNextYear(IFixedRandom random)
        {
            foreach (var sick in DatabaseSet.GetDatabase<SickDatabase>().Sicks)
            {
                int chance = Health.Value < PoorHealth ? sick.YearProbability * 2 : sick.YearProbability;
                if (random.Range(0, 100) < chance)
                {
                    GetSick(sick.GUID);
                }
            }
        }

        public bool IsPlasticsedBefore(string plasticName)
        {
            return Plastics.Contains(plasticName);
        }

        /// <summary>A car number of the city the player lives in: the city's first character, a letter and five digits.</summary>
        public string GetRandomCarNum()
        {
            var random = App.Make<IFixedRandom>();
            const string letters = "ABCDEFGHJKLMNPQRSTUVWXYZ";
            string number = letters[random.Range(0, letters.Length)].ToString();
            for (int i = 0; i < 5; i++)
            {
                number += random.Range(0, 10);
            }
            return CurrentCityName.Substring(0, 1) + number;
        }

        /// <summary>
        /// The player buys the asset for price, paid as payWay says (the cash, the bank balance, a loan already
        /// granted, or with the lover, who pays what the player's share in percent, the third custom parameter, leaves);
        /// maxPrice is the most it will be worth. The custom parameters are the city and the developer of a home, the
        /// producer's name and GUID and the plate (last) of a car. Returns the words that tell of it.
        /// </summary>
        public string BuyAsset(LifeAsset asset, EnumPayWay payWay, long price, long maxPrice, string[] customParas)
        {
            bool isFamily = payWay == EnumPayWay.JointPurchase;
            int rate = isFamily ? (int)float.Parse(customParas[2]) : 100;
            long ownPart = isFamily ? (long)(price * rate / 100f) : price;
            switch (payWay)
            {
                case EnumPayWay.BankCard:
                    Life.CurrentLife.PlayerBank.Money -= price;
                    break;
                case EnumPayWay.Loan:
                    break;
                default:
                    Money.Value -= ownPart;
                    break;
            }
            if (isFamily)
            {
                Lover.Money.Value -= price - ownPart;
                Life.CurrentLife.RecordFamilyBill(EnumBillEntry.BuyAsset, Lover.GetAppellationName(), price - ownPart);
            }
            if (payWay != EnumPayWay.Loan)
            {
                Life.CurrentLife.RecordBill(EnumBillEntry.BuyAsset, -ownPart, isFamily);
            }
            string kind;
            if (asset is RealEstate)
            {
                kind = CoreMain.Loc.GS("[OwnRealEstatePanel.EstateTitle]");
                RealEstates.Add(new RealEstateData
                {
                    GUID = asset.GUID, Name = asset.Name, Price = price, MaxPrice = maxPrice, CityName = customParas[0],
                    DeveloperName = customParas[1], IsFamilyAsset = isFamily, InvestmentRate = rate,
                });
            }
            else
            {
                var car = (Car)asset;
                kind = CoreMain.Loc.GS("[OwnCarPanel.CarTitle]");
                HoldCars.Add(new CarData
                {
                    GUID = asset.GUID, Name = asset.Name, Price = price, MaxPrice = maxPrice, CarProducerName = customParas[0],
                    CarNum = customParas[customParas.Length - 1], IsFamilyAsset = isFamily, InvestmentRate = rate,
                    YearMaintainPrice = car.YearMaintainPrice.GetMedicinePrice(),
                });
            }
            string text = string.Format(CoreMain.Loc.GS("[LifePlayer.BuyAssetFormat]"), price.MoneyFormat(), kind, asset.Name);
            Life.CurrentLife.HistoryRecordAdd(text);
            return text;
        }

        /// <summary>
        /// The player sells the home or car at this index of RealEstates or HoldCars for its price (a family asset for
        /// the player's share of it), recorded as an event and saved.
        /// </summary>
        public static void SellAsset(LifePlayer player, EnumAssetType assetType, int index)
        {
            LifeAssetData data = assetType == EnumAssetType.Car ? player.HoldCars[index] : player.RealEstates[index];
            long money = data.Price * data.InvestmentRate / 100;
            if (assetType == EnumAssetType.Car)
            {
                player.HoldCars.RemoveAt(index);
            }
            else
            {
                player.RealEstates.RemoveAt(index);
            }
            player.Money.Value += money;
            Life.CurrentLife.RecordBill(EnumBillEntry.SellAsset, money);
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[LifePlayer.SellAssetFormat]"), money.MoneyFormat(), data.Name));
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventPlayerSellAsset>(player.ID);
            ev.FillData(assetType, data.GUID, money);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>What the other player likes, all kinds together in the order of PreferencesIsUnlock.</summary>
        public List<string> GetPreferencesList(LifePlayer other)
        {
            return other.Preferences.Values.SelectMany(o => o).ToList();
        }

        /// <summary>The player drank: drunk is added to how drunk the player is (a snack's negative sobers), saved.</summary>
        public void DrinkValueEvent(int drunk)
        {
            LifeEventHelper.ModifyPropertyValueEvent(this, nameof(DrinkValue), drunk, drunk);
        }

        /// <summary>The youngest age that goes out on its own to another city.</summary>
        public const int GoOutMinAge = 18;

        /// <summary>
        /// Whether the player may go to another city: not in prison and GoOutMinAge or older; when not, the player is
        /// told why.
        /// </summary>
        public bool CheckCanGoOut()
        {
            string reason = IsPrisoner() ? "[LifePlayer.CantGoOutInPrison]" : Age.Value < GoOutMinAge ? "[LifePlayer.CantGoOutTooYoung]" : null;
            if (reason != null)
            {
                DialogFactory.Dialog().SetTitle(CoreMain.Loc.GS("[Constant.LocStr.Station]")).AddText(CoreMain.Loc.GS(reason)).Show();
            }
            return reason == null;
        }

        /// <summary>
        /// The player goes to live in the city of the region, paying fee for the journey by train (isRailWay) or
        /// coach; with isEmigrate the registration (户籍) moves there instead, unless isHuKouInSameArea says it is
        /// there already. Saved as an event; the words that tell of it are returned.
        /// </summary>
        public static string ChangeRegion(LifePlayer player, EnumRegion region, string cityName, long fee = 0, bool isEmigrate = false,
            bool isRailWay = false, bool isHuKouInSameArea = false)
        {
            if (isEmigrate && isHuKouInSameArea)
            {
                return CoreMain.Loc.GS("[ActivityPanelLogic.Police.NoNeedMoveHereToLive]");
            }
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventChangeRegion>(player.ID);
            ev.FillData(region, cityName, fee, isEmigrate);
            events.Add(ev);
            var area = new AreaData(region, cityName);
            string desc;
            if (isEmigrate)
            {
                player.HukouArea = area;
                desc = string.Format(CoreMain.Loc.GS("[LifePlayer.EmigrateFormat]"), area.FullAreaName);
            }
            else
            {
                player.CurrentArea = area;
                player.Money.Value -= fee;
                if (fee > 0 && Life.CurrentLife != null)
                {
                    Life.CurrentLife.RecordBill(EnumBillEntry.TravelMoneyBill, -fee);
                }
                desc = string.Format(CoreMain.Loc.GS(isRailWay ? "[LifePlayer.GoByTrainFormat]" : "[LifePlayer.GoByCoachFormat]"), area.FullAreaName);
            }
            App.Make<IEventStore>().Save(events);
            if (player.IsPlayerSelf && Life.CurrentLife != null)
            {
                Life.CurrentLife.HistoryRecordAdd(desc);
            }
            return desc;
        }

        /// <summary>The player leaves the super brain show after question questionIndex with bonus: it goes to the cash and the year's bill, saved.</summary>
        public static void GetSuperBrainBonus(LifePlayer player, int bonus, int questionIndex)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventSuperBrain>(player.ID);
            ev.FillData(bonus, questionIndex);
            events.Add(ev);
            player.Money.Value += bonus;
            if (bonus > 0)
            {
                Life.CurrentLife.RecordBill(EnumBillEntry.SuperBrain, bonus);
            }
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The player's model for the panels (ModelFactory).</summary>
        public UniTask<ModelData> GetUIModel()
        {
            return ModelFactory.GetUIModel(this);
        }

        /// <summary>
        /// The player took the item of the strange dream: what it does (money as cash, the rest as attributes) is
        /// given as events, and the dream is done for this life.
        /// </summary>
        public void SelectDreamLots(StrangeDreamLots lot)
        {
            StrangeDreamed = true;
            foreach (var result in lot.Results)
            {
                if (result.Property == Constant.Property.Money)
                {
                    MoneyModifyEvent(result.Value);
                }
                else
                {
                    LifeEventHelper.ModifyPropertyValueEvent(this, result.Property, result.Value, result.Value);
                }
            }
        }

        /// <summary>
        /// Starts a new life: at once when this life has ended, else after the player confirms giving it up. The new
        /// self player is given what the equipped talents promise, and the new world is kept among the saved lives.
        /// </summary>
        public void ContinueOrNewLife()
        {
            if (IsDead)
            {
                StartNewLife();
                return;
            }
            DialogFactory.Dialog()
                .SetTitle(CoreMain.Loc.GS("[LifePlayer.NewLifeTitle]"))
                .AddText(CoreMain.Loc.GS("[LifePlayer.GiveUpLife]"))
                .AddOption(Constant.LocStr.OK, StartNewLife)
                .AddOption(Constant.LocStr.Cancel)
                .Show();
        }

        private static void StartNewLife()
        {
            var dispatcher = App.Make<IEventDispatcher>();
            // false: the top bar and the main screen are opened by InitGameDone's handler, so each opens once.
            dispatcher.Raise(PlayerSystem.InitGame, false);
            App.Make<IMessageBus>().SendCommand(new CommandCreateNewLife());
            Life.CurrentLife.FlushHistoryRecords();
            App.Make<TalentCenter>().ApplyLoadedTalents(SelfPlayer);
            App.Make<IRepository>().Flush();
            ((SQLLiteEventStore)App.Make<IEventStore>()).SaveWorldForRestore();
            dispatcher.Raise(PlayerSystem.InitGameDone, SelfPlayer);
        }

        /// <summary>The player dies as the event tells.</summary>
        internal void Die(EventPlayerDeath ev)
        {
            IsDead = true;
            DeadTitle = ev.Title;
            DeadContent = ev.Content;
            DeathReason = ev.DeathReason;
        }

        /// <summary>What joining a funeral costs in mood and gives in virtue, and what staying away costs in virtue.</summary>
        private const int FuneralMoodCost = 5;

        private const int FuneralVirtue = 3;

        private const int FuneralRefuseVirtue = 5;

        /// <summary>
        /// The self player joins (or stays away from) the funeral of the dead player deadID (their appellation, as
        /// the news named them): joining grieves and is kind, staying away is not; the history keeps which.
        /// </summary>
        public static void HandleFuneral(bool join, EnumAppellation appellation, int deadID)
        {
            string name = Find(deadID).GetAppellationAndName();
            if (join)
            {
                LifeEventHelper.ModifyPropertyValueEvent(SelfPlayer, Constant.Property.Mood, -FuneralMoodCost, -FuneralMoodCost);
                LifeEventHelper.ModifyPropertyValueEvent(SelfPlayer, Constant.Property.Virtue, FuneralVirtue, FuneralVirtue);
                Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Death.JoinHistory]"), name));
            }
            else
            {
                LifeEventHelper.ModifyPropertyValueEvent(SelfPlayer, Constant.Property.Virtue, -FuneralRefuseVirtue, -FuneralRefuseVirtue);
                Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Death.RefuseHistory]"), name));
            }
        }

        /// <summary>True when the player owns a home in the city they live in.</summary>
        public bool IsHaveRealStateInCurrentCity => RealEstates.Any(home => home.CityName == CurrentCityName);

        /// <summary>True when the player owns a car of the city they live in (its plate starts with the city, GetRandomCarNum).</summary>
        public bool IsHaveCarInCurrentCity => HoldCars.Any(car => car.CarNum != null && car.CarNum.StartsWith(CurrentCityName.Substring(0, 1)));

        /// <summary>The player's looks as others see them (what the clothes add counts in the looks already).</summary>
        public int SumLooks => Looks.Value;

        /// <summary>
        /// Tells the screens of each change of the player's attributes and cash: the main screen's bars get
        /// Refresh… with the change, the top bar RefreshSelfMoney.
        /// </summary>
        public void RegisterUIMsgAction()
        {
            Health.UIMsgAction = change => CoreHotFix.UI.SendUIMessage(Constant.UIMsg.RefreshHealth, change);
            Mood.UIMsgAction = change => CoreHotFix.UI.SendUIMessage(Constant.UIMsg.RefreshMood, change);
            IQ.UIMsgAction = change => CoreHotFix.UI.SendUIMessage(Constant.UIMsg.RefreshIQ, change);
            EQ.UIMsgAction = change => CoreHotFix.UI.SendUIMessage(Constant.UIMsg.RefreshEQ, change);
            Looks.UIMsgAction = change => CoreHotFix.UI.SendUIMessage(Constant.UIMsg.RefreshLooks, change);
            Virtue.UIMsgAction = change => CoreHotFix.UI.SendUIMessage(Constant.UIMsg.RefreshVirtue, change);
            Money.UIMsgAction = change => CoreHotFix.UI.SendUIMessage(Constant.UIMsg.RefreshSelfMoney, change);
        }

        /// <summary>
        /// Writes the tombstone record of the player's life (LifeTombInfo), not uploaded yet, among the save's values
        /// under "{FullName}&amp;{Age}": name, age, cash, native place, children, mood, virtue, a summary, the trophies
        /// won, the looks and clothes, and the tombstone style in use.
        /// </summary>
        public void GenerateTombInfo()
        {
            var children = Children;
            var info = new LifeTombInfo
            {
                Name = FullName,
                Age = Age.Value,
                Money = Money.Value,
                NativePlace = HukouArea.FullAreaName,
                ChildrenName = children.Select(child => child.FullName).ToList(),
                Mood = Mood.Value,
                Virtue = Virtue.Value,
                LifeSummary = string.Format(CoreMain.Loc.GS("[LifeTombInfo.LifeSummary]"), FullName, Age.Value, Money.Value.MoneyFormat(), children.Count),
                TrophyGuids = DatabaseSet.GetDatabase<TrophyDatabase>().Trophies.Where(trophy => trophy.IsEarnedBy(this)).Select(trophy => trophy.GUID).ToList(),
                Avatar = Avatar.Clone(),
                Cloth = CurrentCloth.Clone(),
                TombstoneIdx = Life.CurrentLife.TombstonePanelIdx,
            };
            LifeWeekOrderHelper.UpdateValueInDB(FullName + "&" + Age.Value, JsonConvert.SerializeObject(info, ServerHelper.ServerJsonSetting));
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
            RollPreferences();
            EmotionalState = ev.LoverID != 0 ? EnumEmotionalState.Lover : ev.Age < 18 ? EnumEmotionalState.Child : EnumEmotionalState.Single;
        }

        /// <summary>Where the player stands in love; a child is single from 18.</summary>
        public EnumEmotionalState EmotionalState
        {
            get => m_EmotionalState == EnumEmotionalState.Child && Age.Value >= 18 ? EnumEmotionalState.Single : m_EmotionalState;
            internal set
            {
                m_EmotionalState = value;
                OnEmotionalStateChange?.Invoke(value);
            }
        }

        [JsonProperty]
        private EnumEmotionalState m_EmotionalState;

        /// <summary>True while the player carries a baby.</summary>
        [JsonProperty]
        public bool IsPregnant { get; internal set; }

        /// <summary>The stranger's data this player joined the life from; null for the family the life began with.</summary>
        [JsonProperty]
        public StrangerData StrangerInitData { get; private set; }

        /// <summary>
        /// Sets up a person who joins the life from a stranger's data: name, gender, age, looks and health drawn from
        /// its ranges, the other attributes rolled, living in a city of the region and level (the self player's city
        /// when it is one), with these parents and partner. isNpcInit rolls the cash too.
        /// </summary>
        public void InitPlayer(EnumAppellation appellation, EnumGender gender, EnumRegion region, EnumCityLevel cityLevel, int fatherId,
            int motherId, bool isSelf, StrangerData stranger, int loverId, bool isNpcInit, bool fromStranger)
        {
            var random = App.Make<IFixedRandom>();
            StrangerInitData = stranger;
            PersonalityName = stranger.PersonalityName;
            m_Avatar = stranger.Avatar?.Clone();
            m_CurrentCloth = stranger.ClothData?.Clone();
            FirstName = stranger.FirstName;
            LastName = stranger.LastName;
            Gender = gender;
            Appellation = isSelf ? EnumAppellation.Self : appellation;
            Age.Value = random.Range(stranger.AgeRange.x, stranger.AgeRange.y, true);
            Looks.Value = random.Range(stranger.Looks.x, stranger.Looks.y, true);
            Health.Value = random.Range(stranger.Health.x, stranger.Health.y, true);
            Mood.Value = random.Range(60, 100, true);
            IQ.Value = random.Range(20, 100, true);
            EQ.Value = random.Range(20, 100, true);
            Virtue.Value = random.Range(40, 80, true);
            Money.Value = isNpcInit ? random.Range(10, 200, true) * 1000L : 0;
            EmotionalState = stranger.EmotionalState;
            FatherID = fatherId;
            MotherID = motherId;
            LoverID = loverId;
            var self = SelfPlayer?.CurrentCityDefinition;
            var city = self != null && self.Region == region && self.Level == cityLevel
                ? self
                : DatabaseSet.GetDatabase<CityDatabase>().FindCity(region, cityLevel);
            CurrentArea = HukouArea = BirthArea = new AreaData(city.Region, city.Name);
            RollPreferences();
        }

        /// <summary>The favorability a parent gains when the self player goes to the blind date they arranged, or loses otherwise.</summary>
        private const int BlindDateFavor = 5;

        /// <summary>
        /// The player becomes this to the self player with value as the favorability; a partner met on a blind date
        /// (Partner) pairs with the self player, dating. Saved.
        /// </summary>
        public static void ChangeAppellation(LifePlayer player, EnumAppellation appellation, int value)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventPlayerAppellationChange>(player.ID);
            ev.FillData(appellation, value, false, false);
            player.ChangeAppellationLogic(appellation, value, false, false);
            if (appellation == EnumAppellation.Partner)
            {
                Couple(SelfPlayer, player, appellation, EnumEmotionalState.Dating);
            }
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The parent who arranged a blind date likes the self player more when they went (went), less when they ran away or refused.</summary>
        public static void MarriageBlindDate(LifePlayer parent, bool went)
        {
            int change = went ? BlindDateFavor : -BlindDateFavor;
            LifeEventHelper.ModifyPropertyValueEvent(parent, nameof(Favorability), change, change);
        }

        /// <summary>The player becomes this to the self player, with value as the favorability from then on.</summary>
        public void ChangeAppellationLogic(EnumAppellation appellation, int value, bool isShowDialog, bool isHistory)
        {
            Appellation = appellation;
            Favorability.Value = value;
            if (isHistory)
            {
                Life.CurrentLife.HistoryRecordAdd(GetNameAndAppellation());
            }
            if (isShowDialog)
            {
                DialogFactory.Dialog().SetTitle(FullName).AddText(GetNameAndAppellation()).AddOption(Constant.LocStr.OK).Show();
            }
        }

        /// <summary>
        /// The child starts dating (married: marries) the person partnerId, or breaks up with the partner, as an event
        /// for the caller to save.
        /// </summary>
        public static IEvent CreateChildMarriageEvent(LifePlayer child, bool isMarried, bool isDating, bool isBreakUp, int partnerId)
        {
            var partner = Find(partnerId);
            var ev = WingjoyEventsFactory.CreateEvent<EventChildMarriage>(child.ID);
            ev.PartnerID = partnerId;
            ev.IsMarried = isMarried;
            ev.IsDating = isDating;
            ev.IsBreakUp = isBreakUp;
            var state = isBreakUp ? EnumEmotionalState.Single : isMarried ? EnumEmotionalState.Lover : EnumEmotionalState.Dating;
            child.LoverID = isBreakUp ? 0 : partnerId;
            child.EmotionalState = state;
            if (partner != null)
            {
                partner.LoverID = isBreakUp ? 0 : child.ID;
                partner.EmotionalState = state;
            }
            return ev;
        }

        /// <summary>True when the player owns a home for a baby to grow up in.</summary>
        public bool CheckSelfHaveRoomForBaby()
        {
            return RealEstates.Count > 0;
        }

        /// <summary>The key of the place the player lives in (region and city).</summary>
        public string GetCurPlace()
        {
            return CurrentArea.Region + "_" + CurrentArea.CityName;
        }

        /// <summary>
        /// How well off the player is, 0 to 3: the cash (with the bank savings for the self player) under 10000,
        /// under 100000, under 1000000, or more.
        /// </summary>
        public int GetEconomicAbility()
        {
            long wealth = Money.Value + (IsPlayerSelf ? Life.CurrentLife.PlayerBank.Money : 0);
            return wealth < 10000 ? 0 : wealth < 100000 ? 1 : wealth < 1000000 ? 2 : 3;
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

        /// <summary>
        /// 招聘信息
        /// A job offered at the talent market: the career and job, the company offering it, the salary and whether
        /// the company is one of the city's big ones.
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

            /// <summary>The logo of a big company; the job's icon at a career's own company.</summary>
            public AssetReferenceSprite GetCompanySprite()
            {
                return IsBigCompany ? DatabaseSet.GetDatabase<CityCompanyDatabase>().FindCompany(Company)?.Icon : Job.Icon;
            }
        }

        /// <summary>
        /// 宠物数据
        /// A pet of a player: its species and breed, name, sex, age and years of life, attributes (favour towards its
        /// owner, mood, health, IQ, looks), illnesses, vaccines, sterilization, the dress it wears, the skills it has
        /// learnt, its parents and what it wishes for this year. Each attribute's change is raised on the event
        /// dispatcher as Constant.UIMsg.Pet…ChangeFormat (owner's ID, pet's ID) with the pet as sender.
        /// </summary>
        [JsonObject(MemberSerialization.OptIn)]
        public class PetData
        {
            private const int AttributeMax = 100;

            private const int AgeMax = 100;

            /// <summary>The pet's number among its owner's pets.</summary>
            [JsonProperty]
            public int Id { get; internal set; }

            [JsonProperty]
            public int OwnerId { get; internal set; }

            /// <summary>The GUID of the market pet it was bought or adopted as; empty for one born at home.</summary>
            [JsonProperty]
            public string MarketId { get; internal set; }

            [JsonProperty]
            public string Name { get; internal set; }

            [JsonProperty]
            public EnumPetGender Gender { get; internal set; }

            [JsonProperty]
            public string SpeciesId { get; internal set; }

            [JsonProperty]
            public string BreedId { get; internal set; }

            [JsonProperty]
            public IntField Age { get; private set; } = new IntField(0, 0, AgeMax);

            [JsonProperty]
            public IntField Favorbility { get; private set; } = new IntField(0, 0, AttributeMax);

            [JsonProperty]
            public IntField Mood { get; private set; } = new IntField(0, 0, AttributeMax);

            [JsonProperty]
            public IntField Health { get; private set; } = new IntField(0, 0, AttributeMax);

            [JsonProperty]
            public IntField IQ { get; private set; } = new IntField(0, 0, AttributeMax);

            [JsonProperty]
            public IntField Looks { get; private set; } = new IntField(0, 0, AttributeMax);

            /// <summary>The age the pet dies at.</summary>
            [JsonProperty]
            public int Lifetime { get; internal set; }

            /// <summary>What the pet cost its owner.</summary>
            [JsonProperty]
            public int BuyPrice { get; internal set; }

            [JsonProperty]
            public bool isDead { get; internal set; }

            [JsonProperty]
            public bool Sterilization { get; internal set; }

            /// <summary>The vaccines the pet has had, by the vaccine's GUID, with its age then.</summary>
            [JsonProperty]
            public Dictionary<string, int> VaccineDic { get; private set; } = new Dictionary<string, int>();

            /// <summary>The GUIDs of the illnesses the pet has.</summary>
            [JsonProperty]
            public List<string> Sicks { get; private set; } = new List<string>();

            /// <summary>The dress the pet wears; null for none.</summary>
            [JsonProperty]
            public PetDress CurDress { get; internal set; }

            [JsonProperty]
            public List<PetTrainData> TrainDatas { get; private set; } = new List<PetTrainData>();

            [JsonProperty]
            public int FatherOwnerId { get; internal set; }

            [JsonProperty]
            public int FatherPetId { get; internal set; }

            [JsonProperty]
            public int MotherOwnerId { get; internal set; }

            [JsonProperty]
            public int MotherPetId { get; internal set; }

            [JsonProperty]
            private EnumPetWill m_Will;

            [JsonProperty]
            private string m_WillItemGuid;

            public PetData()
            {
                BindFieldMessages();
            }

            /// <summary>The key of the pet's model and of its yearly behaviours: owner's ID and pet's ID.</summary>
            public string GetPetModelKey()
            {
                return OwnerId + "_" + Id;
            }

            /// <summary>The name with the owner's family name before it.</summary>
            public string GetFullName()
            {
                var owner = Find(OwnerId);
                return owner == null ? Name : owner.LastName + Name;
            }

            public PetSpecies GetSpeciesData()
            {
                return DatabaseSet.GetDatabase<PetDatabase>().FindSpecies(SpeciesId);
            }

            public PetBreed GetBreedData()
            {
                return DatabaseSet.GetDatabase<PetDatabase>().FindPetBreed(SpeciesId, BreedId);
            }

            /// <summary>The name with the breed and age, for lists.</summary>
            public string GetDesc()
            {
                return string.Format(CoreMain.Loc.GS("[Pet.DescFormat]"), Name, GetBreedData().Name, Age.Value);
            }

            /// <summary>The age and the breed.</summary>
            public string GetAgeBreedDesc()
            {
                return string.Format(CoreMain.Loc.GS("[Pet.AgeBreedFormat]"), Age.Value, GetBreedData().Name);
            }

            /// <summary>The talent kind of the pet's breed.</summary>
            public EnumPetCompatibility GetCompatibility()
            {
                return GetBreedData().Compatibility;
            }

            public List<PetSick> GetIhaveSicks()
            {
                var database = DatabaseSet.GetDatabase<PetSickDatabase>();
                return Sicks.ConvertAll(database.FindSick);
            }

            /// <summary>True when the pet wishes for something this year.</summary>
            public bool CheckWill()
            {
                return !isDead && m_Will != EnumPetWill.None;
            }

            public EnumPetWill GetWillType()
            {
                return m_Will;
            }

            /// <summary>The GUID of the toy or dress the pet wishes for.</summary>
            public string GetWillItemGuid()
            {
                return m_WillItemGuid;
            }

            /// <summary>The pet learns the skill, with no practice yet; saved as an event.</summary>
            public void PetLearnTrain(string trainGuid)
            {
                if (TrainDatas.Exists(o => o.PetTrainConfigGUID == trainGuid))
                {
                    return;
                }
                TrainDatas.Add(new PetTrainData { PetTrainConfigGUID = trainGuid });
                SavePetEvent(OwnerId, "LearnTrain", Id, 0);
            }

            /// <summary>The skills the pet has learnt, each with its proficiency in percent.</summary>
            public List<KeyValuePair<int, PetTrain>> GetAllTrainData()
            {
                return TrainDatas.ConvertAll(o => new KeyValuePair<int, PetTrain>(o.GetProficiencyPercent(), o.GetPetTrainConfig()));
            }

            /// <summary>The species of the pet.</summary>
            public EnumSpecies PetSpecies => Enum.Parse<EnumSpecies>(SpeciesId);

            /// <summary>
            /// The pet wins the medal at the contest: its owner gets the prize money (5000 for the champion, 3000 for
            /// the second, 1000 for the third) and the pet's mood rises (10, 6 or 3, and extraMood more); returns the
            /// prize.
            /// </summary>
            public long PetGetMedal(EnumGameMedal medal, int extraMood)
            {
                long prize = medal == EnumGameMedal.Champion ? 5000 : medal == EnumGameMedal.Silver ? 3000 : medal == EnumGameMedal.Copper ? 1000 : 0;
                int mood = medal == EnumGameMedal.Champion ? 10 : medal == EnumGameMedal.Silver ? 6 : medal == EnumGameMedal.Copper ? 3 : 0;
                Find(OwnerId).Money.Value += prize;
                Mood.Value += mood + extraMood;
                SavePetEvent(OwnerId, "Medal" + medal, Id, prize);
                return prize;
            }

            /// <summary>The attribute of this name (Age, Favorbility, Mood, Health, IQ, Looks); null for none.</summary>
            internal IntField GetIntField(string name)
            {
                var property = typeof(PetData).GetProperty(name);
                return property?.PropertyType == typeof(IntField) ? (IntField)property.GetValue(this) : null;
            }

            /// <summary>Sets what the pet wishes for: a toy or dress of this GUID, or nothing.</summary>
            internal void SetWill(EnumPetWill will, string itemGuid)
            {
                m_Will = will;
                m_WillItemGuid = itemGuid;
            }

            /// <summary>A wish is granted: the pet likes its owner more and wishes for nothing more this year.</summary>
            internal void FulfilWill(EnumPetWill will, string itemGuid)
            {
                if (m_Will == will && m_WillItemGuid == itemGuid)
                {
                    Favorbility.Value += 5;
                    Mood.Value += 5;
                    SetWill(EnumPetWill.None, null);
                }
            }

            private void BindFieldMessages()
            {
                Bind(Age, Constant.UIMsg.PetAgeChangeFormat);
                Bind(Favorbility, Constant.UIMsg.PetFavorbilityChangeFormat);
                Bind(Mood, Constant.UIMsg.PetMoodChangeFormat);
                Bind(Health, Constant.UIMsg.PetHealthChangeFormat);
                Bind(IQ, Constant.UIMsg.PetIQChangeFormat);
                Bind(Looks, Constant.UIMsg.PetLooksChangeFormat);
            }

            private void Bind(IntField field, string format)
            {
                field.UIMsgAction = change => string.Format(format, OwnerId, Id).LifeEventDispatcherRaiseEvent(this);
            }

            [OnDeserialized]
            private void OnDeserialized(StreamingContext context)
            {
                BindFieldMessages();
            }
        }

        /// <summary>
        /// 宠物训练数据
        /// A skill a pet has learnt and how well it has it, in percent.
        /// </summary>
        public class PetTrainData
        {
            public string PetTrainConfigGUID;

            public int Proficiency;

            public PetTrain GetPetTrainConfig()
            {
                return DatabaseSet.GetDatabase<PetTrainDataBase>().FindTrain(PetTrainConfigGUID);
            }

            public int GetProficiencyPercent()
            {
                return Math.Clamp(Proficiency, 0, 100);
            }
        }

        /// <summary>The most living pets a player keeps.</summary>
        public const int MaxPetNum = 6;

        /// <summary>The chance in percent that a healthy pet falls ill in a year.</summary>
        private const int PetSickChance = 15;

        [JsonProperty]
        private List<PetInteractItem> m_PetInteractItems = new List<PetInteractItem>();

        [JsonProperty]
        private int m_LastPetId;

        /// <summary>The pets of the player, the dead ones too.</summary>
        [JsonProperty]
        public List<PetData> HoldPets { get; private set; } = new List<PetData>();

        /// <summary>How many more living pets the player can keep.</summary>
        public int CalLeftPetLitterNum()
        {
            return MaxPetNum - HoldPets.Count(o => !o.isDead);
        }

        public bool CheckHaveAlivePet()
        {
            return HoldPets.Exists(o => !o.isDead);
        }

        /// <summary>The pets of the family's home: the player's own, then the father's and the mother's, the dead ones too.</summary>
        public List<PetData> GetAllPlayerPets()
        {
            var pets = new List<PetData>(HoldPets);
            foreach (var parent in new[] { Father, Mother })
            {
                if (parent != null)
                {
                    pets.AddRange(parent.HoldPets);
                }
            }
            return pets;
        }

        /// <summary>The living dogs of the player: the pets that can be walked.</summary>
        public List<PetData> GetCanWalkPets()
        {
            return HoldPets.FindAll(o => !o.isDead && o.GetSpeciesData().Name == "狗");
        }

        /// <summary>
        /// The player gets a pet (bought, adopted or born at home) for price from the cash; intimacy is added to its
        /// favour. Born pets name their parents by owner and ID.
        /// </summary>
        public static PetData GetPet(LifePlayer player, string speciesId, string breedId, string name, EnumPetGender gender,
            string marketId, int age, int favorbility, int mood, int iq, int health, int looks, int lifetime, int price,
            int intimacy, int fatherOwnerId = 0, int fatherPetId = 0, int motherOwnerId = 0, int motherPetId = 0)
        {
            var pet = new PetData
            {
                Id = ++player.m_LastPetId,
                OwnerId = player.ID,
                MarketId = marketId,
                Name = name,
                Gender = gender,
                SpeciesId = speciesId,
                BreedId = breedId,
                Lifetime = lifetime,
                BuyPrice = price,
                FatherOwnerId = fatherOwnerId,
                FatherPetId = fatherPetId,
                MotherOwnerId = motherOwnerId,
                MotherPetId = motherPetId,
            };
            pet.Age.Value = age;
            pet.Favorbility.Value = favorbility + intimacy;
            pet.Mood.Value = mood;
            pet.IQ.Value = iq;
            pet.Health.Value = health;
            pet.Looks.Value = looks;
            player.HoldPets.Add(pet);
            player.Money.Value -= price;
            SavePetEvent(player.ID, "GetPet", pet.Id, -price);
            RaiseHoldPetsChange(player);
            return pet;
        }

        /// <summary>The pet leaves the player for good.</summary>
        public static void AbandonPet(LifePlayer player, PetData pet)
        {
            player.HoldPets.Remove(pet);
            SavePetEvent(player.ID, "AbandonPet", pet.Id, 0);
            RaiseHoldPetsChange(player);
        }

        /// <summary>The player feeds the pet the food, paying price: the food's favour, mood and health go to the pet.</summary>
        public static void FeedPet(LifePlayer player, PetData pet, PetFood food, int price)
        {
            player.Money.Value -= price;
            pet.Favorbility.Value += food.FavorChange;
            pet.Mood.Value += food.MoodChange;
            pet.Health.Value += food.HealthChange;
            SavePetEvent(player.ID, "FeedPet", pet.Id, -price);
        }

        public static void ChangePetName(LifePlayer player, PetData pet, string name)
        {
            pet.Name = name;
            SavePetEvent(player.ID, "ChangePetName", pet.Id, 0);
            CoreHotFix.UI.SendUIMessage(string.Format(Constant.UIMsg.PetNameChangeFormat, pet.OwnerId, pet.Id), pet);
        }

        /// <summary>
        /// Counts what was done with the pet this year; the first three pats of a year make it like its owner a
        /// little more.
        /// </summary>
        public static void RecordPetBehavior(PetData pet, EnumPetBehavior behavior)
        {
            string key = "PetBehavior_" + pet.GetPetModelKey() + "_" + behavior;
            Life.CurrentLife.TriggerBehavior(key);
            if (behavior == EnumPetBehavior.Click && Life.CurrentLife.GetTriggerBehaviorCount(key) <= 3)
            {
                pet.Favorbility.Value++;
                SavePetEvent(pet.OwnerId, "Click", pet.Id, 0);
            }
        }

        /// <summary>
        /// A lesson of the skill: the chance is half the pet's IQ and 30 more, 20 more again when the skill is of
        /// the pet's talent; a good lesson adds 10 to 20 to the pet's proficiency, a poor one 2 to 5. The outcome is
        /// raised as Constant.UIMsg.PetTrainFailFormat with true for a good lesson.
        /// </summary>
        public static void TrainPet(PetData pet, string trainGuid)
        {
            var data = pet.TrainDatas.Find(o => o.PetTrainConfigGUID == trainGuid);
            var random = App.Make<IFixedRandom>();
            int chance = pet.IQ.Value / 2 + 30 + (data.GetPetTrainConfig().EnumPetCompatibility == pet.GetCompatibility() ? 20 : 0);
            bool success = CustomHelper.SatisfyProbility(chance);
            data.Proficiency = System.Math.Min(100, data.Proficiency + (success ? random.Range(10, 20, true) : random.Range(2, 5, true)));
            pet.Mood.Value -= 2;
            SavePetEvent(pet.OwnerId, "TrainPet", pet.Id, 0);
            string.Format(Constant.UIMsg.PetTrainFailFormat, pet.GetPetModelKey()).LifeEventDispatcherRaiseEvent(success);
        }

        /// <summary>A walk in the park: the pet's mood and health rise and it likes its owner more.</summary>
        public static void WalkPet(LifePlayer owner, PetData pet)
        {
            var random = App.Make<IFixedRandom>();
            pet.Mood.Value += random.Range(3, 6, true);
            pet.Health.Value += random.Range(1, 3, true);
            pet.Favorbility.Value += 2;
            SavePetEvent(owner.ID, "WalkPet", pet.Id, 0);
        }

        /// <summary>Grooms the pet with the project for price; false when the cash is short.</summary>
        public static bool PetHadGrooming(LifePlayer player, int price, int petId, PetGrooming grooming, PetGroomingProject project)
        {
            var pet = player.HoldPets.Find(o => o.Id == petId);
            if (pet == null || player.Money.Value < price)
            {
                return false;
            }
            player.Money.Value -= price;
            pet.Looks.Value += project.LooksChange;
            pet.Mood.Value += project.MoodChange;
            SavePetEvent(player.ID, "Grooming", petId, -price);
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Pet.GroomingFormat]"), pet.Name, grooming.Name, project.Name));
            return true;
        }

        /// <summary>Cures the pet of the illness for price: it is well of it and a third of the way back to full health.</summary>
        public static bool CurePetSick(LifePlayer player, int price, int petId, string sickGuid)
        {
            var pet = player.HoldPets.Find(o => o.Id == petId);
            if (pet == null || !pet.Sicks.Contains(sickGuid) || player.Money.Value < price)
            {
                return false;
            }
            player.Money.Value -= price;
            pet.Sicks.Remove(sickGuid);
            pet.Health.Value += (pet.Health.Max - pet.Health.Value) / 3;
            SavePetEvent(player.ID, "CureSick", petId, -price);
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Pet.CureSickFormat]"), pet.Name,
                DatabaseSet.GetDatabase<PetSickDatabase>().FindSick(sickGuid).Name));
            return true;
        }

        /// <summary>Gives the pet the vaccine for price; false when the cash is short or it had it.</summary>
        public static bool PetInjectVaccine(LifePlayer player, int price, int petId, string vaccineGuid)
        {
            var pet = player.HoldPets.Find(o => o.Id == petId);
            if (pet == null || pet.VaccineDic.ContainsKey(vaccineGuid) || player.Money.Value < price)
            {
                return false;
            }
            player.Money.Value -= price;
            pet.VaccineDic[vaccineGuid] = pet.Age.Value;
            SavePetEvent(player.ID, "Vaccine", petId, -price);
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Pet.VaccineFormat]"), pet.Name,
                DatabaseSet.GetDatabase<PetVaccineDatabase>().FindVaccine(vaccineGuid).Name));
            return true;
        }

        /// <summary>Sterilizes the pet for price; false when the cash is short or it is already.</summary>
        public static bool PetSterilize(LifePlayer player, int price, int petId)
        {
            var pet = player.HoldPets.Find(o => o.Id == petId);
            if (pet == null || pet.Sterilization || player.Money.Value < price)
            {
                return false;
            }
            player.Money.Value -= price;
            pet.Sterilization = true;
            SavePetEvent(player.ID, "Sterilize", petId, -price);
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Pet.SterilizeFormat]"), pet.Name));
            return true;
        }

        /// <summary>The toys or the dresses the player keeps.</summary>
        public List<PetInteractItem> GetMyPetInteractItems(EnumPetItem type)
        {
            return m_PetInteractItems.FindAll(o => o.ItemType == type);
        }

        /// <summary>Buys a toy or a dress for price into the bag; a toy lasts its table's number of games.</summary>
        public void GetPetInteractItem(string guid, EnumPetItem type, int price)
        {
            int durability = type == EnumPetItem.Play ? DatabaseSet.GetDatabase<PetInteractionDatabase>().FindPetInteraction(guid).Durability : 0;
            m_PetInteractItems.Add(new PetInteractItem { ItemGUID = guid, ItemType = type, Durability = durability });
            Money.Value -= price;
            SavePetEvent(ID, "Get" + type, 0, -price);
            RaisePetInteractItemChange(type);
        }

        /// <summary>
        /// Uses a kept toy or dress on the pet. A game with a toy brings the toy's favour and mood and uses it up by
        /// one game: true when it is worn out and gone. A dress is taken off any pet of the family that wears it and
        /// put on this one, which pleases it. A wish for the thing is granted.
        /// </summary>
        public bool UsePetInteractItem(string guid, EnumPetItem type, PetData pet)
        {
            var item = m_PetInteractItems.Find(o => o.ItemGUID == guid && o.ItemType == type);
            if (item == null)
            {
                return false;
            }
            bool destroy = false;
            if (type == EnumPetItem.Play)
            {
                var toy = DatabaseSet.GetDatabase<PetInteractionDatabase>().FindPetInteraction(guid);
                pet.Favorbility.Value += toy.FavorChange;
                pet.Mood.Value += toy.MoodChange;
                pet.FulfilWill(EnumPetWill.PlayInteractItem, guid);
                destroy = --item.Durability <= 0;
                if (destroy)
                {
                    m_PetInteractItems.Remove(item);
                }
            }
            else
            {
                var family = new List<LifePlayer> { this, Father, Mother };
                foreach (var other in family.Where(o => o != null).SelectMany(o => o.HoldPets))
                {
                    if (other.CurDress?.Guid == guid)
                    {
                        other.CurDress = null;
                    }
                }
                pet.CurDress = new PetDress { Guid = guid };
                pet.Mood.Value += 2;
                pet.FulfilWill(EnumPetWill.CanChangeDress, guid);
            }
            SavePetEvent(ID, "Use" + type, pet.Id, 0);
            if (destroy)
            {
                RaisePetInteractItemChange(type);
            }
            return destroy;
        }

        /// <summary>
        /// The pets' year: each living pet is a year older and dies past its years of life or with no health left;
        /// an illness takes its health, a healthy pet may fall ill with one it has no vaccine against, and it wishes
        /// anew for a toy or a dress of its species, or for nothing.
        /// </summary>
        internal void PetsNextYear(IFixedRandom random)
        {
            var sickDatabase = DatabaseSet.GetDatabase<PetSickDatabase>();
            var vaccineDatabase = DatabaseSet.GetDatabase<PetVaccineDatabase>();
            foreach (var pet in HoldPets.Where(o => !o.isDead))
            {
                pet.Age.Value++;
                foreach (var sick in pet.GetIhaveSicks())
                {
                    pet.Health.Value -= sick.HealthChange;
                }
                if (pet.Age.Value > pet.Lifetime || pet.Health.Value <= 0)
                {
                    pet.isDead = true;
                    Constant.UIMsg.PetDeadMsg.LifeEventDispatcherRaiseEvent(pet);
                    continue;
                }
                var prevented = pet.VaccineDic.Keys.Select(o => vaccineDatabase.FindVaccine(o)?.PreventSick).ToList();
                var catchable = sickDatabase.Tables.FindAll(o => o.SuitableSpecies.Contains(pet.SpeciesId) && !prevented.Contains(o.GUID));
                if (pet.Sicks.Count == 0 && catchable.Count > 0 && random.Range(0, 100) < PetSickChance)
                {
                    var sick = catchable.GetRandomElement(random);
                    pet.Sicks.Add(sick.GUID);
                    Constant.UIMsg.PetGetSickTip.LifeEventDispatcherRaiseEvent(new KeyValuePair<string, PetSick>(pet.Name, sick));
                }
                RollPetWill(pet, random);
            }
            if (IsPlayerSelf)
            {
                PetsHaveLitters(random);
            }
        }

        /// <summary>
        /// The self player's pets have their own litters, by the rule of the breeding at home: a female whose breed
        /// may breed, of the species' breeding age and not sterilised, with a male of her species of that age and not
        /// sterilised and not of her kin, has young with the chance of 100 less the gap of their favour, while the
        /// player keeps room for more pets (one to the room left, each of either parent's breed, their traits the
        /// parents' sum over 2 or 3). Told (PetAutoHaveBabyMsg, the dialog's text).
        /// </summary>
        private void PetsHaveLitters(IFixedRandom random)
        {
            bool CanBreed(PetData pet) => !pet.isDead && !pet.Sterilization && pet.Age.Value >= pet.GetSpeciesData().CanBreedingAge;
            int Trait(int father, int mother) => (father + mother) / random.Range(2, 4);
            foreach (var mother in HoldPets.Where(o => o.Gender == EnumPetGender.Female && CanBreed(o) && o.GetBreedData().CanPetBreeding).ToList())
            {
                var father = HoldPets.Find(o => o.Gender != EnumPetGender.Female && o.SpeciesId == mother.SpeciesId && CanBreed(o)
                    && CustomHelper.PetHaveBabaEthicalCheck(mother, o));
                if (father == null || CalLeftPetLitterNum() <= 0
                    || !CustomHelper.SatisfyProbility(100f - Math.Abs(father.Favorbility.Value - mother.Favorbility.Value)))
                {
                    continue;
                }
                int num = random.Range(1, CalLeftPetLitterNum());
                var names = mother.GetSpeciesData().SpeciesNameLibrary.GetRandomSpecificNumElement(num, random);
                for (int i = 0; i < num; i++)
                {
                    var breed = random.Range(0, 2) == 0 ? father.GetBreedData() : mother.GetBreedData();
                    GetPet(this, mother.SpeciesId, breed.GUID, names[i], random.Range(0, 2) == 0 ? EnumPetGender.Female : EnumPetGender.Male,
                        string.Empty, 0, Trait(father.Favorbility.Value, mother.Favorbility.Value), Trait(father.Mood.Value, mother.Mood.Value),
                        Trait(father.IQ.Value, mother.IQ.Value), Trait(father.Health.Value, mother.Health.Value),
                        Trait(father.Looks.Value, mother.Looks.Value), breed.LifetimeRange.RandomInRange(), 0, 0,
                        father.OwnerId, father.Id, mother.OwnerId, mother.Id);
                }
                Constant.UIMsg.PetAutoHaveBabyMsg.LifeEventDispatcherRaiseEvent(
                    string.Format(CoreMain.Loc.GS("[Pet.PetAutoHaveBabyFormat]"), mother.Name, father.Name, num));
            }
        }

        private static void RollPetWill(PetData pet, IFixedRandom random)
        {
            int roll = random.Range(0, 100);
            var toys = DatabaseSet.GetDatabase<PetInteractionDatabase>().Tables.FindAll(o => o.SuitableSpecies.Contains(pet.SpeciesId));
            var dresses = DatabaseSet.GetDatabase<PetDressUpDatabase>().Tables.FindAll(o => o.SuitableSpecies.Contains(pet.SpeciesId));
            if (roll < 30 && toys.Count > 0)
            {
                pet.SetWill(EnumPetWill.PlayInteractItem, toys.GetRandomElement(random).GUID);
            }
            else if (roll < 50 && dresses.Count > 0)
            {
                pet.SetWill(EnumPetWill.CanChangeDress, dresses.GetRandomElement(random).GUID);
            }
            else
            {
                pet.SetWill(EnumPetWill.None, null);
            }
        }

        private void RaisePetInteractItemChange(EnumPetItem type)
        {
            string.Format(Constant.UIMsg.PetInteractItemChangeFormat, ID, type).LifeEventDispatcherRaiseEvent();
        }

        private static void RaiseHoldPetsChange(LifePlayer player)
        {
            string.Format(Constant.UIMsg.HoldPetsChangeFormat, player.ID).LifeEventDispatcherRaiseEvent(player);
        }

        private static void SavePetEvent(int playerId, string action, int petId, long money)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventPet>(playerId);
            ev.FillData(action, petId, money);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The chance of a raise before comprehension and EQ count, in percent.</summary>
        private const int RaiseBaseChance = 20;

        /// <summary>The comprehension a year of work adds, before the IQ's share.</summary>
        private const int YearComprehension = 5;

        [JsonProperty]
        public CareerPath CareerPathData { get; private set; } = new CareerPath();

        /// <summary>The major of the player's university; empty for none.</summary>
        [JsonProperty]
        public string MajorName { get; internal set; }

        /// <summary>The university the player studies at or studied at; null for none.</summary>
        public string UniversityName => SchoolHistory.LastOrDefault(record => record.Stage == SchoolStage.CellegeStudent)?.Name;

        /// <summary>The age of retirement.</summary>
        private const int RetireAge = 60;

        /// <summary>What the player's life is about now, from the age, the job, the term and the school.</summary>
        public EnumLifeStatus LifeStatus
        {
            get
            {
                if (IsDead)
                {
                    return EnumLifeStatus.Dead;
                }
                if (IsPrisoner())
                {
                    return EnumLifeStatus.Prisoner;
                }
                if (CareerPathData.CurrentJobData != null || IsStar() || IsCarRacer())
                {
                    return EnumLifeStatus.Occupation;
                }
                if (IsStudent)
                {
                    return EnumLifeStatus.Student;
                }
                if (Age.Value < SchoolStartAge)
                {
                    return EnumLifeStatus.Child;
                }
                return Age.Value >= RetireAge ? EnumLifeStatus.Retired : EnumLifeStatus.NoJob;
            }
        }

        /// <summary>True while the player is in the city of the university studied at (a school goes with the family).</summary>
        public bool IsInUniversityArea()
        {
            var university = CurrentGrade >= EnumGrade.University1 ? LifeUniversity : null;
            return university == null || university.City == CurrentCityName;
        }

        /// <summary>True when the job can be done from where the player lives (a job of no place can be done anywhere, a star's or a racer's too).</summary>
        public bool IsCanWork()
        {
            var jobData = CareerPathData.CurrentJobData;
            return IsStar() || IsCarRacer() || jobData != null && (jobData.JobPlace.Count == 0 || jobData.JobPlace.Contains(CurrentCityName));
        }

        /// <summary>The comprehension (职业领悟) of the career, 0 for one never worked in.</summary>
        public int GetComprehensionValue(string careerId)
        {
            return CareerPathData.GetComprehension(careerId);
        }

        /// <summary>The job the player holds, as their card shows it (公司·职位); null when they have none.</summary>
        public string GetJobInfo()
        {
            var jobData = CareerPathData.CurrentJobData;
            if (jobData == null)
            {
                return null;
            }
            return string.IsNullOrEmpty(jobData.CompanyName) ? jobData.Name : jobData.CompanyName + "·" + jobData.Name;
        }

        /// <summary>The honours the career gave at the turn of this year.</summary>
        public List<LifeReward> GetCareerRewardsThisYear()
        {
            return CareerPathData.RewardsYear == Life.CurrentLife.GameTime ? new List<LifeReward>(CareerPathData.Rewards) : new List<LifeReward>();
        }

        /// <summary>A yearly salary in the range, both ends included.</summary>
        public static long GetRandomJobSalary(Vector2Int salaryRange)
        {
            return App.Make<IFixedRandom>().Range(salaryRange.x, salaryRange.y, true);
        }

        /// <summary>
        /// The jobs the talent market offers the player this time: up to bigCount at the big companies of the player's
        /// city, the rest at a career's own companies, count in all, each of one company once.
        /// </summary>
        public List<FindJobInfo> FindAvailableJobs(int count = 6, int bigCount = 2)
        {
            var random = App.Make<IFixedRandom>();
            var careers = DatabaseSet.GetDatabase<CareerDatabase>().Tables;
            var bigCompanies = DatabaseSet.GetDatabase<CityCompanyDatabase>().Tables.FindAll(company => company.CityName == CurrentCityName);
            var jobs = new List<FindJobInfo>();
            for (int tries = 0; jobs.Count < count && tries < count * 10; tries++)
            {
                bool big = jobs.Count(job => job.IsBigCompany) < bigCount && bigCompanies.Count > 0;
                var bigCompany = big ? bigCompanies.GetRandomElement(random) : null;
                var career = big ? bigCompany.Careers.GetRandomElement(random) : careers.GetRandomElement(random);
                string company = big ? bigCompany.Name : career.CompanyNames.GetRandomElement(random);
                var job = career.Jobs.GetRandomElement(random);
                if (jobs.All(other => other.Company != company))
                {
                    jobs.Add(new FindJobInfo(career, job, company, GetRandomJobSalary(job.SalaryRange), big));
                }
            }
            return jobs;
        }

        /// <summary>The player takes the job of the career at the company for the yearly salary; a freelance star's career ends with it.</summary>
        public static void PlayerGetJobEvent(LifePlayer player, string careerGuid, int jobId, string company, long salary)
        {
            var career = DatabaseSet.GetDatabase<CareerDatabase>().FindCareer(careerGuid);
            var job = career.Jobs[jobId];
            var jobData = new JobData
            {
                CareerId = careerGuid,
                JobId = jobId,
                Name = job.Name,
                CompanyName = company,
                Salary = salary,
                CareerType = career.CareerType,
                JobPlace = new List<string> { player.CurrentCityName },
            };
            player.CareerPathData.JobData.Add(jobData);
            player.CareerPathData.CurrentJobData = jobData;
            player.CareerPathData.BusinessCard = BusinessCard.Create(player, company);
            if (player.StarCore.StarState == EnumStarState.Freelancer)
            {
                player.StarCore.StarState = EnumStarState.None;
            }
            player.StartCareerProject(jobData);
            player.SaveCareerEvent("Hire");
        }

        public void PlayerGetJobEvent(string careerGuid, int jobId, string company, long salary)
        {
            PlayerGetJobEvent(this, careerGuid, jobId, company, salary);
        }

        /// <summary>
        /// The player asks for a raise: granted by a chance that grows with the comprehension of the job and the EQ,
        /// the salary then rises by 5% to 15%. True when granted; with record, the history tells of it.
        /// </summary>
        public static bool AskRaiseMoney(LifePlayer player, bool record)
        {
            var jobData = player.CareerPathData.CurrentJobData;
            if (jobData == null)
            {
                return false;
            }
            var random = App.Make<IFixedRandom>();
            double chance = RaiseBaseChance + Math.Min(1, player.CareerPathData.GetCurComprehensionPercent()) * 50 + player.EQ.Value / 5.0;
            bool granted = random.Range(0, 100) < chance;
            if (granted)
            {
                jobData.Salary += (long)Math.Round(jobData.Salary * random.Range(0.05, 0.15, true));
                player.SaveCareerEvent("Raise");
            }
            if (record)
            {
                Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS(granted ? "[Career.RaiseHistory]" : "[Career.RaiseFailHistory]"), jobData.CompanyName, jobData.Salary.MoneyFormat()));
            }
            return granted;
        }

        /// <summary>
        /// The player asks for the next job of the career: refused at the top, before the years the job asks, without
        /// full comprehension of the job, or without the IQ and EQ the next job asks; else promoted, at the next
        /// job's salary when it is more, and a project-based job starts a new project (NewProject). With record, the
        /// history tells of a promotion.
        /// </summary>
        public static EnumPromotionResult AskForPromotion(LifePlayer player, bool record)
        {
            var path = player.CareerPathData;
            var jobData = path.CurrentJobData;
            if (jobData == null)
            {
                return EnumPromotionResult.NoThisJob;
            }
            var career = path.GetCareer();
            var job = path.GetJob();
            if (job.Id + 1 >= career.Jobs.Count)
            {
                return EnumPromotionResult.TopLevel;
            }
            if (jobData.WorkYears < job.NeedWorkYears)
            {
                return EnumPromotionResult.NoWorkTime;
            }
            if (path.GetComprehension(jobData.CareerId) < job.Comprehension)
            {
                return EnumPromotionResult.NoEnoughExp;
            }
            var next = career.Jobs[job.Id + 1];
            if (player.IQ.Value < next.NeedIQ || player.EQ.Value < next.NeedEQ)
            {
                return EnumPromotionResult.NoThisJob;
            }
            jobData.JobId = next.Id;
            jobData.Name = next.Name;
            jobData.WorkYears = 0;
            jobData.Salary = Math.Max(jobData.Salary, GetRandomJobSalary(next.SalaryRange));
            bool newProject = jobData.CareerProject != null;
            if (newProject)
            {
                player.StartCareerProject(jobData);
            }
            player.SaveCareerEvent("Promotion");
            if (record)
            {
                Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Career.PromotionHistory]"), jobData.CompanyName, next.Name));
            }
            return newProject ? EnumPromotionResult.NewProject : EnumPromotionResult.Success;
        }

        /// <summary>The player leaves the job; refused in the year the player was hired. True when the player left.</summary>
        public bool Resignation()
        {
            var jobData = CareerPathData.CurrentJobData;
            if (jobData == null || jobData.HiredYear == Life.CurrentLife.GameTime)
            {
                return false;
            }
            CareerPathData.CurrentJobData = null;
            SaveCareerEvent("Resign");
            Life.CurrentLife.HistoryRecordAdd(string.Format(CoreMain.Loc.GS("[Career.ResignHistory]"), jobData.CompanyName, jobData.Name));
            return true;
        }

        /// <summary>
        /// A work thing of the current career ended: the comprehension changes by value and a thing done well counts
        /// for the year's honours. Returns its event, not saved yet.
        /// </summary>
        internal EventCareer CareerThingDone(int value, bool doneWell)
        {
            CareerPathData.AddComprehension(CareerPathData.CurrentJobData.CareerId, value);
            CareerPathData.DoneWellThisYear |= doneWell;
            return CreateCareerEvent("Thing");
        }

        /// <summary>
        /// The turn of the year for a working player: the salary is paid into the cash, the year counts in the job,
        /// the comprehension grows with the IQ, and the career's honours go to a player who did the year's work thing
        /// well.
        /// </summary>
        internal void CareerNextYear(int gameTime)
        {
            var path = CareerPathData;
            var jobData = path.CurrentJobData;
            path.Rewards.Clear();
            path.RewardsYear = gameTime;
            if (jobData == null)
            {
                return;
            }
            Money.Value += jobData.Salary;
            if (IsPlayerSelf)
            {
                Life.CurrentLife.RecordBill(EnumBillEntry.Salary, jobData.Salary);
            }
            jobData.WorkYears++;
            CareerProjectNextYear(jobData);
            path.AddComprehension(jobData.CareerId, YearComprehension + IQ.Value / 20);
            if (path.DoneWellThisYear)
            {
                int comprehension = path.GetComprehension(jobData.CareerId);
                path.Rewards.AddRange(path.GetCareer().Honors.Where(honor => comprehension >= honor.MinComprehension)
                    .Select(honor => new LifeReward { Name = honor.Name, BackGround = honor.BackGround }));
            }
            path.DoneWellThisYear = false;
            SaveCareerEvent("Year");
        }

        private void SaveCareerEvent(string action)
        {
            var events = WingjoyEventCache.GetEventList();
            events.Add(CreateCareerEvent(action));
            App.Make<IEventStore>().Save(events);
            if (action != "Year")
            {
                string.Format(Constant.UIMsg.PlayerCurrentJobChangeFormat, ID).LifeEventDispatcherRaiseEvent();
            }
        }

        private EventCareer CreateCareerEvent(string action)
        {
            var jobData = CareerPathData.CurrentJobData;
            var ev = WingjoyEventsFactory.CreateEvent<EventCareer>(ID);
            ev.FillData(action, jobData?.CareerId, jobData?.JobId ?? -1, jobData?.Salary ?? 0,
                jobData == null ? 0 : CareerPathData.GetComprehension(jobData.CareerId));
            return ev;
        }

        /// <summary>The answer to a request for promotion; the hidden-profession screen names some of them otherwise.</summary>
        public enum EnumPromotionResult
        {
            Success,
            NoThisJob,
            NoEnoughExp,
            NoWorkTime,
            TopLevel,
            NewProject,
            Illegal = NoThisJob,
            LackOfExp = NoEnoughExp,
            LackOfCareerYear = NoWorkTime,
        }

        /// <summary>
        /// 职业生涯
        /// The jobs a player has held, the current one (null while not employed), the comprehension and core value of
        /// each career worked in, the business card, the honours given at the turn of the year, and what the last
        /// project and company benefit came to.
        /// </summary>
        public class CareerPath
        {
            public List<JobData> JobData = new List<JobData>();

            public JobData CurrentJobData;

            public Dictionary<string, int> Comprehensions = new Dictionary<string, int>();

            /// <summary>The core value (学术声望 …) of each project-based career worked in.</summary>
            public Dictionary<string, int> CoreValues = new Dictionary<string, int>();

            public BusinessCard BusinessCard;

            /// <summary>What finishing the last project came to.</summary>
            public string ProjectResultDesc;

            /// <summary>The company benefit about to be taken, and what the last one taken came to.</summary>
            public string BenefitGuid;

            public string BenefitResultDesc;

            /// <summary>Whether a work thing of this year went well.</summary>
            public bool DoneWellThisYear;

            public List<LifeReward> Rewards = new List<LifeReward>();

            /// <summary>The year (Life.GameTime) the rewards were given.</summary>
            public int RewardsYear = -1;

            public Career GetCareer()
            {
                return CurrentJobData == null ? null : DatabaseSet.GetDatabase<CareerDatabase>().FindCareer(CurrentJobData.CareerId);
            }

            public Job GetJob()
            {
                return GetCareer()?.Jobs[CurrentJobData.JobId];
            }

            /// <summary>The full years in the current job.</summary>
            public int CurrentJobWorkTime()
            {
                return CurrentJobData?.WorkYears ?? 0;
            }

            /// <summary>The comprehension of the current career as a share of what the current job asks.</summary>
            public double GetCurComprehensionPercent()
            {
                var job = GetJob();
                return job == null || job.Comprehension <= 0 ? 1 : (double)GetComprehension(CurrentJobData.CareerId) / job.Comprehension;
            }

            public int GetComprehension(string careerId)
            {
                return careerId != null && Comprehensions.TryGetValue(careerId, out int value) ? value : 0;
            }

            internal void AddComprehension(string careerId, int value)
            {
                Comprehensions[careerId] = Math.Max(0, GetComprehension(careerId) + value);
            }

            public int GetCoreValue(string careerId)
            {
                return CoreValues.TryGetValue(careerId, out int value) ? value : 0;
            }

            internal void AddCoreValue(string careerId, int value)
            {
                CoreValues[careerId] = GetCoreValue(careerId) + value;
            }
        }

        /// <summary>
        /// 工作
        /// A job held: the career and job, its name, the company, the yearly salary, the career's kind, the cities it
        /// is done in, the full years worked in it and the year (Life.GameTime) of hiring.
        /// </summary>
        public class JobData
        {
            public string CareerId;

            public int JobId;

            public string Name;

            public string CompanyName;

            public long Salary;

            public EnumCareerType CareerType;

            public List<string> JobPlace = new List<string>();

            public int WorkYears;

            public int HiredYear = Life.CurrentLife?.GameTime ?? 0;

            /// <summary>The play and project template of a project-based job, and its project (null for other jobs).</summary>
            public string CareerPlayId;

            public string CareerProjectId;

            public CareerProject CareerProject;

            public int FinishedProjects;
        }

        /// <summary>The player's prison term and points; its records hold the sentences served.</summary>
        [JsonProperty]
        public InPrisonData InPrisonData { get; private set; } = new InPrisonData();

        /// <summary>True while the player serves a term.</summary>
        public bool IsPrisoner()
        {
            return InPrisonData.CurPrisonterm > 0;
        }

        /// <summary>The prison points change by score (a cost is negative, never below 0), saved.</summary>
        public void EventPrisonScore(int score)
        {
            InPrisonData.Score = Math.Max(0, InPrisonData.Score + score);
            SavePrisonEvent(score, 0);
        }

        /// <summary>The years left of the term change by years (a commutation is negative, never below 0), saved.</summary>
        public void EventPrisonTime(int years)
        {
            InPrisonData.CurPrisonterm = Math.Max(0, InPrisonData.CurPrisonterm + years);
            SavePrisonEvent(0, years);
        }

        private void SavePrisonEvent(int score, int years)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventPrison>(ID);
            ev.FillData(score, years, InPrisonData.Score, InPrisonData.CurPrisonterm);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The core value (学术声望 …) of the current career.</summary>
        public int CareerCoreValue => CareerPathData.CurrentJobData == null ? 0 : CareerPathData.GetCoreValue(CareerPathData.CurrentJobData.CareerId);

        /// <summary>How the career is played; null for a career without projects.</summary>
        public static CareerPlayTemplate GetCareerPlay(string careerId)
        {
            return DatabaseSet.GetDatabase<CareerPlayDatabase>().FindPlayByCareer(careerId);
        }

        /// <summary>The card is played on the step of the job's project: its resources and values are added.</summary>
        public static void UseCareerCard(LifePlayer player, JobData jobData, CareerCard careerCard, int stepIndex)
        {
            var project = jobData.CareerProject;
            project.ResourceNum += careerCard.ResourceCost;
            string.Format("Player{0}RefreshCareerProjectResource", player.ID).LifeEventDispatcherRaiseEvent(project.ResourceNum);
            var play = GetCareerPlay(jobData.CareerId);
            player.WorkOnProject(careerCard.Title, careerCard.Value1Result, careerCard.Value2Result,
                string.Format("{0}带领团队{1}，{2}+{3}，{4}+{5}。\n", project.ManagerName, careerCard.Title, play.ProjectValueName1,
                    careerCard.Value1Result, play.ProjectValueName2, careerCard.Value2Result));
        }

        /// <summary>The player works the step alone: all the team's resources go, the values rise by value1 and value2.</summary>
        public static void UseSelfWorkingCard(LifePlayer player, int value1, int value2, int stepIndex)
        {
            var project = player.CareerPathData.CurrentJobData.CareerProject;
            project.ResourceNum = 0;
            var play = GetCareerPlay(player.CareerPathData.CurrentJobData.CareerId);
            player.WorkOnProject("亲自上阵", value1, value2,
                string.Format("你亲自上阵，{0}+{1}，{2}+{3}。\n", play.ProjectValueName1, value1, play.ProjectValueName2, value2));
        }

        /// <summary>The team's resources change by value (a cost is negative), saved.</summary>
        public static void ModifyCareerProjectResourceNum(LifePlayer player, int value)
        {
            var project = player.CareerPathData.CurrentJobData.CareerProject;
            project.ResourceNum += value;
            SaveCareerProject(player, "Resource");
            string.Format("Player{0}RefreshCareerProjectResource", player.ID).LifeEventDispatcherRaiseEvent(project.ResourceNum);
        }

        /// <summary>One more project finished in the job.</summary>
        public static void CareerProjectFinish(JobData jobData)
        {
            jobData.FinishedProjects++;
        }

        /// <summary>The project of the template is finished: the career's core value grows by what it brings; the history tells of it.</summary>
        public static void FinishProject(LifePlayer player, CareerProjectTemplate template, int stepIndex)
        {
            var path = player.CareerPathData;
            var play = GetCareerPlay(path.CurrentJobData.CareerId);
            path.AddCoreValue(path.CurrentJobData.CareerId, template.CoreValueReward);
            path.ProjectResultDesc = string.Format("项目「{0}」顺利完成，{1}+{2}", template.Name, play.CoreValueName, template.CoreValueReward);
            Life.CurrentLife.HistoryRecordAdd(path.ProjectResultDesc);
            CoreHotFix.UI.SendUIMessage(Constant.UIMsg.RefreshSelfCoreValue);
        }

        /// <summary>The self player is done with the finished project: a new one comes with the next year.</summary>
        public static void ClearFinshedCareerProject()
        {
            var player = SelfPlayer;
            player.CareerPathData.CurrentJobData.CareerProject.Finished = true;
            SaveCareerProject(player, "Finish");
        }

        /// <summary>The comprehension of the current career grows by exp, saved.</summary>
        public static void CareerExp(LifePlayer player, int exp)
        {
            var path = player.CareerPathData;
            path.AddComprehension(path.CurrentJobData.CareerId, exp);
            SaveCareerProject(player, "Exp");
            string.Format(Constant.UIMsg.RefreshComprehensionFormat, player.ID, path.CurrentJobData.CareerId)
                .LifeEventDispatcherRaiseEvent(path.GetComprehension(path.CurrentJobData.CareerId));
        }

        /// <summary>What finishing the last project came to.</summary>
        public string GetCareerProjectFinishiResultDesc()
        {
            return CareerPathData.ProjectResultDesc;
        }

        /// <summary>The benefit about to be taken, so that its result can be told.</summary>
        public void PreRecordBenefitResult(string benefitGuid)
        {
            CareerPathData.BenefitGuid = benefitGuid;
        }

        /// <summary>The player takes the company's benefit: its results change the player's attributes, saved.</summary>
        public static void UseCompanyBenefit(LifePlayer player, CompanyBenefit benefit)
        {
            var events = WingjoyEventCache.GetEventList();
            var changes = new List<string>();
            foreach (var result in benefit.Results)
            {
                var ev = LifeEventHelper.ModifyIntProperty(player, result.Property, result.Min, result.Max, -1, -1);
                events.Add(ev);
                changes.Add(string.Format("{0}{1:+#;-#;0}", CoreMain.Loc.GS("[LifePlayer." + result.Property + "]"), ev.Value));
            }
            App.Make<IEventStore>().Save(events);
            player.CareerPathData.BenefitResultDesc = string.Join("\n", changes);
            Life.CurrentLife.HistoryRecordAdd(string.Format("你享受了公司福利「{0}」。", benefit.Title));
        }

        /// <summary>What the last benefit taken came to, a line an attribute.</summary>
        public string GetChooseBenefitResultDesc()
        {
            return CareerPathData.BenefitResultDesc;
        }

        /// <summary>A new project for the job, of its career's play (none for a career without projects).</summary>
        internal void StartCareerProject(JobData jobData)
        {
            var play = GetCareerPlay(jobData.CareerId);
            if (play == null)
            {
                return;
            }
            var template = play.Projects.GetRandomElement(App.Make<IFixedRandom>());
            jobData.CareerPlayId = play.GUID;
            jobData.CareerProjectId = template.GUID;
            jobData.CareerProject = CareerProject.Create(play, template);
        }

        /// <summary>
        /// The turn of the year for the project: a year less to go; a finished or expired project gives way to a new
        /// one, and the screen is told whether it expired.
        /// </summary>
        private void CareerProjectNextYear(JobData jobData)
        {
            var project = jobData.CareerProject;
            if (project == null)
            {
                return;
            }
            project.YearLimit--;
            if (project.Finished || project.YearLimit <= 0)
            {
                bool expired = !project.Finished;
                StartCareerProject(jobData);
                string.Format("Player{0}RefreshCareerProject", ID).LifeEventDispatcherRaiseEvent(expired);
            }
        }

        private void WorkOnProject(string cardTitle, int value1, int value2, string procedure)
        {
            var project = CareerPathData.CurrentJobData.CareerProject;
            int pre1 = project.CurProjectValue1;
            int pre2 = project.CurProjectValue2;
            project.CurProjectValue1 += value1;
            project.CurProjectValue2 += value2;
            project.ProcedureDesc.Add(procedure);
            project.CardChoosed.Add(new CareerProject.CardChooseProgress { CardTitle = cardTitle, Progress = project.GetTotalProgress() });
            Life.CurrentLife.TriggerBehavior("CareerChooseOneCard");
            SaveCareerProject(this, "Card");
            string.Format("Player{0}RefreshCareerProjectValue1", ID).LifeEventDispatcherRaiseEvent(new KeyValuePair<int, int>(pre1, project.CurProjectValue1));
            string.Format("Player{0}RefreshCareerProjectValue2", ID).LifeEventDispatcherRaiseEvent(new KeyValuePair<int, int>(pre2, project.CurProjectValue2));
            string.Format("Player{0}ProcedureDescRefresh", ID).LifeEventDispatcherRaiseEvent(new List<string> { procedure });
            string.Format("Player{0}CareerCardChoose", ID).LifeEventDispatcherRaiseEvent();
        }

        internal static void SaveCareerProject(LifePlayer player, string action)
        {
            var events = WingjoyEventCache.GetEventList();
            events.Add(player.CreateCareerEvent(action));
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The variety-show ability (综艺), trained in the star career.</summary>
        [JsonProperty]
        public IntField VarietyAbility { get; private set; } = new IntField(0, 0, AttributeMax);

        [JsonProperty]
        public StarCoreValue StarCore { get; private set; } = new StarCoreValue();

        /// <summary>True for a star on their own or under contract.</summary>
        public bool IsStar()
        {
            return StarCore.StarState == EnumStarState.Freelancer || StarCore.StarState == EnumStarState.Employee;
        }

        /// <summary>
        /// The contract levels an entertainment company may offer the player: a trainee's to anyone under 30, a new
        /// artist's from 50 heat or a trained ability over 40, an artist's from 200 heat, a first-line artist's from
        /// 800 heat.
        /// </summary>
        public List<EnumContractLv> SupplyContract()
        {
            var levels = new List<EnumContractLv>();
            int heat = StarCore.Heat.Value;
            if (Age.Value < 30)
            {
                levels.Add(EnumContractLv.Trainee);
            }
            if (heat >= 50 || StarCore.GetBestAbility(this) > 40)
            {
                levels.Add(EnumContractLv.First);
            }
            if (heat >= 200)
            {
                levels.Add(EnumContractLv.Normal);
            }
            if (heat >= 800)
            {
                levels.Add(EnumContractLv.Key);
            }
            return levels;
        }

        /// <summary>The contract level's name (练习生合约 …).</summary>
        public string GetContractLvDesc(EnumContractLv contractLv)
        {
            return CoreMain.Loc.GS("[EnumContractLv." + contractLv + "]");
        }

        /// <summary>The player signs the contract of the level with the company: a star under contract, with its salary and a first requirement.</summary>
        public static void SignContract(LifePlayer player, StarFindCompanyInfo company, EnumContractLv contractLv)
        {
            player.StarCore.StarState = EnumStarState.Employee;
            player.StarCore.Contract = new StarCareer
            {
                CompanyName = company.Name,
                ContractLv = contractLv,
                Salary = company.GetSalary(contractLv),
                CompanyReq = DatabaseSet.GetDatabase<StarCareerDatabase>().DrawCompanyReq(),
            };
            player.StarCore.BusinessCard = BusinessCard.Create(player, company.Name);
            player.StarCore.Save(player, "SignContract");
            Life.CurrentLife.HistoryRecordAdd(string.Format("你与{0}签订了{1}。", company.Name, player.GetContractLvDesc(contractLv)));
        }

        /// <summary>
        /// A star under contract asks the company for a raise: granted with a chance of 20% and 10% more a heat level,
        /// by 5% to 20% of the salary (raisePercent 0 when refused).
        /// </summary>
        public static (bool satisfyRaise, int raisePercent) TryRaiseStarSalary(LifePlayer player)
        {
            var contract = player.StarCore.Contract;
            if (contract == null || !CustomHelper.SatisfyProbility(20 + 10 * (int)player.StarCore.StarHeatLv))
            {
                return (false, 0);
            }
            int percent = App.Make<IFixedRandom>().Range(5, 20, true);
            contract.Salary += contract.Salary * percent / 100;
            player.StarCore.Save(player, "TryRaiseStarSalary");
            string.Format(Constant.UIMsg.StarSalaryChangeFormat, player.ID).LifeEventDispatcherRaiseEvent();
            return (true, percent);
        }

        /// <summary>The company's guidance raises an ability by 2 to 5; what came of it.</summary>
        public static string CompanyGetGuide(LifePlayer player)
        {
            player.StarCore.RaiseAbility(player, 2, 5, out string name, out int value);
            return string.Format("公司为你安排了{0}方面的指导，你的{0}提升了{1}点", name, value);
        }

        /// <summary>Professional guidance raises an ability by 3 to 6 (strengthDes: which); what came of it.</summary>
        public static string StarProGuide(LifePlayer player, out string strengthDes)
        {
            player.StarCore.RaiseAbility(player, 3, 6, out strengthDes, out int value);
            return string.Format("专业指导让你的{0}提升了{1}点", strengthDes, value);
        }

        /// <summary>The company's night party: the mood rises and the star is seen, 5 to 15 heat; what came of it.</summary>
        public static string GoCompanyNightParty(LifePlayer player)
        {
            LifeEventHelper.ModifyPropertyValueEvent(player, nameof(Mood), 2, 5);
            int heat = App.Make<IFixedRandom>().Range(5, 15, true);
            player.StarCore.AddHeat(player, heat, "GoCompanyNightParty");
            return string.Format("你参加了公司的晚会，结识了不少圈内人，热度提升了{0}", heat);
        }

        /// <summary>The practice room raises an ability by 1 to 3 at a little health; what came of it.</summary>
        public static string StarPractice(LifePlayer player)
        {
            LifeEventHelper.ModifyPropertyValueEvent(player, nameof(Health), -2, 0);
            player.StarCore.RaiseAbility(player, 1, 3, out string name, out int value);
            return string.Format("你在练习室苦练{0}，{0}提升了{1}点", name, value);
        }

        /// <summary>The company's requirement is met: the heat it brings is added and the requirement is done.</summary>
        public static void StarFinishCompanyReq(LifePlayer player)
        {
            var contract = player.StarCore.Contract;
            var req = contract.CompanyReq;
            contract.CompanyReq = null;
            player.StarCore.AddHeat(player, req.RewardHeat, "StarFinishCompanyReq");
            Life.CurrentLife.HistoryRecordAdd(string.Format("你完成了{0}的要求：{1}", contract.CompanyName, req.ReqDesc));
        }

        /// <summary>The star core's value of this name (Heat, StarWeight) changes by value; saved.</summary>
        public static void ModifyStarCoreFieldEvent(LifePlayer player, string fieldName, int value)
        {
            var core = player.StarCore;
            ((IntField)typeof(StarCoreValue).GetField(fieldName).GetValue(core)).Value += value;
            core.Save(player, "ModifyStarCoreField");
            string.Format(fieldName == nameof(StarCoreValue.Heat) ? Constant.UIMsg.StarHeatChangeFormat : Constant.UIMsg.StarWeightChangeFormat, player.ID)
                .LifeEventDispatcherRaiseEvent();
        }

        /// <summary>The star plays the face card of the year, for its star weight; saved.</summary>
        public static void ChooseFaceEffect(LifePlayer player, EnumFaceEffect faceEffect)
        {
            var core = player.StarCore;
            int cost = StarCoreValue.FaceEffectCost(faceEffect);
            core.StarWeight.Value -= cost;
            core.WeightFace = new StarWeightFace { FaceEffect = faceEffect, Cost = cost };
            core.Save(player, "ChooseFaceEffect");
            string.Format(Constant.UIMsg.StarWeightChangeFormat, player.ID).LifeEventDispatcherRaiseEvent();
        }

        /// <summary>The star's piece moves to the cell of the schedule board; saved.</summary>
        public static void StarPieceUpdate(LifePlayer player, int pieceIndex)
        {
            player.StarCore.PieceIndex = pieceIndex;
            player.StarCore.Save(player, "StarPieceUpdate");
        }

        /// <summary>The company's requirement has been shown by itself.</summary>
        public static void ShowComReq(LifePlayer player)
        {
            player.StarCore.Contract.CompanyReq.HadAutoShow = true;
        }

        /// <summary>The star leaves the company, paying the termination fund, and goes on alone; saved.</summary>
        public static void StarTermination(LifePlayer player)
        {
            var core = player.StarCore;
            long fund = core.CalTerminationFund();
            string company = core.Contract.CompanyName;
            core.Contract = null;
            core.StarState = EnumStarState.Freelancer;
            if (fund > 0)
            {
                player.MoneyModifyEvent(-fund);
            }
            core.Save(player, "StarTermination");
            Life.CurrentLife.HistoryRecordAdd(string.Format("你与{0}解约，支付违约金{1}元，成为了自由艺人。", company, fund.MoneyFormat()));
            string.Format(Constant.UIMsg.StarSalaryChangeFormat, player.ID).LifeEventDispatcherRaiseEvent();
        }

        /// <summary>The turn of the year for a star (StarCoreValue.NextYear), and a contract pays its salary.</summary>
        internal void StarNextYear()
        {
            StarCore.NextYear(this);
            if (StarCore.Contract != null)
            {
                Money.Value += StarCore.Contract.Salary;
                StarCore.Save(this, "Salary");
            }
        }

        /// <summary>
        /// 家庭培养项目
        /// A course of family training a relative is sent to: its name, icon and words, its fee, the years it takes
        /// and the years left of it.
        /// </summary>
        public class DoingFamilyTrainingThing
        {
            public string GUID;

            public string Name;

            public AssetReferenceSprite Icon;

            public string Description;

            public long Cost;

            public int NeedYear;

            public int RemainingYears;

            public AssetReferenceSprite GetIcon()
            {
                return Icon;
            }

            public string GetDescription()
            {
                return Description;
            }
        }

        /// <summary>The courses of family training the player attends.</summary>
        [JsonProperty]
        public List<DoingFamilyTrainingThing> DoingFamilyTrainingThings { get; private set; } = new List<DoingFamilyTrainingThing>();

        /// <summary>Raised when the player's love state changes.</summary>
        public Action<EnumEmotionalState> OnEmotionalStateChange;

        /// <summary>The youngest one may confess love at.</summary>
        private const int LoveAge = 20;

        /// <summary>The words of a confession.</summary>
        public enum ConfessionResult
        {
            success,
            fail,
            unWilling,
            hadMarried,
            hadLover,
            othHadLover,
            othNot20,
            self20,
        }

        /// <summary>How trying for a baby went.</summary>
        public enum GiveBirthResult
        {
            AuthorityPregnant,
            BelongPregnant,
            NotEnoughHome,
            SuccessStartPregnant,
            FailStartPregnant,
        }

        /// <summary>How urging a married child to have a baby went.</summary>
        public enum EnumChildBirthResult
        {
            statusNotComplete,
            success,
            fail,
        }

        /// <summary>The name of the player's personality (性格).</summary>
        [JsonProperty]
        public string PersonalityName { get; private set; }

        /// <summary>The player's personality; null when none was given.</summary>
        public PersonalityDatabase.Personality CurrentPersonality =>
            DatabaseSet.GetDatabase<PersonalityDatabase>().Personalities.Find(p => p.Name == PersonalityName);

        /// <summary>True when the player's appellation is of the group of this name (家人, 亲戚, 朋友).</summary>
        public bool IsRelatives(string groupName)
        {
            return DatabaseSet.GetDatabase<FamilyDatabase>().GetAppellationGroupByName(groupName).Contains(Appellation);
        }

        /// <summary>True when the player has no job.</summary>
        public bool CareerIsEmpty()
        {
            return CareerPathData.CurrentJobData == null;
        }

        /// <summary>
        /// Someone proposed to this (single) player for a blind date the self player arranges: of the other gender and
        /// about as old, not yet in the life (the panel makes the chosen one a player).
        /// </summary>
        public LifePlayer GetPlayerForMarriage()
        {
            var stranger = CustomHelper.GetBlindDataNpcData(this, Gender == EnumGender.Male ? EnumGender.Female : EnumGender.Male, Age.Value);
            var candidate = new LifePlayer();
            candidate.InitPlayer(EnumAppellation.OtherPlayer, stranger.data.Gender, CurrentRegion, CurrentCityLevel, 0, 0, false, stranger.data, 0, false, true);
            return candidate;
        }

        /// <summary>
        /// The self player confesses love to other: refused outright when either is under 20, when the self player is
        /// married or has a lover, or other has one; other is unwilling below 60 favorability; else other says yes with
        /// the favorability's chance and a tenth of the self player's looks; a no costs 5 favorability.
        /// </summary>
        public static ConfessionResult Confession(LifePlayer other)
        {
            var self = SelfPlayer;
            var result = self.Age.Value < LoveAge ? ConfessionResult.self20
                : other.Age.Value < LoveAge ? ConfessionResult.othNot20
                : self.Lover != null && (self.Lover.Appellation == EnumAppellation.Husband || self.Lover.Appellation == EnumAppellation.Wife) ? ConfessionResult.hadMarried
                : self.Lover != null ? ConfessionResult.hadLover
                : other.LoverID != 0 ? ConfessionResult.othHadLover
                : other.Favorability.Value < 60 ? ConfessionResult.unWilling
                : CustomHelper.SatisfyProbility(other.Favorability.Value - 20 + self.Looks.Value / 10) ? ConfessionResult.success
                : ConfessionResult.fail;
            if (result == ConfessionResult.success)
            {
                Couple(self, other, other.Gender == EnumGender.Male ? EnumAppellation.Boyfriend : EnumAppellation.Girlfriend, EnumEmotionalState.Dating);
            }
            else if (result == ConfessionResult.fail)
            {
                other.Favorability.Value -= 5;
            }
            SaveRelation(self, "Confession_" + result, other, 0);
            return result;
        }

        /// <summary>The self player proposes to the lover: yes with the favorability's chance (engaged, 5 more favorability); a no costs 10.</summary>
        public static bool Propose(LifePlayer lover)
        {
            bool yes = CustomHelper.SatisfyProbility(lover.Favorability.Value);
            if (yes)
            {
                lover.Appellation = lover.Gender == EnumGender.Male ? EnumAppellation.Fiance : EnumAppellation.Fiancee;
                lover.Favorability.Value += 5;
            }
            else
            {
                lover.Favorability.Value -= 10;
            }
            SaveRelation(SelfPlayer, yes ? "Propose" : "ProposeRefused", lover, 0);
            return yes;
        }

        /// <summary>The self player breaks off the engagement; a fiancé(e) who likes the player 90 or more talks them out of it half the time.</summary>
        public static bool CancelEngagement(LifePlayer fiance)
        {
            return Part(fiance, "CancelEngagement", 90);
        }

        /// <summary>The self player breaks up with the lover; a lover who likes the player 90 or more talks them out of it half the time.</summary>
        public static bool BreakUp(LifePlayer lover)
        {
            return Part(lover, "BreakUp", 90);
        }

        /// <summary>How many times the player has divorced.</summary>
        [JsonProperty]
        public int DivorceTimes { get; internal set; }

        /// <summary>
        /// The self player divorces the spouse; a spouse who likes the player 80 or more refuses half the time. The
        /// spouse takes half the self player's cash.
        /// </summary>
        public static UniTask<bool> Divorce(LifePlayer spouse)
        {
            long share = Math.Max(0, SelfPlayer.Money.Value / 2);
            bool done = Part(spouse, nameof(Divorce), 80, share);
            if (done && share > 0)
            {
                SelfPlayer.MoneyModifyEvent(-share);
                spouse.MoneyModifyEvent(share);
            }
            return UniTask.FromResult(done);
        }

        /// <summary>The self player breaks with the friend: they become strangers to each other.</summary>
        public static bool NotFriend(LifePlayer friend)
        {
            friend.Appellation = EnumAppellation.OtherPlayer;
            friend.Favorability.Value = 0;
            SaveRelation(SelfPlayer, "NotFriend", friend, 0);
            return true;
        }

        /// <summary>The self player marries the fiancé(e).</summary>
        public static void Marriage(LifePlayer partner)
        {
            Couple(SelfPlayer, partner, partner.Gender == EnumGender.Male ? EnumAppellation.Husband : EnumAppellation.Wife, EnumEmotionalState.Lover);
            SaveRelation(SelfPlayer, "Marriage", partner, 0);
        }

        /// <summary>The player says no at the altar: the engagement is over, and the fiancé(e) likes them 30 less.</summary>
        public static void RefuseMarrige(LifePlayer player)
        {
            var fiance = player.Lover;
            if (fiance != null)
            {
                Uncouple(player, fiance);
                fiance.Favorability.Value -= 30;
                SaveRelation(player, "RefuseMarrige", fiance, 0);
            }
        }

        /// <summary>The player pays the wedding of this cost for this many guests.</summary>
        public static void WeddingConfirm(LifePlayer player, long cost, int people)
        {
            player.Money.Value -= cost;
            Life.CurrentLife.RecordBill(EnumBillEntry.Wedding, -cost);
            SaveRelation(player, "Wedding_" + people, player.Lover, -cost);
        }

        /// <summary>
        /// The couple try for a baby: not while either is pregnant or without a home; else the woman conceives with a
        /// chance after her age (70 to 35, 40 to 45, 10 after). The baby is born the next year.
        /// </summary>
        public static GiveBirthResult GiveBirth(LifePlayer spouse)
        {
            var self = SelfPlayer;
            var woman = self.Gender == EnumGender.Female ? self : spouse;
            var result = spouse.IsPregnant ? GiveBirthResult.AuthorityPregnant
                : self.IsPregnant ? GiveBirthResult.BelongPregnant
                : !self.CheckSelfHaveRoomForBaby() ? GiveBirthResult.NotEnoughHome
                : CustomHelper.SatisfyProbility(woman.Age.Value <= 35 ? 70 : woman.Age.Value <= 45 ? 40 : 10) ? GiveBirthResult.SuccessStartPregnant
                : GiveBirthResult.FailStartPregnant;
            if (result == GiveBirthResult.SuccessStartPregnant)
            {
                woman.IsPregnant = true;
                SaveRelation(self, "Pregnant", spouse, 0);
            }
            return result;
        }

        /// <summary>Each pregnant woman of the life gives birth: the baby joins the life as her and her husband's child.</summary>
        public static void BirthNextYear()
        {
            foreach (var mother in CustomHelper.FindPlayers(p => p.IsPregnant && !p.IsDead))
            {
                mother.IsPregnant = false;
                var father = mother.Lover;
                var child = NewChild(father, mother);
                SaveRelation(mother, "GiveBirth", child, 0);
            }
        }

        /// <summary>
        /// The self player urges a married child to have a baby: not when the child is not married or is past 45; else
        /// 40 in 100 a grandchild joins the life.
        /// </summary>
        public static EnumChildBirthResult ChildBirth(LifePlayer child)
        {
            var partner = child.Lover;
            if (child.EmotionalState != EnumEmotionalState.Lover || partner == null || child.Age.Value > 45)
            {
                return EnumChildBirthResult.statusNotComplete;
            }
            if (!CustomHelper.SatisfyProbility(40))
            {
                return EnumChildBirthResult.fail;
            }
            var baby = child.Gender == EnumGender.Male ? NewChild(child, partner) : NewChild(partner, child);
            SaveRelation(SelfPlayer, "ChildBirth", baby, 0);
            return EnumChildBirthResult.success;
        }

        /// <summary>The self player urges a dating child to marry: half the time the child marries the partner.</summary>
        public static void ChildMarriage(LifePlayer child)
        {
            if (child.Lover != null && CustomHelper.SatisfyProbility(50))
            {
                SaveChildMarriage(child, true, false, false);
            }
        }

        /// <summary>The self player talks a dating child into breaking up: 40 in 100.</summary>
        public static bool ChildBreakUp(LifePlayer child)
        {
            return child.Lover != null && CustomHelper.SatisfyProbility(40) && SaveChildMarriage(child, false, false, true);
        }

        /// <summary>The self player talks a married child into a divorce: 30 in 100.</summary>
        public static bool ChildDivorce(LifePlayer child)
        {
            return child.Lover != null && CustomHelper.SatisfyProbility(30) && SaveChildMarriage(child, false, false, true);
        }

        /// <summary>The self player gives the other money (and the transfer's fee), recorded in the bills.</summary>
        public static void GiveMoney(LifePlayer other, long money, long fee)
        {
            SelfPlayer.Money.Value -= money + fee;
            other.Money.Value += money;
            Life.CurrentLife.RecordBill(EnumBillEntry.GiveMoney, -(money + fee));
            SaveRelation(SelfPlayer, "GiveMoney", other, -(money + fee));
        }

        /// <summary>The self player gives this player pocket money.</summary>
        public void GiveMoney(long money)
        {
            GiveMoney(this, money, 0);
        }

        /// <summary>
        /// The self player asks the parent for money: the parent gives a share of their cash after their favorability
        /// (a tenth of it at full favorability), with the favorability's chance; 0 for a refusal.
        /// </summary>
        public static int RequestPocketMoney(LifePlayer parent)
        {
            int money = (int)Math.Min(int.MaxValue, parent.Money.Value * parent.Favorability.Value / 1000);
            if (money <= 0 || !CustomHelper.SatisfyProbility(parent.Favorability.Value))
            {
                SaveRelation(SelfPlayer, "RequestPocketMoneyRefused", parent, 0);
                return 0;
            }
            parent.Money.Value -= money;
            SelfPlayer.Money.Value += money;
            SaveRelation(SelfPlayer, "RequestPocketMoney", parent, money);
            return money;
        }

        /// <summary>
        /// The player invited by host comes to stay in host's city for num years, paying the fare; a refusal costs
        /// 5 favorability instead.
        /// </summary>
        public static void BeInvitedToTravel(LifePlayer player, LifePlayer host, int fare, bool isRefuse, int num)
        {
            if (isRefuse)
            {
                player.Favorability.Value -= 5;
                SaveRelation(host, "InviteRefused", player, 0);
                return;
            }
            player.Money.Value -= fare;
            player.CurrentArea = new AreaData(host.CurrentRegion, host.CurrentCityName);
            SaveRelation(host, "Invite_" + num, player, fare);
            string.Format(Definition.ConstantVariable.Constant.UIMsg.CurrentCityChangeFormat, player.ID).LifeEventDispatcherRaiseEvent(player);
        }

        /// <summary>An everyday interaction with the other: each of its results changes the other's (or, IsSelf, the self player's) attribute.</summary>
        public static void CommonInteraction(LifePlayer other, List<RelationshipActionResult> results)
        {
            var events = WingjoyEventCache.GetEventList();
            foreach (var r in results)
            {
                events.Add(LifeEventHelper.ModifyIntProperty(r.IsSelf ? SelfPlayer : other, r.Property, r.Min, r.Max, -1, -1));
            }
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The courses of family training the player may be sent to: those of the table for the player's age.</summary>
        public List<DoingFamilyTrainingThing> GetAvailableTrainings()
        {
            return DatabaseSet.GetDatabase<FamilyDatabase>().FamilyTrainings
                .FindAll(t => t.AgeRange.x <= Age.Value && Age.Value <= t.AgeRange.y)
                .Select(t => new DoingFamilyTrainingThing
                {
                    GUID = t.GUID, Name = t.Name, Icon = t.Icon, Description = t.Description, Cost = t.Cost, NeedYear = t.NeedYear,
                    RemainingYears = t.NeedYear,
                }).ToList();
        }

        /// <summary>
        /// The self player sends the player to these courses, paying their fees (with the talent's discount) unless
        /// free (behind an ad); each course then runs its years.
        /// </summary>
        public static void Cultivate(LifePlayer player, List<DoingFamilyTrainingThing> things, bool free = false)
        {
            int percent = Life.CurrentLife.TalentValue.SpecialJingDaXiSuan.FamilyTrainPercent;
            long cost = free ? 0 : things.Sum(t => CustomHelper.Round(t.Cost * (100 + percent) / 100f));
            SelfPlayer.Money.Value -= cost;
            if (cost > 0)
            {
                Life.CurrentLife.RecordBill(EnumBillEntry.FamilyTrain, -cost);
            }
            StartTrainings(player, things);
            SaveRelation(SelfPlayer, free ? "CultivateFree" : "Cultivate", player, -cost);
        }

        /// <summary>
        /// 艺术培训
        /// The player joins these art classes, already paid for by the caller; each then runs its years.
        /// </summary>
        public static void ArtCultivate(LifePlayer player, List<DoingFamilyTrainingThing> things)
        {
            StartTrainings(player, things);
            SaveRelation(SelfPlayer, "ArtCultivate", player, 0);
        }

        private static void StartTrainings(LifePlayer player, List<DoingFamilyTrainingThing> things)
        {
            foreach (var t in things)
            {
                player.DoingFamilyTrainingThings.Add(new DoingFamilyTrainingThing
                {
                    GUID = t.GUID, Name = t.Name, Icon = t.Icon, Description = t.Description, Cost = t.Cost, NeedYear = t.NeedYear,
                    RemainingYears = t.NeedYear,
                });
            }
        }

        /// <summary>A year of the courses: each adds its attributes; a course with no years left ends.</summary>
        internal void FamilyTrainNextYear()
        {
            var table = DatabaseSet.GetDatabase<FamilyDatabase>();
            foreach (var thing in DoingFamilyTrainingThings.ToList())
            {
                var course = table.FamilyTrainings.Find(t => t.GUID == thing.GUID);
                foreach (var r in course?.Results ?? new List<RelationshipActionResult>())
                {
                    GetIntField(r.Property).Value += App.Make<IFixedRandom>().Range(r.Min, r.Max, true);
                }
                if (--thing.RemainingYears <= 0)
                {
                    DoingFamilyTrainingThings.Remove(thing);
                }
            }
        }

        /// <summary>The two become a couple, other being appellation to the self player.</summary>
        private static void Couple(LifePlayer self, LifePlayer other, EnumAppellation appellation, EnumEmotionalState state)
        {
            other.Appellation = appellation;
            self.LoverID = other.ID;
            other.LoverID = self.ID;
            self.EmotionalState = other.EmotionalState = state;
        }

        private static void Uncouple(LifePlayer self, LifePlayer other)
        {
            other.Appellation = EnumAppellation.Friend;
            self.LoverID = other.LoverID = 0;
            self.EmotionalState = other.EmotionalState = EnumEmotionalState.Single;
        }

        /// <summary>The self player leaves the partner, who holds on half the time when liking the player at least holdOn.</summary>
        private static bool Part(LifePlayer partner, string action, int holdOn, long money = 0)
        {
            bool done = partner.Favorability.Value < holdOn || CustomHelper.SatisfyProbility(50);
            if (done)
            {
                Uncouple(SelfPlayer, partner);
                partner.Favorability.Value -= 30;
                if (action == nameof(Divorce))
                {
                    SelfPlayer.DivorceTimes++;
                }
            }
            SaveRelation(SelfPlayer, done ? action : action + "Refused", partner, done ? money : 0);
            return done;
        }

        private static bool SaveChildMarriage(LifePlayer child, bool isMarried, bool isDating, bool isBreakUp)
        {
            var events = WingjoyEventCache.GetEventList();
            events.Add(CreateChildMarriageEvent(child, isMarried, isDating, isBreakUp, child.LoverID));
            App.Make<IEventStore>().Save(events);
            return true;
        }

        /// <summary>A baby of the father and mother joins the life, as son or daughter (grandchild when the parents are the self player's children).</summary>
        private static LifePlayer NewChild(LifePlayer father, LifePlayer mother)
        {
            var random = App.Make<IFixedRandom>();
            var gender = random.Range(0, 2) == 0 ? EnumGender.Male : EnumGender.Female;
            var parent = father ?? mother;
            var stranger = CustomHelper.GetSpecificStrangerData(0, gender, 0, string.Empty, (father?.Looks.Value ?? 50 + mother.Looks.Value) / 2,
                lastName: parent.LastName, insertToDatabase: false, checkNPCExists: false).data;
            bool grand = !(father?.IsPlayerSelf ?? false) && !mother.IsPlayerSelf;
            var appellation = grand ? (gender == EnumGender.Male ? EnumAppellation.Grandson : EnumAppellation.Granddaughter)
                : gender == EnumGender.Male ? EnumAppellation.Son : EnumAppellation.Daughter;
            var events = WingjoyEventCache.GetEventList();
            var child = App.Make<IRepository>().CreateInstance<LifePlayer>();
            var created = WingjoyEventsFactory.CreateEvent<EventPlayerCreated>(child.ID);
            created.FillData(child.ID, appellation, gender, mother.CurrentRegion, mother.CurrentCityLevel, father?.ID ?? 0, mother.ID, false, stranger);
            child.InitPlayer(appellation, gender, mother.CurrentRegion, mother.CurrentCityLevel, created.FatherID, created.MotherID, false, stranger, 0, false, true);
            child.Favorability.Value = random.Range(70, 90, true);
            events.Add(created);
            App.Make<IEventStore>().Save(events);
            return child;
        }

        private static void SaveRelation(LifePlayer player, string action, LifePlayer other, long money)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventRelationship>(player.ID);
            ev.FillData(action, other?.ID ?? 0, money);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }

        /// <summary>The player's racing career.</summary>
        [JsonProperty]
        public CarRaceCoreValue carRaceCore { get; private set; } = new CarRaceCoreValue();

        /// <summary>True while the player races for the team.</summary>
        public bool IsCarRacer()
        {
            return carRaceCore.RacerState == EnumCarRacerState.CarRacer;
        }

        /// <summary>The races of the year the player signed up for that are open in the city the player is in.</summary>
        public List<CarRaceMatch> GetCityMatchs()
        {
            return carRaceCore.CarRaceMatchData.YearsMatch.FindAll(match => match.CityName == CurrentCityName && match.MatchState == EnumCarRaceMatchState.Open);
        }

        public bool IsCurCityCarMatch()
        {
            return IsCarRacer() && GetCityMatchs().Count > 0;
        }

        public RaceCarInfo GetRaceCarInfo()
        {
            return carRaceCore.RaceCarInfo;
        }

        /// <summary>The durability left of the racer's car.</summary>
        public OnIntChanged GetRaceCarHp()
        {
            return carRaceCore.RaceCarInfo.CurDurableLifeValue;
        }

        /// <summary>Whether the team would take the player: 18 to 40, in good health (60), free of a job, a star's career and prison.</summary>
        public bool CheckBeCarRacerCondition()
        {
            return !IsCarRacer() && Age.Value >= 18 && Age.Value <= 40 && Health.Value >= 60 && CareerPathData.CurrentJobData == null
                && !IsStar() && !IsPrisoner();
        }

        /// <summary>A karting race at the race track, in a kart of the track.</summary>
        public CarRaceData GetCarKartingRaceData()
        {
            var database = DatabaseSet.GetDatabase<CarRaceDatabase>();
            var venue = database.Venue;
            return new CarRaceData(venue.KartingName, venue.KartingCircleCount, database.FindMap(venue.KartingMap).LapSeconds, 2, 3);
        }

        /// <summary>
        /// The team signs the player (isFirstSign: after the exam; the new racer is told and sent back to the main
        /// screen), or, when the contract ran out, offers the contract of the player's standing to renew or to leave.
        /// </summary>
        public void CarRaceSignContract(LifePlayer player, bool isFirstSign = false)
        {
            var core = player.carRaceCore;
            if (isFirstSign)
            {
                core.SignContract(player);
                Life.CurrentLife.HistoryRecordAdd(string.Format("你加入了{0}，成为了一名赛车手。", core.FleetName));
                DialogFactory.Dialog().SetTitle(core.FleetName).AddText(string.Format("你与{0}签订了{1}，年薪{2}元，合约{3}年。", core.FleetName,
                        core.Contract.ContractName, core.Contract.Salary.Value.MoneyFormat(), core.Contract.TotalYears))
                    .AddOption(Constant.LocStr.OK, () => App.Make<IEventDispatcher>().Raise(Life.SignRaceContractBackToMain)).Show();
                return;
            }
            var config = DatabaseSet.GetDatabase<CarRaceDatabase>().GetContractConfig(core.RacingScoreLevel);
            DialogFactory.Dialog().SetTitle(core.FleetName).AddText(string.Format("你与{0}的合约到期了。车队按你的积分提出续签{1}，合约{2}年，是否续约？",
                    core.FleetName, config.ContractName, config.Years))
                .AddOption("续约", () =>
                {
                    core.SignContract(player);
                    Life.CurrentLife.HistoryRecordAdd(string.Format("你与{0}续签了{1}。", core.FleetName, core.Contract.ContractName));
                })
                .AddOption("离开车队", () => ChangeCarRaceCareer(player, EnumCarRacerState.CultivateFollowFleet)).Show();
        }

        /// <summary>The racer leaves the team (or comes to the state): a contract with years left costs its breach payment; saved.</summary>
        public static void ChangeCarRaceCareer(LifePlayer player, EnumCarRacerState state)
        {
            var core = player.carRaceCore;
            if (core.RacerState == EnumCarRacerState.CarRacer && state != EnumCarRacerState.CarRacer)
            {
                if (core.Contract.SurplusYears > 0)
                {
                    player.MoneyModifyEvent(-core.Contract.RescindPayment);
                }
                Life.CurrentLife.HistoryRecordAdd(string.Format("你离开了{0}。", core.FleetName));
            }
            core.RacerState = state;
            core.Save(player, "Career." + state);
        }

        /// <summary>The salary rises by value, never past the contract's cap; saved.</summary>
        public static void ChangeCarRaceSalary(LifePlayer player, int value)
        {
            player.carRaceCore.Contract.Salary.Value += value;
            player.carRaceCore.Save(player, "Salary");
        }

        /// <summary>The team budget changes by value (a payment is negative); saved.</summary>
        public static void ChangeCarRaceBudget(LifePlayer player, int value)
        {
            player.carRaceCore.Contract.RaceBudget.Value += value;
            player.carRaceCore.Save(player, "Budget");
        }

        /// <summary>The car's durability changes by value, within 0 and its full; saved.</summary>
        public static void ChangeCarDurability(LifePlayer player, int value)
        {
            player.GetRaceCarHp().Value += value;
            player.carRaceCore.Save(player, "Durability");
        }

        /// <summary>
        /// The racer signs up for the race of this year's calendar: refused for a race signed already and past the
        /// year's two races. True when signed; saved.
        /// </summary>
        public static bool SignUpCarRace(LifePlayer player, string matchGuid)
        {
            var data = player.carRaceCore.CarRaceMatchData;
            var config = DatabaseSet.GetDatabase<CarRaceDatabase>().FindMatch(matchGuid);
            if (config == null || data.YearsMatch.Count >= CarRaceCoreValue.YearMatchMax || data.YearsMatch.Exists(match => match.Guid == matchGuid))
            {
                return false;
            }
            data.YearsMatch.Add(new CarRaceMatch
            {
                Guid = config.GUID, Name = config.MatchName, CityName = config.MatchPlace, RacingMatchLevel = config.RacingMatchLevel,
                MatchState = EnumCarRaceMatchState.Open,
            });
            Life.CurrentLife.HistoryRecordAdd(string.Format("你报名参加了在{0}举行的{1}。", config.MatchPlace, config.MatchName));
            player.carRaceCore.Save(player, "SignUp");
            return true;
        }

        /// <summary>The race ends at the place (see CarRaceCoreValue.EndRace); the racer is told what came of it.</summary>
        public static void EndCarRaceAndRecord(LifePlayer player, int rank, string matchName, RaceEndMsg msg)
        {
            string desc = player.carRaceCore.EndRace(player, rank, matchName, msg);
            if (desc == null)
            {
                return;
            }
            Life.CurrentLife.HistoryRecordAdd(desc);
            DialogFactory.Dialog().SetTitle(CoreMain.Loc.GS("[LifePlayerCarRace.MatchT]")).AddText(desc).Show();
        }

        /// <summary>An upgrade of the car made at once: the ability rises by value (the limits, for UpgradeCombinedAbility); saved.</summary>
        public static void ChangeRaceCarPerformance(LifePlayer player, int value, EnumEventCarRaceCareer change)
        {
            player.carRaceCore.ChangePerformance(value, change);
            player.carRaceCore.Save(player, "Performance." + change);
        }

        /// <summary>An upgrade goes into research for years; it changes the car when they have passed; saved.</summary>
        public static void RecordRaceCarResearchTip(LifePlayer player, int years, string name, EnumEventCarRaceCareer change, int value)
        {
            player.GetRaceCarInfo().Performance.RaceCarTipResearchData.Add(new RaceCarResearchTip { name = name, eventCarRaceCareer = change, years = years, value = value });
            player.carRaceCore.Save(player, "Research");
        }

        /// <summary>The limits of speed and durability rise by value; saved.</summary>
        public static void PromoteCarSpeedAndDurValue(LifePlayer player, int value)
        {
            ChangeRaceCarPerformance(player, value, EnumEventCarRaceCareer.UpgradeCombinedAbility);
        }

        /// <summary>The car reaches the class and its type's name; saved.</summary>
        public static void PromoteCarQuality(LifePlayer player, RacingCarLevel level)
        {
            var car = player.GetRaceCarInfo();
            car.carLevel = level;
            car.CarTypeName = DatabaseSet.GetDatabase<CarRaceDatabase>().carBodyConfigure.racingCarQualities.Find(quality => quality.racingCarLevel == level)?.TypeName ?? car.CarTypeName;
            Life.CurrentLife.HistoryRecordAdd(string.Format("你的赛车升级为{0}。", car.CarTypeName));
            player.carRaceCore.Save(player, "Quality");
        }

        /// <summary>A team resource's change to the racing career; saved.</summary>
        public static void MakeCarRaceInfluce(LifePlayer player, EnumRaceResult result, int value)
        {
            player.carRaceCore.Influence(player, result, value);
        }

        /// <summary>The player pays the fee to watch a race, and the mood rises by mood.</summary>
        public static void GoWatchCarRace(LifePlayer player, int fee, int mood)
        {
            player.MoneyModifyEvent(-fee);
            LifeEventHelper.ModifyPropertyValueEvent(player, nameof(Mood), mood, mood);
            Life.CurrentLife.HistoryRecordAdd(string.Format("你花费{0}元在赛车场观看了一场赛车比赛。", fee.MoneyFormat()));
        }

        /// <summary>The turn of the year for a racer (CarRaceCoreValue.NextYear); a contract run out is offered for renewal.</summary>
        internal void CarRaceNextYear()
        {
            if (carRaceCore.NextYear(this) && IsPlayerSelf)
            {
                App.Make<IEventDispatcher>().Raise(LifeSpecialSystem.CarRaceRenewalThing);
            }
        }

        /// <summary>The age a child starts primary school at.</summary>
        private const int SchoolStartAge = 6;

        /// <summary>The upper bound of a score or an ability.</summary>
        private const int ScoreMax = 100;

        /// <summary>What registering at the driving school costs.</summary>
        public const long DriveRegisterFee = 10000;

        /// <summary>The right answers of the five theory questions that pass the driving theory test.</summary>
        public const int DriveTheoryPassCount = 4;

        /// <summary>The most a middle exam (five subjects of 100) and a high exam (four papers of 150) can score, and the share of it that makes the first.</summary>
        private const int MiddleExamMaxScore = 500;

        private const int HighExamMaxScore = 600;

        private const double NumOneShare = 0.95;

        /// <summary>How much a school of each tier weighs its important study cards (ImportantRate).</summary>
        private const int OrdinaryImportantRate = 30;

        private const int KeyImportantRate = 60;

        /// <summary>Where the player is on the way to each licence.</summary>
        [JsonProperty]
        private Dictionary<EnumCertificate, EnumCertificateState> m_Certificates = new Dictionary<EnumCertificate, EnumCertificateState>();

        /// <summary>The schools the player went to, the present one last.</summary>
        [JsonProperty]
        public List<SchoolRecord> SchoolHistory { get; private set; } = new List<SchoolRecord>();

        /// <summary>The school year; NoGrade out of school.</summary>
        [JsonProperty]
        public EnumGrade CurrentGrade { get; private set; }

        [JsonProperty]
        public IntField Chinese { get; private set; } = new IntField(0, 0, ScoreMax);

        [JsonProperty]
        public IntField Mathematics { get; private set; } = new IntField(0, 0, ScoreMax);

        [JsonProperty]
        public IntField English { get; private set; } = new IntField(0, 0, ScoreMax);

        /// <summary>Science at primary school, the combined subject (综合) after it.</summary>
        [JsonProperty]
        public IntField Science { get; private set; } = new IntField(0, 0, ScoreMax);

        /// <summary>PE (体育).</summary>
        [JsonProperty]
        public IntField Physical { get; private set; } = new IntField(0, 0, ScoreMax);

        /// <summary>The university's major courses, electives and general courses.</summary>
        [JsonProperty]
        public IntField ProfessionalCourses { get; private set; } = new IntField(0, 0, ScoreMax);

        [JsonProperty]
        public IntField ElectiveCourses { get; private set; } = new IntField(0, 0, ScoreMax);

        [JsonProperty]
        public IntField GeneralCourses { get; private set; } = new IntField(0, 0, ScoreMax);

        [JsonProperty]
        public IntField SingAbility { get; private set; } = new IntField(0, 0, ScoreMax);

        [JsonProperty]
        public IntField DanceAbility { get; private set; } = new IntField(0, 0, ScoreMax);

        [JsonProperty]
        public IntField ActAbility { get; private set; } = new IntField(0, 0, ScoreMax);

        /// <summary>The university the player went to last; null for none.</summary>
        public University LifeUniversity
        {
            get
            {
                var record = SchoolHistory.FindLast(r => !string.IsNullOrEmpty(r.UniversityGuid));
                return record == null ? null : DatabaseSet.GetDatabase<UniversityDatabase>().UniversitiesCollection.Find(u => u.GUID == record.UniversityGuid);
            }
        }

        /// <summary>How much the school weighs the important study cards: the chance, in percent, that a card is one.</summary>
        [JsonProperty]
        public IntField ImportantRate { get; private set; } = new IntField(OrdinaryImportantRate, 0, ScoreMax);

        /// <summary>The art the player is a student of.</summary>
        [JsonProperty]
        public ArtType ArtType { get; private set; }

        /// <summary>The art of the training class the player joined.</summary>
        [JsonProperty]
        public ArtType JoinArtTrainType { get; private set; }

        /// <summary>Whether the university major is an art major.</summary>
        [JsonProperty]
        public bool IsArtMajor { get; private set; }

        /// <summary>The university the art exam was sat for, and its score.</summary>
        [JsonProperty]
        public string ArtSchoolGuid { get; private set; }

        [JsonProperty]
        public int ArtExamSroce { get; private set; }

        /// <summary>The scores of the high exam; null before it.</summary>
        [JsonProperty]
        public IntField HighChinese { get; private set; }

        [JsonProperty]
        public IntField HighMathematics { get; private set; }

        [JsonProperty]
        public IntField HighEnglish { get; private set; }

        [JsonProperty]
        public IntField HighScience { get; private set; }

        /// <summary>The high exam's total; 0 before it.</summary>
        public int HighScoreSum => (HighChinese?.Value ?? 0) + (HighMathematics?.Value ?? 0) + (HighEnglish?.Value ?? 0) + (HighScience?.Value ?? 0);

        /// <summary>True while the player goes to school or university.</summary>
        public bool IsStudent => CurrentGrade != EnumGrade.NoGrade;

        public bool HadRegisterDriveTest => GetCertificateState(EnumCertificate.Drive) >= EnumCertificateState.Registered;

        /// <summary>Whether the player may sit the driving theory test: registered and not passed it yet.</summary>
        public bool CheckDriveTheoryTest()
        {
            return GetCertificateState(EnumCertificate.Drive) == EnumCertificateState.Registered;
        }

        /// <summary>Whether the player may sit the road test: passed the theory and has no licence yet.</summary>
        public bool CheckDriveTest()
        {
            return GetCertificateState(EnumCertificate.Drive) == EnumCertificateState.TheoryPassed;
        }

        public bool CheckHadCertificate(EnumCertificate certificate)
        {
            return GetCertificateState(certificate) == EnumCertificateState.Obtained;
        }

        public EnumCertificateState GetCertificateState(EnumCertificate certificate)
        {
            return m_Certificates.TryGetValue(certificate, out var state) ? state : EnumCertificateState.None;
        }

        /// <summary>The payer pays the driving school's fee and the player is registered for the licence.</summary>
        public static void RegisterCertificate(LifePlayer payer, LifePlayer player, EnumCertificate certificate)
        {
            payer.MoneyModifyEvent(-DriveRegisterFee);
            player.SaveCertificate(certificate, EnumCertificateState.Registered, true);
        }

        /// <summary>The theory test of the licence with this many right answers: true when it passes.</summary>
        public static bool CertificateTest(LifePlayer player, EnumCertificate certificate, int rightCount)
        {
            bool passed = rightCount >= DriveTheoryPassCount;
            player.SaveCertificate(certificate, passed ? EnumCertificateState.TheoryPassed : player.GetCertificateState(certificate), passed);
            return passed;
        }

        /// <summary>The road test ended: passed, the player holds the driving licence.</summary>
        public static void DriveTestFinish(LifePlayer player, bool passed)
        {
            player.SaveCertificate(EnumCertificate.Drive, passed ? EnumCertificateState.Obtained : player.GetCertificateState(EnumCertificate.Drive), passed);
        }

        private void SaveCertificate(EnumCertificate certificate, EnumCertificateState state, bool passed)
        {
            m_Certificates[certificate] = state;
            var ev = WingjoyEventsFactory.CreateEvent<EventCertificate>(ID);
            ev.FillData(certificate, state, passed);
            SaveEvents(new List<IEvent> { ev });
        }

        /// <summary>
        /// The year's class or university activity: a study raises the subject's score, play the mood, talking with
        /// classmates and clubs the EQ, exercise PE and health, rest the mood and health.
        /// </summary>
        public void StudyActivity(EnumSchoolActivity activity, EnumSubject subject)
        {
            var events = new List<IEvent>();
            switch (activity)
            {
                case EnumSchoolActivity.Study:
                case EnumSchoolActivity.Course:
                    events.Add(LifeEventHelper.ModifyIntProperty(this, SubjectField(subject), 3, 8, -1, -1));
                    break;
                case EnumSchoolActivity.ClassContact:
                    events.Add(LifeEventHelper.ModifyIntProperty(this, nameof(Mood), 3, 8, -1, -1));
                    break;
                case EnumSchoolActivity.ClassCommunicate:
                case EnumSchoolActivity.SocialActivity:
                    events.Add(LifeEventHelper.ModifyIntProperty(this, nameof(EQ), 2, 5, -1, -1));
                    break;
                case EnumSchoolActivity.ClassWifit:
                case EnumSchoolActivity.PhysicalExercise:
                    events.Add(LifeEventHelper.ModifyIntProperty(this, nameof(Physical), 3, 8, -1, -1));
                    events.Add(LifeEventHelper.ModifyIntProperty(this, nameof(Health), 1, 3, -1, -1));
                    break;
                case EnumSchoolActivity.Rest:
                    events.Add(LifeEventHelper.ModifyIntProperty(this, nameof(Mood), 3, 8, -1, -1));
                    events.Add(LifeEventHelper.ModifyIntProperty(this, nameof(Health), 1, 3, -1, -1));
                    break;
                default:
                    throw new ArgumentException("Not an activity of its own: " + activity, nameof(activity));
            }
            var ev = WingjoyEventsFactory.CreateEvent<EventStudyActivity>(ID);
            ev.FillData(activity, subject);
            events.Add(ev);
            SaveEvents(events);
        }

        /// <summary>The score of the subject, by the subject's name as a player attribute.</summary>
        public static string SubjectField(EnumSubject subject)
        {
            switch (subject)
            {
                case EnumSubject.Chinese:
                    return nameof(Chinese);
                case EnumSubject.Math:
                    return nameof(Mathematics);
                case EnumSubject.English:
                    return nameof(English);
                case EnumSubject.Science:
                    return nameof(Science);
                case EnumSubject.Physical:
                    return nameof(Physical);
                case EnumSubject.Major:
                    return nameof(ProfessionalCourses);
                case EnumSubject.Elective:
                    return nameof(ElectiveCourses);
                case EnumSubject.General:
                    return nameof(GeneralCourses);
                default:
                    throw new ArgumentException("A subject with no score of its own: " + subject, nameof(subject));
            }
        }

        /// <summary>
        /// The honours the present scores earn this year: each honour of the table whose subject reaches its score (for
        /// AllSubjects, every subject of the stage does); none out of school.
        /// </summary>
        public List<LifeReward> GetStudyRewardsThisYear()
        {
            if (!IsStudent)
            {
                return new List<LifeReward>();
            }
            bool university = CurrentGrade >= EnumGrade.University1;
            var subjects = university
                ? new[] { EnumSubject.Major, EnumSubject.Elective, EnumSubject.General }
                : new[] { EnumSubject.Chinese, EnumSubject.Math, EnumSubject.English, EnumSubject.Science, EnumSubject.Physical };
            return DatabaseSet.GetDatabase<UniversityDatabase>().StudyRewards.FindAll(reward =>
                reward.Subject == EnumSubject.AllSubjects
                    ? subjects.All(s => GetIntField(SubjectField(s)).Value >= reward.MinScore)
                    : subjects.Contains(reward.Subject) && GetIntField(SubjectField(reward.Subject)).Value >= reward.MinScore);
        }

        /// <summary>The school year in words (小学三年级, 初二, 大一 …).</summary>
        public string GetGradeDescribe()
        {
            var grade = CurrentGrade;
            if (grade >= EnumGrade.Primary1 && grade <= EnumGrade.Primary6)
            {
                return string.Format(CoreMain.Loc.GS("[LifePlayer.PrimaryGradeFormat]"), (grade - EnumGrade.Primary1 + 1).ArabToChinese());
            }
            if (grade >= EnumGrade.Middle1 && grade <= EnumGrade.Middle3)
            {
                return string.Format(CoreMain.Loc.GS("[LifePlayer.MiddleGradeFormat]"), (grade - EnumGrade.Middle1 + 1).ArabToChinese());
            }
            if (grade >= EnumGrade.High1 && grade <= EnumGrade.High3)
            {
                return string.Format(CoreMain.Loc.GS("[LifePlayer.HighGradeFormat]"), (grade - EnumGrade.High1 + 1).ArabToChinese());
            }
            if (grade == EnumGrade.HighRepeat)
            {
                return CoreMain.Loc.GS("[LifePlayer.HighRepeatGrade]");
            }
            if (grade >= EnumGrade.University1)
            {
                return string.Format(CoreMain.Loc.GS("[LifePlayer.UniversityGradeFormat]"), (grade - EnumGrade.University1 + 1).ArabToChinese());
            }
            return CoreMain.Loc.GS("[InfoUIGroupLogic.noDiploma]");
        }

        /// <summary>The player becomes an art student of this art.</summary>
        public void ChooseArt(LifePlayer player, ArtType artType)
        {
            player.ArtType = artType;
            var ev = WingjoyEventsFactory.CreateEvent<EventChooseArt>(player.ID);
            ev.FillData(artType);
            player.SaveEvents(new List<IEvent> { ev });
        }

        /// <summary>Records that the player joined an art training class of this art.</summary>
        internal void JoinArtTraining(ArtType artType)
        {
            JoinArtTrainType = artType;
            var ev = WingjoyEventsFactory.CreateEvent<EventJoinArtTraining>(ID);
            ev.FillData(artType);
            SaveEvents(new List<IEvent> { ev });
        }

        /// <summary>Records the university the art exam is sat for.</summary>
        internal void SelectArtSchool(string schoolGuid)
        {
            ArtSchoolGuid = schoolGuid;
            var ev = WingjoyEventsFactory.CreateEvent<EventSelectArtSchool>(ID);
            ev.FillData(schoolGuid);
            SaveEvents(new List<IEvent> { ev });
        }

        /// <summary>The art exam is sat: it scores the ability of the player's art, singing or dancing (0 to 100).</summary>
        public void SitArtExam()
        {
            ArtExamSroce = (ArtType == ArtType.Sing ? SingAbility : DanceAbility).Value;
            var ev = WingjoyEventsFactory.CreateEvent<EventArtExam>(ID);
            ev.FillData(ArtExamSroce);
            SaveEvents(new List<IEvent> { ev });
        }

        /// <summary>Changes the attribute of this name by a number drawn from min to max, as an event.</summary>
        public void ModifyIntField(string propertyName, int min, int max)
        {
            LifeEventHelper.ModifyPropertyValueEvent(this, propertyName, min, max);
        }

        /// <summary>
        /// The school part of the turn of the year: a child of 6 starts primary school, a student goes up a year, after
        /// the last year of a school to the next school, and after the last year of university out of school. The
        /// start of primary and of middle school is told (IGotoPrimarySchoolTip, IGotoMidSchoolTip, with the tip's text).
        /// </summary>
        internal void SchoolNextYear(IFixedRandom random)
        {
            var grade = CurrentGrade;
            if (grade == EnumGrade.NoGrade)
            {
                if (SchoolHistory.Count == 0 && Age.Value == SchoolStartAge)
                {
                    foreach (var subject in new[] { Chinese, Mathematics, English, Science, Physical })
                    {
                        subject.Value = IQ.Value / 2 + random.Range(0, 20, true);
                    }
                    EnterSchool(SchoolStage.PrimarySchool, EnumGrade.Primary1);
                    "IGotoPrimarySchoolTip".LifeEventDispatcherRaiseEvent(CoreMain.Loc.GS("[Study.EnterPrimarySchool]"));
                }
                return;
            }
            if (grade == EnumGrade.Primary6)
            {
                EnterSchool(SchoolStage.MiddleSchool, EnumGrade.Middle1);
                "IGotoMidSchoolTip".LifeEventDispatcherRaiseEvent(
                    string.Format(CoreMain.Loc.GS("[Study.EnterMiddleSchoolFormat]"), SchoolHistory[SchoolHistory.Count - 1].Name));
            }
            else if (grade == EnumGrade.Middle3)
            {
                EnterSchool(SchoolStage.HighSchool, EnumGrade.High1);
            }
            else if (grade == EnumGrade.High3 || grade == EnumGrade.HighRepeat)
            {
                CurrentGrade = EnumGrade.NoGrade;
            }
            else if (grade >= EnumGrade.University1)
            {
                var record = SchoolHistory[SchoolHistory.Count - 1];
                int years = DatabaseSet.GetDatabase<UniversityDatabase>().FindMajor(record.UniversityGuid, record.MajorID)?.Years ?? 4;
                CurrentGrade = grade - EnumGrade.University1 + 1 >= years ? EnumGrade.NoGrade : grade + 1;
                if (CurrentGrade == EnumGrade.NoGrade && IsPlayerSelf && CareerPathData.CurrentJobData == null)
                {
                    App.Make<IEventDispatcher>().Raise(CatlibBridge.Main.GraduateEvent);
                }
            }
            else
            {
                CurrentGrade = grade + 1;
            }
        }

        /// <summary>The player starts the school of this stage, in the city where the player lives.</summary>
        private void EnterSchool(SchoolStage stage, EnumGrade grade)
        {
            SchoolHistory.Add(new SchoolRecord
            {
                Name = string.Format(CoreMain.Loc.GS("[LifePlayer.SchoolNameFormat." + stage + "]"), CurrentCityName),
                Stage = stage,
            });
            CurrentGrade = grade;
            ImportantRate.Value = OrdinaryImportantRate;
        }

        /// <summary>
        /// The player goes to the university to study the major from its first year (the university weighs its
        /// important cards by its tier); with skip, the player leaves school instead.
        /// </summary>
        public void EnterUniversity(University university, Major major, EnumUniversityFeePayway payWay, long moneyFee, bool isSelf, bool skip)
        {
            if (skip)
            {
                CurrentGrade = EnumGrade.NoGrade;
                return;
            }
            SchoolHistory.Add(new SchoolRecord
            {
                Name = university.Name,
                Stage = SchoolStage.CellegeStudent,
                UniversityGuid = university.GUID,
                MajorID = major.ID,
                MajorName = major.Name,
            });
            PayUniversityFee(major, payWay, moneyFee);
            CurrentGrade = EnumGrade.University1;
            IsArtMajor = major.IsArtMajor;
            ImportantRate.Value = university.Level == EnumUniversityLevel.Key ? KeyImportantRate : OrdinaryImportantRate;
            ProfessionalCourses.Value = ElectiveCourses.Value = GeneralCourses.Value = IQ.Value / 2;
        }

        /// <summary>
        /// The tuition is paid as chosen: by the student, by the fonder living parent, by a student loan the student
        /// takes for the major's years, or not at all with the scholarship.
        /// </summary>
        private void PayUniversityFee(Major major, EnumUniversityFeePayway payWay, long moneyFee)
        {
            switch (payWay)
            {
                case EnumUniversityFeePayway.FULLPAYMetByScholarship:
                case EnumUniversityFeePayway.None:
                    return;
                case EnumUniversityFeePayway.FULLPAYMetByFamily:
                    var parent = new[] { Father, Mother }.Where(p => p != null && !p.IsDead).OrderByDescending(p => p.Favorability.Value).FirstOrDefault() ?? this;
                    parent.MoneyModifyEvent(-moneyFee);
                    return;
                case EnumUniversityFeePayway.FULLPAYMetByLoan:
                    Life.CurrentLife.PlayerBank.Loan(CoreMain.Loc.GS("[SelectPaywayUIGroupLogic.applyForLoan]"), moneyFee, major.Years);
                    MoneyModifyEvent(-moneyFee);
                    return;
                default:
                    MoneyModifyEvent(-moneyFee);
                    return;
            }
        }

        /// <summary>
        /// A top score of the middle exam (isMiddle) or the high exam, 95 in a hundred of the most there is, makes the
        /// player the city's first (状元): a dialog and a line of the history say so.
        /// </summary>
        public static void ShowMidHighExamNumOne(LifePlayer player, bool isMiddle)
        {
            var scores = player.SchoolHistory.Count > 0 ? player.SchoolHistory[player.SchoolHistory.Count - 1].Scores : new List<int>();
            int total = isMiddle ? scores.Sum() : player.HighScoreSum;
            int max = isMiddle ? MiddleExamMaxScore : HighExamMaxScore;
            if (total < max * NumOneShare)
            {
                return;
            }
            string text = string.Format(CoreMain.Loc.GS(isMiddle ? "[LifePlayer.MiddleExamNumOneFormat]" : "[LifePlayer.HighExamNumOneFormat]"), player.CurrentCityName, total);
            DialogFactory.Dialog().SetTitle(Constant.LocStr.ExamTip).AddText(text).Show();
            Life.CurrentLife.HistoryRecordAdd(text);
        }

        /// <summary>The middle exam's scores, kept with the middle school.</summary>
        public void RecordMiddleScore(int chinese, int math, int english, int science, int physics)
        {
            SchoolHistory[SchoolHistory.Count - 1].Scores = new List<int> { chinese, math, english, science, physics };
        }

        /// <summary>The high exam's scores, kept with the high school.</summary>
        public void CalHighSchoolScores(int chinese, int math, int english, int science)
        {
            HighChinese = new IntField(chinese, 0, int.MaxValue);
            HighMathematics = new IntField(math, 0, int.MaxValue);
            HighEnglish = new IntField(english, 0, int.MaxValue);
            HighScience = new IntField(science, 0, int.MaxValue);
            SchoolHistory[SchoolHistory.Count - 1].Scores = new List<int> { chinese, math, english, science };
        }

        private void SaveEvents(List<IEvent> newEvents)
        {
            var events = WingjoyEventCache.GetEventList();
            events.AddRange(newEvents);
            App.Make<IEventStore>().Save(events);
        }
    }
}
