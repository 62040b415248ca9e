using System.Collections.Generic;

namespace WingjoyEventSource.Runtime.API
{
    /// <summary>
    /// 命令
    /// A request sent through IMessageBus.SendCommand: Handle changes the state and returns the events that record
    /// the change; the bus saves them and passes each on to its handlers.
    /// </summary>
    public interface ICommand
    {
        List<IEvent> Handle();
    }
}
