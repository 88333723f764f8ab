/*
 * Wraps one log record for display, turning each of its fields into text and resolving the user ID
 * to a login name through an employee list that is loaded once and shared by every instance.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using XTBaseData.DataContracts;
using DalteRen.DataContracts;
using DalteRen.Enums;

namespace XTViewModel.UIClasses
{
    public class UILog : INotifyPropertyChanged
    {
        /// <summary>
        /// Filled by the first read of EmpList and then reused for the life of the process, so
        /// later employee changes are not picked up; if the server returns null, the next read
        /// fetches again.
        /// </summary>
        static IEnumerable<EmployeeData> _empList = null;

        static IEnumerable<EmployeeData> EmpList
        {
            get
            {
                if (_empList == null)
                {
                    _empList = CurrentBackend.CurrentServer.Instance(0).EmployeeMethods.GetEmployeeList();
                }
                return _empList;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        internal void NotifyPropertyChanged(string info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }

        public UILog(LogData logData)
        {
            this.logData = logData;
        }

        public LogData logData { set; get; }

        /// <summary>
        /// SingleOrDefault gives null when no employee matches and throws if two employees share
        /// the same AutoID.
        /// </summary>
        public string UserText => EmpList.SingleOrDefault(em => em.AutoID == logData.UserID)?.Login;

        /// <summary>
        /// An ID with no matching enum member prints as its number, for example "17".
        /// </summary>
        public string ActionText => ((ActionID)logData.ActionID).ToString();

        public string DataTypeText => ((DataTypeID)logData.DataTypeID).ToString();

        public string AutoIdText => logData.AutoID.ToString();

        public string LogDateText => logData.LogDate.ToString("yyyy-MM-dd HH:mm:ss.fff");

        public string UserIdText => logData.UserID.ToString();

        public string ActionIdText => logData.ActionID.ToString();

        public string DataTypeIdText => logData.DataTypeID.ToString();

        public string DataIdText => logData.DataID.ToString();

        public string LogText => logData.LogText;

        public string DataBeforeText => logData.DataBefore;

        public string DataAfterText => logData.DataAfter;
    }
}
