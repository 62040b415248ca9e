using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Cysharp.Threading.Tasks;
using Newtonsoft.Json;
using WingjoyEventSource.Runtime.Abstract;
using WingjoyEventSource.Runtime.API;

namespace WingjoyEventSource.Runtime.Implement
{
    /// <summary>
    /// 仓库
    /// The aggregates of the event store's current world, read from its saved states when the repository is made
    /// (and again by Load), and written back, with the random sequence's state, by Flush and by every
    /// IEventStore.Save.
    /// </summary>
    public class Repository : IRepository
    {
        private const string AggregatePrefix = "Aggregate:";

        private const string LastIDKey = "LastID";

        private const string RandomKey = "Random";

        private readonly SQLLiteEventStore m_EventStore;

        private readonly FixedRandom m_FixedRandom;

        private readonly SortedDictionary<int, AggregateRoot> m_Aggregates = new SortedDictionary<int, AggregateRoot>();

        private int m_LastID;

        public Repository(IEventStore eventStore, IFixedRandom fixedRandom)
        {
            m_EventStore = (SQLLiteEventStore)eventStore;
            m_FixedRandom = (FixedRandom)fixedRandom;
            Load();
        }

        public T Get<T>(int id) where T : class
        {
            return m_Aggregates.TryGetValue(id, out var aggregate) ? aggregate as T : null;
        }

        public T CreateInstance<T>() where T : AggregateRoot, new()
        {
            var aggregate = new T { ID = ++m_LastID };
            m_Aggregates[aggregate.ID] = aggregate;
            return aggregate;
        }

        public UniTask Flush()
        {
            m_EventStore.Write(null, Snapshot());
            return UniTask.CompletedTask;
        }

        /// <summary>Every aggregate of type T, by ID.</summary>
        internal IEnumerable<T> GetAll<T>() where T : class
        {
            return m_Aggregates.Values.OfType<T>();
        }

        /// <summary>Reads the aggregates and the random state of the store's current world (none for no world).</summary>
        internal void Load()
        {
            m_Aggregates.Clear();
            m_LastID = 0;
            foreach (var state in m_EventStore.ReadStates())
            {
                if (state.Key == LastIDKey)
                {
                    m_LastID = int.Parse(state.Value.Value, CultureInfo.InvariantCulture);
                }
                else if (state.Key == RandomKey)
                {
                    m_FixedRandom.State = ulong.Parse(state.Value.Value, CultureInfo.InvariantCulture);
                }
                else if (state.Key.StartsWith(AggregatePrefix, StringComparison.Ordinal))
                {
                    var type = Type.GetType(state.Value.Key, true);
                    var aggregate = (AggregateRoot)JsonConvert.DeserializeObject(state.Value.Value, type);
                    m_Aggregates[aggregate.ID] = aggregate;
                }
            }
        }

        /// <summary>Starts a new empty world in the store, its random sequence seeded from the clock.</summary>
        internal void CreateWorld()
        {
            m_EventStore.CreateWorld();
            m_Aggregates.Clear();
            m_LastID = 0;
            m_FixedRandom.Seed((ulong)DateTime.Now.Ticks);
        }

        /// <summary>The state of the world as the store keeps it: key, type name, JSON.</summary>
        internal Dictionary<string, KeyValuePair<string, string>> Snapshot()
        {
            var states = new Dictionary<string, KeyValuePair<string, string>>
            {
                [LastIDKey] = new KeyValuePair<string, string>(SQLLiteEventStore.TypeName(typeof(int)), m_LastID.ToString(CultureInfo.InvariantCulture)),
                [RandomKey] = new KeyValuePair<string, string>(SQLLiteEventStore.TypeName(typeof(ulong)), m_FixedRandom.State.ToString(CultureInfo.InvariantCulture)),
            };
            foreach (var aggregate in m_Aggregates.Values)
            {
                states[AggregatePrefix + aggregate.ID.ToString(CultureInfo.InvariantCulture)] = new KeyValuePair<string, string>(
                    SQLLiteEventStore.TypeName(aggregate.GetType()), JsonConvert.SerializeObject(aggregate));
            }
            return states;
        }
    }
}
