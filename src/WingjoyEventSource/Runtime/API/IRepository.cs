using Cysharp.Threading.Tasks;
using WingjoyEventSource.Runtime.Abstract;

namespace WingjoyEventSource.Runtime.API
{
    /// <summary>
    /// 仓库
    /// The aggregates (the life and its players) of the world the event store has open, by ID.
    /// </summary>
    public interface IRepository
    {
        /// <summary>The aggregate of this ID, or null when there is none of type T.</summary>
        T Get<T>(int id) where T : class;

        /// <summary>A new aggregate with the next free ID, kept from now on.</summary>
        T CreateInstance<T>() where T : AggregateRoot, new();

        /// <summary>Writes the state of every aggregate to the event store.</summary>
        UniTask Flush();
    }
}
