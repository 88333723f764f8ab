using System;
using System.ServiceModel;
using WCFConnector2;
using WorkCalendarInterface.WcfInterfaces;
using WorkCalendarInterface;
using WorkCalendarInterface.DataContracts;
using DalteRen;

namespace WorkCalendarWcfConnector2
{
    public class WorkCalendarWcfClient : WcfClientBase, IWorkCalendar
    {
        protected ChannelFactory<IWorkCalendarService> _factory;
        protected IWorkCalendarService _channelInstance;

        protected IWorkCalendarService _channel
        {
            get
            {
                // A new channel is created on first use, after the keep-alive period passes idle,
                // or after a fault, since the Faulted handler resets the timestamp to MinValue.
                if (DateTime.Now > _lastClientActicity + SharedConst.WcfClientKeepConnectionKeepAlive)
                {
                    _channelInstance = _factory.CreateChannel();
                    ((ICommunicationObject)_channelInstance).Faulted += (o, a) => _lastClientActicity = DateTime.MinValue;
                }
                // Every access refreshes the timestamp, so the idle period counts from the last
                // use.
                _lastClientActicity = DateTime.Now;
                return _channelInstance;
            }
        }

        protected DateTime _lastClientActicity = DateTime.MinValue;
    }
}
