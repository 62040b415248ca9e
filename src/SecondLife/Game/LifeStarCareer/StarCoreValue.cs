using System.Collections.Generic;
using System.Linq;
using CatLib;
using SecondLife.Data;
using SecondLife.Evnets;
using SecondLife.Helper;
using WingjoyEventSource.Runtime.API;
using WingjoyEventSource.Runtime.Facotries;
using WingjoyEventSource.Runtime.Helper;

namespace SecondLife.Game.LifeStarCareer
{
    /// <summary>
    /// 明星核心数据
    /// A star's career: where they stand, the contract, the heat (热度) and its level, the star weight (咖力) that
    /// face cards cost, and the orders taken this year (one of each kind).
    /// </summary>
    public class StarCoreValue
    {
        /// <summary>The player's performing abilities that the star career trains: the attribute and its name.</summary>
        private static readonly (string Field, string Name)[] s_Abilities =
        {
            ("SingAbility", "唱歌"), ("DanceAbility", "舞蹈"), ("ActAbility", "表演"), ("VarietyAbility", "综艺"),
        };

        /// <summary>The heat at which each level after Unknown begins.</summary>
        private static readonly int[] s_HeatLevels = { 10, 50, 100, 200, 400, 800, 1600 };

        public EnumStarState StarState;

        public StarContract Contract;

        public IntField Heat = new IntField(0, 0, int.MaxValue);

        public IntField StarWeight = new IntField(0, 0, 100);

        public List<StarOrder> Orders = new List<StarOrder>();

        public EnumStarHeat StarHeatLv
        {
            get
            {
                int level = 0;
                while (level < s_HeatLevels.Length && Heat.Value >= s_HeatLevels[level])
                {
                    level++;
                }
                return (EnumStarHeat)level;
            }
        }

        public bool CheckHadOrder(EnumJobOrder jobOrder)
        {
            return Orders.Any(order => !order.IsCommercial && !order.IsTelevision && order.JobOrder == jobOrder);
        }

        public bool CheckHadOrder(EnumCommercialOrder commercialOrder)
        {
            return Orders.Any(order => order.IsCommercial && order.CommercialOrder == commercialOrder);
        }

        /// <summary>Each of the self player's performing abilities as 唱歌：35.</summary>
        public List<string> GetAllAbilityDescs()
        {
            return Abilities(LifePlayer.SelfPlayer).Select(ability => ability.Name + "：" + ability.Field.Value).ToList();
        }

        /// <summary>The heat changes by value, saved.</summary>
        internal void AddHeat(LifePlayer player, int value, string reason)
        {
            Heat.Value += value;
            Save(player, reason);
        }

        /// <summary>The star takes the order: paid at once, the heat it brings added; saved.</summary>
        public void TakeOrder(LifePlayer player, StarOrder order)
        {
            Orders.Add(order);
            player.Money.Value += order.Pay;
            Heat.Value += order.Heat;
            Save(player, order.Name);
        }

        /// <summary>A random performing ability of the player rises by min to max (name: which one), saved.</summary>
        internal void RaiseAbility(LifePlayer player, int min, int max, out string name, out int value)
        {
            var random = App.Make<IFixedRandom>();
            var abilities = Abilities(player);
            var ability = abilities[random.Range(0, abilities.Count)];
            name = ability.Name;
            value = random.Range(min, max, true);
            LifeEventHelper.ModifyPropertyValueEvent(player, ability.FieldName, value, value);
        }

        private static List<(IntField Field, string FieldName, string Name)> Abilities(LifePlayer player)
        {
            return s_Abilities.Select(ability => (player.GetIntField(ability.Field), ability.Field, ability.Name))
                .Where(ability => ability.Item1 != null).ToList();
        }

        /// <summary>The turn of the year: the orders of the year are done with.</summary>
        internal void NextYear()
        {
            Orders.Clear();
        }

        internal void Save(LifePlayer player, string reason)
        {
            var events = WingjoyEventCache.GetEventList();
            var ev = WingjoyEventsFactory.CreateEvent<EventStarCareer>(player.ID);
            ev.FillData(reason, Heat.Value, StarWeight.Value, player.Money.Value, Contract?.Salary ?? 0);
            events.Add(ev);
            App.Make<IEventStore>().Save(events);
        }
    }
}
