using System;
using System.Collections.Generic;
using System.Linq;
using CatLib;
using Newtonsoft.Json;
using SecondLife.Data;
using SecondLife.Data.AchievementTask;
using SecondLife.Definition.ConstantVariable;
using SecondLife.Game.LifeDatabase;
using SecondLife.Game.LifeWeekOrder;
using SecondLife.Helper;
using UnityEngine;
using Wingjoy.Framework.Runtime.HotFix;

namespace SecondLife.Game.LifeTalent
{
    /// <summary>
    /// 天赋中心
    /// The talents the player holds and has equipped on the star map, and the draws that give them (paid with
    /// diamonds). They outlive a life: kept in PlayerPrefs. The equipped omens, bent by the star body and the
    /// constellations, are given to the newborn of each new life.
    /// </summary>
    public class TalentCenter
    {
        private const string SaveKey = "TalentCenter";

        /// <summary>The part of a draw's price paid back for a talent already at its top level.</summary>
        private const double PaybackRate = 0.5;

        private readonly TalentState m_State;

        public TalentCenter()
        {
            var json = PlayerPrefs.GetString(SaveKey, null);
            m_State = json == null ? new TalentState() : JsonConvert.DeserializeObject<TalentState>(json);
        }

        /// <summary>The diamonds the player holds (those of the task center).</summary>
        public long DiamondNum => App.Make<AchivementTaskCenter>().DiamondNum;

        private static TalentDatabase Database => DatabaseSet.GetDatabase<TalentDatabase>();

        /// <summary>The draws of the pool left until one gives a talent not held yet.</summary>
        public int GetDrawTime(bool starBody)
        {
            return Database.MustDrawTimes - (starBody ? m_State.StarBodyDraws : m_State.PreditDraws);
        }

        /// <summary>
        /// Draws a talent of the pool for its price: a talent not held comes at level 1, one held goes up a level,
        /// one at its top level pays back part of the price. Every MustDrawTimes-th draw gives one not held yet.
        /// Refused (nothing paid) when the diamonds are short.
        /// </summary>
        public DrawTalentResult DrawTalents(bool starBody)
        {
            var database = Database;
            long price = starBody ? database.StarBodyPrice : database.PreditPrice;
            if (DiamondNum < price)
            {
                return new DrawTalentResult { Feedback = EnumDrawTalentFeedback.NotEnoughDiamond, MustTimeLeft = GetDrawTime(starBody) };
            }
            var tasks = App.Make<AchivementTaskCenter>();
            tasks.ChangeDiamondNum(-price);
            int draws = (starBody ? m_State.StarBodyDraws : m_State.PreditDraws) + 1;
            var pool = database.GetPool(starBody).ToList();
            var newOnes = pool.FindAll(c => GetTalentLv(c.GUID) == 0);
            var config = draws >= database.MustDrawTimes && newOnes.Count > 0
                ? newOnes[UnityEngine.Random.Range(0, newOnes.Count)]
                : pool[UnityEngine.Random.Range(0, pool.Count)];
            var result = new DrawTalentResult { Config = config };
            var held = m_State.Talents.Find(t => t.TalentGuid == config.GUID);
            if (held == null)
            {
                m_State.Talents.Add(new TalentData { TalentGuid = config.GUID, IsBig = starBody, FactLv = 1 });
                result.Feedback = EnumDrawTalentFeedback.New;
                draws = 0;
            }
            else if (held.FactLv < config.MaxLv)
            {
                held.FactLv++;
                result.Feedback = EnumDrawTalentFeedback.LevelUp;
            }
            else
            {
                result.Feedback = EnumDrawTalentFeedback.Repeat;
                result.PaybackDiamond = (long)(price * PaybackRate);
                tasks.ChangeDiamondNum(result.PaybackDiamond);
            }
            if (starBody)
            {
                m_State.StarBodyDraws = draws;
            }
            else
            {
                m_State.PreditDraws = draws;
            }
            Save();
            result.MustTimeLeft = GetDrawTime(starBody);
            Constant.UIMsg.HoldTalentsChanged.LifeEventDispatcherRaiseEvent();
            return result;
        }

        /// <summary>Gives the talent (a sign-in reward): held at level 1, or a level more when it is held already.</summary>
        public void AddTalent(bool isBig, string guid)
        {
            var config = Database.GetBaseTalentConfig(isBig, guid);
            var held = m_State.Talents.Find(t => t.TalentGuid == guid);
            if (held == null)
            {
                m_State.Talents.Add(new TalentData { TalentGuid = guid, IsBig = isBig, FactLv = 1 });
            }
            else if (held.FactLv < config.MaxLv)
            {
                held.FactLv++;
            }
            Save();
            Constant.UIMsg.HoldTalentsChanged.LifeEventDispatcherRaiseEvent();
        }

        /// <summary>The star bodies held, or the omens held.</summary>
        public List<TalentData> GetTalentsData(bool isBig)
        {
            return m_State.Talents.FindAll(t => t.IsBig == isBig);
        }

        /// <summary>The level of the talent held; 0 when it is not held.</summary>
        public int GetTalentLv(string guid)
        {
            return m_State.Talents.Find(t => t.TalentGuid == guid)?.FactLv ?? 0;
        }

        /// <summary>True when the slot can be used: talents are unlocked and a talent of the slot's kind is held.</summary>
        public bool TalentCheck(EnumTalent slot)
        {
            return App.Make<UnlockData>().UnLockTalent && m_State.Talents.Exists(t => SlotOf(t) == slot);
        }

        /// <summary>The talent equipped in each slot (only the usable slots, when checkUnlock).</summary>
        public Dictionary<EnumTalent, TalentData> GetLoadedTalents(bool checkUnlock)
        {
            var loaded = new Dictionary<EnumTalent, TalentData>();
            foreach (var pair in m_State.Loaded)
            {
                var talent = m_State.Talents.Find(t => t.TalentGuid == pair.Value);
                if (talent != null && (!checkUnlock || TalentCheck(pair.Key)))
                {
                    loaded[pair.Key] = talent;
                }
            }
            return loaded;
        }

        /// <summary>Equips the held talent in its slot (null empties the slot) and tells the star map (RefreshTalentsLoad).</summary>
        public void LoadTalent(EnumTalent slot, TalentData talent)
        {
            if (talent == null)
            {
                m_State.Loaded.Remove(slot);
            }
            else if (SlotOf(talent) == slot && m_State.Talents.Exists(t => t.TalentGuid == talent.TalentGuid))
            {
                m_State.Loaded[slot] = talent.TalentGuid;
            }
            Save();
            CoreHotFix.UI.SendUIMessage(Constant.UIMsg.RefreshTalentsLoad);
        }

        /// <summary>The slot a talent is equipped in.</summary>
        public static EnumTalent SlotOf(TalentData talent)
        {
            if (talent.IsBig)
            {
                return EnumTalent.StarBody;
            }
            switch (talent.GeTalentConfig<SmallTalentConfig>().SmallTalentType)
            {
                case EnumSmallTalentType.Power:
                    return EnumTalent.GodlySpeech;
                case EnumSmallTalentType.Wealth:
                    return EnumTalent.MidasTouch;
                default:
                    return EnumTalent.LifeSavior;
            }
        }

        /// <summary>
        /// The level an equipped omen works at: its own level moved by the equipped star body's adjustment for its
        /// kind.
        /// </summary>
        public int GetFinalLv(TalentData omen, Dictionary<EnumTalent, TalentData> loaded)
        {
            int lv = omen.FactLv;
            if (loaded.TryGetValue(EnumTalent.StarBody, out var starBody))
            {
                var type = omen.GeTalentConfig<SmallTalentConfig>().SmallTalentType;
                foreach (var adjust in starBody.GeTalentConfig<BigTalentConfig>().Effects[starBody.EffectLv - 1].AdJust)
                {
                    if (adjust.Key == type)
                    {
                        lv += adjust.Value;
                    }
                }
            }
            return lv;
        }

        /// <summary>
        /// Gives the newborn self player what the equipped talents promise: each omen's effect at its final level,
        /// and each formed constellation's effect (money as cash, the rest as attributes), saved as events.
        /// </summary>
        public void ApplyLoadedTalents(LifePlayer player)
        {
            var loaded = GetLoadedTalents(true);
            var effects = new List<TalentEffect>();
            foreach (var pair in loaded.Where(p => p.Key != EnumTalent.StarBody))
            {
                effects.Add(pair.Value.GetSmallLvEffect(GetFinalLv(pair.Value, loaded)));
            }
            foreach (var suit in Database.ChenckActivateTalentSuit(true))
            {
                effects.Add(suit.Key.SuitEffects[suit.Value - 1]);
            }
            foreach (var effect in effects.Where(e => !string.IsNullOrEmpty(e.Property) && e.Value != 0))
            {
                if (effect.Property == Constant.Property.Money)
                {
                    player.MoneyModifyEvent(effect.Value);
                    continue;
                }
                LifeEventHelper.ModifyPropertyValueEvent(player, effect.Property, effect.Value, effect.Value);
            }
        }

        private void Save()
        {
            PlayerPrefs.SetString(SaveKey, JsonConvert.SerializeObject(m_State));
            PlayerPrefs.Save();
        }

        /// <summary>What is saved: the talents held, the equipped ones by slot and each pool's draws since its last new talent.</summary>
        private class TalentState
        {
            public List<TalentData> Talents = new List<TalentData>();

            public Dictionary<EnumTalent, string> Loaded = new Dictionary<EnumTalent, string>();

            public int StarBodyDraws;

            public int PreditDraws;
        }
    }
}
