namespace WingjoyEventSource.Runtime.API
{
    /// <summary>
    /// 事件
    /// A thing that happened to one aggregate (a life, a player): made by WingjoyEventsFactory, filled, applied to
    /// the state, and appended to the event store's journal by IEventStore.Save.
    /// </summary>
    public interface IEvent
    {
        /// <summary>The ID of the aggregate the event happened to.</summary>
        int AggregateID { get; set; }
    }
}
