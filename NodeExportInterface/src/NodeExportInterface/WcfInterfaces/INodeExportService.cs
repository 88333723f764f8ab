/*
 * Exposes the same export operations as a WCF service contract. Every operation takes an extra int
 * handle as its first argument, ahead of the parameters INodeExport uses.
 */
using System.Collections.Generic;
using System.ServiceModel;
using NodeExportInterface.DataContracts;

namespace NodeExportInterface.WcfInterfaces
{
    [ServiceContract]
    public interface INodeExportService
    {
        [OperationContract]
        ExportResult XMLExport(int handle, ExportFilter filter);

        /// <summary>
        /// Returns a List here, where INodeExport returns an ICollection.
        /// </summary>
        [OperationContract]
        List<ExportFilter> GetExportFilters(int handle);

        [OperationContract]
        void SaveExportFilter(int handle, ExportFilter filter);

        [OperationContract]
        void AddExportFilter(int handle, ExportFilter filter);

        [OperationContract]
        void RemoveExportFilter(int handle, string filterName);

        [OperationContract]
        void SetActiveFilter(int handle, string filterName);
    }
}
