using System;

namespace WingjoyEventSource.Runtime.API
{
    /// <summary>
    /// 消息总线
    /// Runs commands and passes the events they make on to the handlers registered for their type.
    /// </summary>
    public interface IMessageBus
    {
        /// <summary>Handles the command, saves its events, then calls the handlers of each event's type.</summary>
        void SendCommand(ICommand command);

        void RegisterEventHandler<T>(Action<T> handler);

        /// <summary>Removes every handler of events of type T.</summary>
        void RemoveEventHandlers<T>();
    }
}
