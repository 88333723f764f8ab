/*
 * Implements the work calendar interface on the client side by forwarding each call to a WCF
 * service channel, with the stored session handle as the first argument. The channel comes from
 * the _channel property, which builds a new one from the shared factory on first use, after the
 * keep-alive period passes idle, or after a fault resets the shared timestamp. Some data contract
 * arguments are rebuilt as new instances by InterfaceTools helpers before they are sent.
 * SetSessionData supplies the handle that every later call passes to the service.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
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
        /// <summary>
        /// Built once in the constructor, and used to create each replacement channel.
        /// </summary>
        protected ChannelFactory<IWorkCalendarService> _factory;
        /// <summary>
        /// Cached proxy, replaced only inside the _channel getter.
        /// </summary>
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

        /// <summary>
        /// Starting at MinValue makes the first _channel access create a channel, because the
        /// current time is later than MinValue plus the keep-alive period.
        /// </summary>
        protected DateTime _lastClientActicity = DateTime.MinValue;

        public WorkCalendarWcfClient()
        {
            // HostHttpAddress wins when it is non-empty; if it is missing or empty, HostBaseAdress
            // is used instead.
            BaseAddress = string.IsNullOrEmpty(ConfigurationManager.AppSettings["HostHttpAddress"]) ? ConfigurationManager.AppSettings["HostBaseAdress"] : ConfigurationManager.AppSettings["HostHttpAddress"];
            _factory = CreateChannelFactory<IWorkCalendarService>("WorkCalendar/");
            // A factory fault also forces a new channel on the next call.
            _factory.Faulted += (o, a) => _lastClientActicity = DateTime.MinValue;
        }

        /// <summary>
        /// The unboxing cast throws on null, or on anything that is not a boxed int.
        /// </summary>
        public void SetSessionData(object sessionData) => _handle = (int)sessionData;
        public ICollection<HoursDayData> GetMonthHours(int employeeID, int year, int month) => _channel.GetMonthHours(_handle, employeeID, year, month);
        public void SetHoliday(DateTime holiday, int repeat, string text) => _channel.SetHoliday(_handle, holiday, repeat, text);
        public void RemoveHoliday(DateTime holiday, string text) => _channel.RemoveHoliday(_handle, holiday, text);
        public void SetVacation(VacationData data) => _channel.SetVacation(_handle, Plain(data));
        public void RemoveVacation(VacationData data) => _channel.RemoveVacation(_handle, Plain(data));
        public void SetIllness(VacationData data) => _channel.SetIllness(_handle, Plain(data));
        public void RemoveIllness(VacationData data) => _channel.RemoveIllness(_handle, Plain(data));
        public ExportResult ExportHours(HoursExportFilter filter) => _channel.ExportHours(_handle, InterfaceTools.GetUpCastedClone(filter, typeof(HoursExportFilter)) as HoursExportFilter);
        public ExportResult CalculateHours(HoursExportFilter filter) => _channel.CalculateHours(_handle, InterfaceTools.GetUpCastedClone(filter, typeof(HoursExportFilter)) as HoursExportFilter);
        public void SaveDay(HoursDayData day) => _channel.SaveDay(_handle, InterfaceTools.GetUpCastedClone(day, typeof(HoursDayData)) as HoursDayData);
        public ExportResult SessionList(SessionListFilter filter) => _channel.SessionList(_handle, InterfaceTools.GetUpCastedClone(filter, typeof(SessionListFilter)) as SessionListFilter);
        public void FillVacation(IEnumerable<int> empIDs, bool undo) => _channel.FillVacation(_handle, empIDs, undo);
        public ICollection<WorkplanData> GetWorkplan(int employeeID) => _channel.GetWorkplan(_handle, employeeID);
        /// <summary>
        /// Select is lazy, so the copies are made only when the sequence is enumerated; a null
        /// workplan throws before the service is called.
        /// </summary>
        public void SetWorkplan(int employeeID, IEnumerable<WorkplanData> workplan) => _channel.SetWorkplan(_handle, employeeID, workplan.Select(period => InterfaceTools.GetUpCastedClone(period, typeof(WorkplanData)) as WorkplanData));

        /// <summary>
        /// Creates an exact VacationData and fills it from the argument, so the service receives
        /// that type even when a subclass is passed in.
        /// </summary>
        static VacationData Plain(VacationData data) { var newdata = new VacationData(); InterfaceTools.CloneForType(data, newdata); return newdata; }
    }
}
