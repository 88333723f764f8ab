/*
 * Declares the in-process export operations: running an export from a filter, reading the stored
 * filters, saving or adding one, and removing or activating one by name.
 */
using System.Collections.Generic;
using NodeExportInterface.DataContracts;

namespace NodeExportInterface
{
    public interface INodeExport
    {
        ExportResult XMLExport(ExportFilter filter);

        ICollection<ExportFilter> GetExportFilters();

        void SaveExportFilter(ExportFilter filter);

        void AddExportFilter(ExportFilter filter);

        void RemoveExportFilter(string filterName);

        void SetActiveFilter(string filterName);
    }
}
