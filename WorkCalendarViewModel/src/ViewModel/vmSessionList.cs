/*
 * Extends the session list filter with settings a view can bind to. Quick period flags fill
 * PeriodFrom and PeriodTo, and an output file name is built from those dates. Employee and group
 * collections have their AutoIDs mirrored into the inherited EmpIDs and GroupIDs lists.
 * AllowPeriodFromChange is shared by the period setters and the file name: while it is false,
 * PeriodFrom ignores writes and the name carries only the end date.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;

namespace WorkCalendarViewModel.ViewModel
{
    public class vmSessionList : WorkCalendarInterface.DataContracts.SessionListFilter, INotifyPropertyChanged
    {
        #region Property: GenerateHTMLFile
        protected bool _generateHtmlFile;
        public bool OpenHtmlFile { get; set; }
        /// <summary>
        /// Turning generation off also clears OpenHtmlFile. OpenHtmlFileEnabled always follows the
        /// new value, so the open option is only editable while generation is on.
        /// </summary>
        public bool GenerateHtmlFile
        {
            get
            {
                return _generateHtmlFile;
            }
            set
            {
                _generateHtmlFile = value;
                if (!value)
                {
                    OpenHtmlFile = false;
                    NotifyPropertyChanged(nameof(OpenHtmlFile));
                }
                _openHtmlFileEnabled = value;                
                NotifyPropertyChanged(nameof(OpenHtmlFileEnabled));
            }
        }
        
        private bool _openHtmlFileEnabled = false;
        public bool OpenHtmlFileEnabled
        {
            get
            {
                return _openHtmlFileEnabled;
            }
            set
            {
                _openHtmlFileEnabled = value;
            }
        }
        #endregion Property: GenerateHTMLFile

        #region Property: Period
        /// <summary>
        /// True lets PeriodFrom be written and puts both dates in the file name. False, the
        /// default, keeps PeriodFrom unchanged and names the file by PeriodTo alone.
        /// </summary>
        public bool AllowPeriodFromChange { get; set; } = false;
        protected bool _lastMonth = false;
        protected bool _lastWeek = false;
        protected bool _lastNDays = false;
        protected bool _thisMonth = false;
        /// <summary>
        /// Day count for LastNDays: with 7, the period runs from seven days ago to today, eight
        /// calendar days inclusive, and with 0 it covers today only.
        /// </summary>
        protected int _lastNDaysVal = 0;
        public int LastNDaysVal
        { 
            get
            {
                return _lastNDaysVal;
            }
            set
            {
                _lastNDaysVal = value;
                // Recalculates only while LastNDays is on, so the count and the flag can be set in
                // either order.
                if (_lastNDays)
                {
                    PeriodFrom = DateTime.Now.AddDays(-LastNDaysVal).Date;
                    PeriodTo = DateTime.Now.Date;
                    SetOutPutFilePath();
                    NotifyPropertyChanged(string.Empty);
                }
            }
        }
        public bool LastMonth
        {
            get
            {
                return _lastMonth;
            }
            set
            {
                // Setting a flag to false only stores it; the dates keep their last values, and
                // the other flags are not touched.
                _lastMonth = value;
                if (_lastMonth)
                {
                    // AddMonths also handles the year turn: on any day in January, dtDate falls in
                    // December of the year before, giving 1 to 31 December. PeriodTo is the first
                    // of the following month minus one day, so it ends on 28, 29, 30 or 31 as
                    // needed.
                    DateTime dtDate = DateTime.Now.AddMonths(-1);
                    PeriodFrom = new DateTime(dtDate.Year, dtDate.Month, 1);
                    PeriodTo = new DateTime(dtDate.Year, dtDate.Month, 1).AddMonths(1).AddDays(-1);
                    SetOutPutFilePath();
                    // An empty property name tells bindings that every property changed, covering
                    // the flags, both dates and OutputFilePath at once.
                    NotifyPropertyChanged(string.Empty);
                }
            }
        }
        public bool LastWeek
        {
            get
            {
                return _lastWeek;
            }
            set
            {
                _lastWeek = value;
                if (_lastWeek)
                {
                    // DayOfWeek counts Sunday as 0, so it is shifted to count days since Monday. On a
                    // Wednesday it goes back 9 days, giving Monday to Sunday of the previous week. On
                    // a Sunday it goes back 13 days, to the Monday of the previous week.
                    DateTime dtDate = DateTime.Now.AddDays(-(((int)DateTime.Now.DayOfWeek + 6) % 7) - 7); 
                    PeriodFrom = dtDate.Date;
                    PeriodTo = dtDate.AddDays(6).Date;
                    SetOutPutFilePath();
                    NotifyPropertyChanged(string.Empty);
                }
            }
        }
        public bool LastNDays
        {
            get
            {
                return _lastNDays;
            }
            set
            {
                _lastNDays = value;
                if (_lastNDays)
                {
                    PeriodFrom = DateTime.Now.AddDays(-LastNDaysVal).Date;
                    PeriodTo = DateTime.Now.Date;
                    SetOutPutFilePath();
                    NotifyPropertyChanged(string.Empty);
                }
            }
        }
        public bool ThisMonth
        {
            get
            {
                return _thisMonth;
            }
            set
            {
                _thisMonth = value;
                if (_thisMonth)
                {
                    DateTime dtDate = DateTime.Now.Date;
                    PeriodFrom = new DateTime(dtDate.Year, dtDate.Month, 1);
                    PeriodTo = dtDate;
                    SetOutPutFilePath();
                    NotifyPropertyChanged(string.Empty);
                }
            }
        }
        #endregion Property: Period
        protected string _outputFilePath = string.Empty;
        public string OutputFilePath
        {
            get
            {
                return _outputFilePath;
            }
            set
            {
                _outputFilePath = value;
            }
        }
        /// <summary>
        /// Reads the inherited _periodFrom and _periodTo fields. The result is
        /// caption_yyyyMMdd-yyyyMMdd.xml when AllowPeriodFromChange is true, otherwise
        /// caption_yyyyMMdd.xml with the end date only. It raises no event itself.
        /// </summary>
        public void SetOutPutFilePath()
        {
            string strOutfile;
            if (AllowPeriodFromChange)
            {
                strOutfile = WorkCalendarStrings.Strings.Caption_HourOverviewFilename + "_" + _periodFrom.ToString("yyyyMMdd") + "-" + _periodTo.ToString("yyyyMMdd") + ".xml";
                OutputFilePath = strOutfile;
            }
            else
            {
                strOutfile = WorkCalendarStrings.Strings.Caption_HourOverviewFilename + "_" + _periodTo.ToString("yyyyMMdd") + ".xml";
                OutputFilePath = strOutfile;
            }
        }
        public override DateTime PeriodFrom
        {
            get
            {
                return _periodFrom;
            }

            set
            {
                // When AllowPeriodFromChange is false the value is dropped, so the period flags
                // move only the end date in that mode.
                if (AllowPeriodFromChange)
                {
                    _periodFrom = value;
                }
                NotifyPropertyChanged(nameof(OutputFilePath));
            }
        }
        public override DateTime PeriodTo
        {
            get
            {
                return _periodTo;
            }

            set
            {
                _periodTo = value;
                // The name is generated here only while it is still empty. Later PeriodTo writes
                // leave it as it is until a period flag or a direct SetOutPutFilePath call
                // rebuilds it.
                if (String.IsNullOrWhiteSpace(_outputFilePath) && !AllowPeriodFromChange)
                    SetOutPutFilePath(); // init outputFilepath only for mode AllowPeriodFromChange = false
                NotifyPropertyChanged(nameof(OutputFilePath));
            }
        }
        #region Collections
        public ObservableCollection<XTViewModel.UIEmployee> Employees { get; set; }
        public ObservableCollection<XTViewModel.UIGroup> Groups { get; set; }

        /// <summary>
        /// The handlers are attached before anything is added, so the ID lists follow every later
        /// change. Setting GenerateHtmlFile first also enables OpenHtmlFile.
        /// </summary>
        public vmSessionList()
        {
            Employees = new ObservableCollection<XTViewModel.UIEmployee>();
            Employees.CollectionChanged += Employees_CollectionChanged;
            Groups = new ObservableCollection<XTViewModel.UIGroup>();
            Groups.CollectionChanged += Groups_CollectionChanged;
            GenerateHtmlFile = true;
            OpenHtmlFile = true;
        }

        private void Groups_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Rebuilt from scratch on any kind of change, so GroupIDs keeps the collection's order
            // and repeats an ID for a group listed twice; employees are handled the same way
            // below.
            GroupIDs.Clear();
            foreach (XTViewModel.UIGroup grp in Groups)
            {
                GroupIDs.Add(grp.Group.AutoID);
            }
        }

        private void Employees_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            EmpIDs.Clear();
            foreach (XTViewModel.UIEmployee emp in Employees)
            {
                EmpIDs.Add(emp.Employee.AutoID);
            }
        }
        #endregion

        #region interfaces
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                // raise event to let the framework know a property has changed
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
    }
}
