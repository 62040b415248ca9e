using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using SecondLife.API;
using SecondLife.Evnets;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeRealtionship;
using SecondLife.Game.LifeTalent;
using SecondLife.Helper;
using UnityEngine.AddressableAssets;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;

namespace SecondLife.Data
{
    /// <summary>
    /// 人生角色：人际关系
    /// The player's relations: love (confession, proposal, engagement, marriage, divorce), children, money given and
    /// asked for, the everyday interactions and the family training. Each change is saved as an EventRelationship.
    /// </summary>
    public partial class LifePlayer
    {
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

        /// <summary>The player's partner, for a wedding: the lover.</summary>
        public LifePlayer GetPlayerForMarriage()
        {
            return Lover;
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

        /// <summary>
        /// The self player divorces the spouse; a spouse who likes the player 80 or more refuses half the time. The
        /// spouse takes half the self player's cash.
        /// </summary>
        public static UniTask<bool> Divorce(LifePlayer spouse)
        {
            long share = Math.Max(0, SelfPlayer.Money.Value / 2);
            bool done = Part(spouse, "Divorce", 80, share);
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
            foreach (var t in things)
            {
                player.DoingFamilyTrainingThings.Add(new DoingFamilyTrainingThing
                {
                    GUID = t.GUID, Name = t.Name, Icon = t.Icon, Description = t.Description, Cost = t.Cost, NeedYear = t.NeedYear,
                    RemainingYears = t.NeedYear,
                });
            }
            SaveRelation(SelfPlayer, free ? "CultivateFree" : "Cultivate", player, -cost);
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
    }
}
