using SecondLife.API;
using SecondLife.Data;
using WingjoyEventSource.Runtime.API;

namespace SecondLife.Evnets
{
    /// <summary>
    /// 证书事件
    /// A player's way to a licence moved on: registered, passed or failed a test, or got the licence (State).
    /// </summary>
    public class EventCertificate : IEvent
    {
        public int AggregateID { get; set; }

        public EnumCertificate Certificate { get; set; }

        public EnumCertificateState State { get; set; }

        public bool Passed { get; set; }

        public void FillData(EnumCertificate certificate, EnumCertificateState state, bool passed)
        {
            Certificate = certificate;
            State = state;
            Passed = passed;
        }
    }
}
