/*
 * Forwards each INodeExport call to a WCF service channel, passing the stored handle as the first
 * argument. The channel is created on first use and replaced when it has been idle longer than the
 * shared keep-alive span, or after the channel or its factory faults.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;

using NodeExportInterface.WcfInterfaces;
using NodeExportInterface.DataContracts;
using WcfShared;

namespace NodeExportWcfConnector {
   public class NodeExportSClient : NodeExportInterface.INodeExport {

      protected ChannelFactory<INodeExportService> _factory;
      protected INodeExportService _service {
         get {
            // The activity time starts at DateTime.MinValue, so the first access always creates a
            // channel; both fault handlers reset it to MinValue, so the next access builds a new
            // one.
            if (DateTime.Now > _lastClientActicity + DalteRen.SharedConst.WcfClientKeepConnectionKeepAlive) {
               _channelInstance = _factory.CreateChannel();
               ((ICommunicationObject)_channelInstance).Faulted += (o, a) => { _lastClientActicity = DateTime.MinValue; };
            }
            // Stamped on every access, so calls spaced closer than the keep-alive span reuse one
            // channel.
            _lastClientActicity = DateTime.Now;
            return _channelInstance;
         }
      }
      protected INodeExportService _channelInstance;
      protected DateTime _lastClientActicity = DateTime.MinValue;
      protected int _handle = 42;

      public NodeExportSClient() {
         _factory = WcfShared.WcfShared.CreateChannelFactory<INodeExportService>("NodeExport/");
         _factory.Faulted += (o, a) => { _lastClientActicity = DateTime.MinValue; };
      }
      /// <summary>
      /// Affects only calls made after it.
      /// </summary>
      public void SetHandle(int handle) {
         _handle = handle;
      }

      public ExportResult XMLExport(ExportFilter filter) {
         return _service.XMLExport(_handle, filter);
      }
      public ICollection<ExportFilter> GetExportFilters() {
         return _service.GetExportFilters(_handle);
      }
      public void SaveExportFilter(ExportFilter filter) {
         _service.SaveExportFilter(_handle, filter);
      }
      public void AddExportFilter(ExportFilter filter) {
         _service.AddExportFilter(_handle, filter);
      }
      public void RemoveExportFilter(string filterName) {
         _service.RemoveExportFilter(_handle, filterName);
      }
      public void SetActiveFilter(string filterName) {
         _service.SetActiveFilter(_handle, filterName);
      }

   }
}
