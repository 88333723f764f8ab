/*
 * Records application actions. Each AddLog call writes a trace line. When DoLog is true, it also
 * inserts one LOGS row and saves it at once, stamped with the current UTC time and the logged-in
 * user's id.
 */
using System.Diagnostics;
using DalteRen;
using XTDatabase;
using XTModel;

// XTLog for writing Log statements

namespace XTCore
{
    public class XTLog
    {
        protected XTApplication _application = null;

        public bool DoLog { get; set; }

        public XTLog(XTApplication application)
        {
            // Database logging starts on; LoadSettings and SaveSettings switch it off when the
            // active config's log level is 0 or missing.
            DoLog = true;
            _application = application;
        }

        public void AddLog(short actionId, string message, int dataTypeID = 0, int dataID = 0, string data_before = "", string data_after = "")
        {
            Trace.TraceInformation("Performing Action {0:d} on Type {1:d} with Entry {2:d}. Info: {3}", actionId, dataTypeID, dataID, message);

            if (DoLog)
            {
                Entities db = XTDatabase.XTDatabase.GetContext();

                LOGS log = new LOGS();
                log.ACTIONID = actionId;
                log.DATAID = dataID;
                log.TYPEID = (short)dataTypeID;
                // The user id defaults to 0, so entries written before anyone logs in still store
                // a user value.
                log.USERID = 0;
                log.DATABEFORE = data_before;
                log.DATAAFTER = data_after;

                if (_application.LoginUser != null)
                {
                    log.USERID = _application.LoginUser.AutoID;
                }

                log.LOGTIMESTAMP = XTCore.Tools.CurrentUtcDateTime;
                log.LOGTEXT = message;
                db.LOGS.Add(log);
                db.SaveChanges();
            }
        }
    }
}
