using System.Collections.Generic;
using System.Linq;
using XTBaseData.DataContracts;
using XTDatabase;

namespace XTCore.Log
{
    /// <summary>
    /// Log
    /// Contains a log entry
    /// </summary>
    public class Log : LogData
    {
        public Log(XTModel.LOGS data)
        {
            SetDataFromDB(data);
        }

        /// <summary>
        /// Sets the data from db.
        /// </summary>
        /// <param name="data">The data.</param>
        private void SetDataFromDB(XTModel.LOGS data)
        {
            // Every nullable column is read with its default value when missing, so a log row with
            // a missing user, action, data, type or timestamp still loads.
            UserID = data.USERID.GetValueOrDefault();
            ActionID = data.ACTIONID.GetValueOrDefault();
            AutoID = data.AUTOID;
            DataID = data.DATAID.GetValueOrDefault();
            DataTypeID = data.TYPEID.GetValueOrDefault();
            LogDate = data.LOGTIMESTAMP.GetValueOrDefault();
            LogText = data.LOGTEXT;
            DataBefore = data.DATABEFORE;
            DataAfter = data.DATAAFTER;
        }
        /// <summary>
        /// Returns a FilterData instance for Logs
        /// </summary>
        /// <returns></returns>
        public static FilterData BaseFilter()
        {
            FilterData filter = new FilterData();
            return filter;
        }

        /// <summary>
        /// Gets logtable filtered according to the specified options
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static List<LogData> GetFilteredLogs(FilterData filter)
        {
            List<LogData> resultList = new List<LogData>();

            // Both ends of the time range are inclusive.
            var filteredQuery = XTDatabase.XTDatabase.GetContext().LOGS.Where((l => l.LOGTIMESTAMP >= filter.StartTime && filter.EndTime >= l.LOGTIMESTAMP));

            // A null or empty id list means no filter on that field; missing database values are matched
            // as 0.
            if (filter.UserIDs?.Any() == true)
                filteredQuery = filteredQuery.Where((l) => filter.UserIDs.Contains(l.USERID ?? 0));

            if (filter.DataTypeIDs?.Any() == true)
                filteredQuery = filteredQuery.Where((l) => filter.DataTypeIDs.Contains(l.TYPEID ?? 0));

            if (filter.ActionIDs?.Any() == true)
                filteredQuery = filteredQuery.Where((l) => filter.ActionIDs.Contains(l.ACTIONID ?? 0));

            if (filter.DataIDs?.Any() == true)
                filteredQuery = filteredQuery.Where((l) => filter.DataIDs.Contains(l.DATAID ?? 0));

            // The query runs in the database first; only the rows it returns are turned into Log
            // objects in memory.
            resultList.AddRange(filteredQuery.ToList().Select(dbLog => new Log(dbLog)));
            return resultList;
        }
    }
}
