/*
 * Forwards calendar operations (month hours, holidays, vacation, illness, exports, sessions and
 * workplans) to a WCF service through a channel built from a shared factory. Every call passes the
 * session handle stored by SetSessionData, so that method should run first; until then the handle
 * is 0. The _service property creates the channel lazily and replaces it when it has been idle
 * past the keep-alive span or after a fault. Data contract arguments are copied into fresh
 * base-type instances before they are sent.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ServiceModel;
using System.Linq;

using DalteRen;

using WorkCalendarInterface;
using WorkCalendarInterface.DataContracts;
using WorkCalendarInterface.WcfInterfaces;

using WcfShared;


#endregion

namespace WorkCalendarWcfConnector
{
  #region WorkCalendarWcfClient

  /// <summary>
  /// WCF client class to export work hours and assigned vacation and illness.
  /// </summary>
  /// <seealso cref="WorkCalendarInterface.IWorkCalendar"/>

  public class WorkCalendarWcfClient : IWorkCalendar
  {
    /// <summary>
    /// Sent as the first argument of every service call; holds the default 0 until SetSessionData
    /// sets it.
    /// </summary>
    protected Int32 _handle;

    protected IWorkCalendarService _channelInstance;

    protected IWorkCalendarService _service
    {
      get
      {
        // Because the timestamp starts at DateTime.MinValue and is reset to it on faults, the
        // first access and the first access after a fault always create a new channel. Otherwise
        // the channel is replaced only when it was last used longer ago than the keep-alive span.
        if (DateTime.Now > ( _lastClientActicity + SharedConst.WcfClientKeepConnectionKeepAlive ))
        {
          _channelInstance = _factory.CreateChannel( );

          ( ( ICommunicationObject )_channelInstance ).Faulted +=
            delegate
            {
              // Forces the next access to build a new channel instead of reusing the faulted one.
              _lastClientActicity = DateTime.MinValue;
            };
        }

        // Every access refreshes the timestamp, so steady use keeps the same channel alive.
        _lastClientActicity = DateTime.Now;

        return _channelInstance;
      }
    }

    protected DateTime _lastClientActicity = DateTime.MinValue;

    protected ChannelFactory<IWorkCalendarService> _factory;

    public WorkCalendarWcfClient()
    {
      _factory = WcfShared.WcfShared.CreateChannelFactory<IWorkCalendarService>( "WorkCalendar/" );

      // A factory fault also resets the timestamp, so the next call requests a new channel.
      _factory.Faulted +=
            delegate
            {
              _lastClientActicity = DateTime.MinValue;
            };
    }

    #region IWorkCalendar Members

    public ICollection<HoursDayData> GetMonthHours( Int32 employeeID, Int32 year, Int32 month )
    {
      return _service.GetMonthHours( _handle, employeeID, year, month );
    }

    public void SetSessionData( Object sessionData )
    {
      // The unboxing cast throws if sessionData is null or is not a boxed Int32.
      _handle = ( Int32 )sessionData;
    }

    public void SetHoliday( DateTime holiday, Int32 repeat, String text )
    {
      _service.SetHoliday( _handle, holiday, repeat, text );
    }

    public void RemoveHoliday( DateTime holiday, String text )
    {
      _service.RemoveHoliday( _handle, holiday, text );
    }

    public void SetVacation( VacationData data )
    {
      // The caller's object, which may be a derived type, is not sent itself; CloneForType fills a
      // new VacationData that goes to the service instead. The three methods below follow the same
      // pattern.
      VacationData newdata = new VacationData( );
      InterfaceTools.CloneForType( data, newdata );
      _service.SetVacation( _handle, newdata );
    }

    public void RemoveVacation( VacationData data )
    {
      VacationData newdata = new VacationData( );
      InterfaceTools.CloneForType( data, newdata );
      _service.RemoveVacation( _handle, newdata );
    }

    public void SetIllness( VacationData data )
    {
      VacationData newdata = new VacationData( );
      InterfaceTools.CloneForType( data, newdata );
      _service.SetIllness( _handle, newdata );
    }

    public void RemoveIllness( VacationData data )
    {
      VacationData newdata = new VacationData( );
      InterfaceTools.CloneForType( data, newdata );
      _service.RemoveIllness( _handle, newdata );
    }

    public ExportResult ExportHours( HoursExportFilter filter )
    {
      // The 'as' cast yields null if the clone is not a HoursExportFilter, and that null would
      // then be sent to the service.
      return _service.ExportHours( _handle, InterfaceTools.GetUpCastedClone( filter, typeof( HoursExportFilter ) ) as HoursExportFilter );
    }

    public ExportResult CalculateHours( HoursExportFilter filter )
    {
      return _service.CalculateHours( _handle, InterfaceTools.GetUpCastedClone( filter, typeof( HoursExportFilter ) ) as HoursExportFilter );
    }

    public void SaveDay( HoursDayData day )
    {
      _service.SaveDay( _handle, InterfaceTools.GetUpCastedClone( day, typeof( HoursDayData ) ) as HoursDayData );
    }

    public ExportResult SessionList( SessionListFilter filter )
    {
      return _service.SessionList( _handle, InterfaceTools.GetUpCastedClone( filter, typeof( SessionListFilter ) ) as SessionListFilter );
    }

    public void FillVacation(IEnumerable<int> empIDs, bool undo)
    {
      _service.FillVacation(_handle, empIDs, undo);
    }

    public ICollection<WorkplanData> GetWorkplan(int employeeID)
    {
      return _service.GetWorkplan(_handle, employeeID);
    }

    public void SetWorkplan(int employeeID, IEnumerable<WorkplanData> workplan)
    {
      // Select is deferred, so each period is cloned only when the sequence is enumerated. A null
      // workplan makes Select throw ArgumentNullException before the service is called.
      _service.SetWorkplan(_handle, employeeID, workplan.Select((period) => { return InterfaceTools.GetUpCastedClone(period, typeof(WorkplanData)) as WorkplanData; }));
    }

    #endregion
  }
  #endregion
}
