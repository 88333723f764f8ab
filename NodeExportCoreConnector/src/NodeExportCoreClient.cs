/*
 * Implements the export interface by forwarding each call, together with the application object
 * stored by SetApplication, through CallHelper to static NodeExportApplication methods.
 * SetApplication must run before the other members, since each of them passes that stored object
 * on.
 */
using System.Collections.Generic;
using XTCore;
using DalteRen;
using NodeExportCore;
using NodeExportInterface;
using NodeExportInterface.DataContracts;

namespace NodeExportCoreConnector
{
    public class NodeExportCoreClient : INodeExport
    {
        protected XTApplication _app;

        public void SetApplication(object app)
        {
            // The as cast leaves _app null when the object is not an XTApplication, and that null
            // is then passed to every later call.
            _app = app as XTApplication;
        }

        public ExportResult XMLExport(ExportFilter filter)
        {
            return CallHelper.CallFunction<ExportResult, XTApplication, ExportFilter>(NodeExportApplication.GetExportXML, _app, filter);
        }

        public ICollection<ExportFilter> GetExportFilters()
        {
            return CallHelper.CallFunction<List<ExportFilter>, XTApplication>(NodeExportApplication.GetAllFilter, _app);
        }

        public void SaveExportFilter(ExportFilter filter)
        {
            // Shares SaveExportFilter with AddExportFilter; only the final argument differs, false
            // here and true there.
            CallHelper.CallProcedure<XTApplication, ExportFilter, bool>(NodeExportApplication.SaveExportFilter, _app, filter, false);
        }

        public void AddExportFilter(ExportFilter filter)
        {
            CallHelper.CallProcedure<XTApplication, ExportFilter, bool>(NodeExportApplication.SaveExportFilter, _app, filter, true);
        }

        public void RemoveExportFilter(string filterName)
        {
            CallHelper.CallProcedure<XTApplication, string>(NodeExportApplication.RemoveExportFilter, _app, filterName);
        }

        public void SetActiveFilter(string filterName)
        {
            CallHelper.CallProcedure<XTApplication, string>(NodeExportApplication.SetActiveFilter, _app, filterName);
        }
    }
}
