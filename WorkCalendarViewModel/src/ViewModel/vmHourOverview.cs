/*
 * Holds the settings for exporting an hour overview: the employees and groups to include, the
 * reporting period, whether an HTML file is generated and opened, and the output file name.
 * Employees and Groups are observable collections whose change handlers rebuild the inherited
 * EmpIDs and GroupIDs lists. The LastMonth, LastWeek, LastNDays and ThisMonth setters each fill
 * PeriodFrom and PeriodTo when set to true, then rebuild the file name and refresh every binding.
 * AllowPeriodFromChange decides both whether PeriodFrom can be written and whether the file name
 * carries one date or two.
 */
using WorkCalendarInterface.DataContracts;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using WorkCalendarStrings;




using XTViewModel;

namespace WorkCalendarViewModel.ViewModel
{
    public class vmHourOverview : HoursExportFilter, INotifyPropertyChanged
    {



        protected bool _generateHtmlFile;
        bool _openHtmlFileEnabled;
        protected string _outputFilePath = string.Empty;
        protected  bool _lastMonth;
        protected  bool _lastWeek;
        protected  bool _lastNDays;
        protected bool _thisMonth;
        /// <summary>
        /// Day count for the LastNDays period; it only moves the period while _lastNDays is true.
        /// </summary>
        protected int _lastNDaysVal;

        public event PropertyChangedEventHandler PropertyChanged;

        public vmHourOverview()
        {

            Employees = new ObservableCollection<UIEmployee>();
            // Any add, remove or replace rebuilds EmpIDs from the whole collection, so duplicate
            // employees give duplicate IDs.
            Employees.CollectionChanged += Employees_CollectionChanged;


            Groups = new ObservableCollection<UIGroup>();
            Groups.CollectionChanged += Groups_CollectionChanged;



            // Going through the setter also sets OpenHtmlFileEnabled to true, so by default the
            // file is both made and opened.
            GenerateHtmlFile = true;
            OpenHtmlFile = true;
        }

        private void Groups_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Clears and refills instead of reading the change arguments, so the ID order always
            // matches Groups after any kind of change.
            GroupIDs.Clear();
            foreach (UIGroup temp in Groups)
            {
                GroupIDs.Add(temp.Group.AutoID);
            }

        }


        private void Employees_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            EmpIDs.Clear();
            foreach (UIEmployee temp in Employees)
            {
                EmpIDs.Add(temp.Employee.AutoID);
            }
        }

        public void NotifyPropertyChanged(string info)
        {
            // With no subscribers the event is null, and the check avoids a
            // NullReferenceException.
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(info));
            }
        }


        public bool OpenHtmlFile { get; set; }

        public bool GenerateHtmlFile
        {
            get { return _generateHtmlFile; }
            set
            {
                _generateHtmlFile = value;
                // Turning generation off also turns opening off; turning it back on only
                // re-enables opening and leaves OpenHtmlFile false.
                if (value == false)
                {
                    OpenHtmlFile = false;
                    NotifyPropertyChanged("OpenHtmlFile");
                }
                _openHtmlFileEnabled = value;
                NotifyPropertyChanged("OpenHtmlFileEnabled");
            }
        }

        public bool OpenHtmlFileEnabled
        {
            get { return _openHtmlFileEnabled; }
            set { _openHtmlFileEnabled = value; }
        }

        public bool AllowPeriodFromChange { get; set; }

        public int LastNDaysVal
        {
            get { return _lastNDaysVal; }
            set
            {
                _lastNDaysVal = value;
                if (_lastNDays)
                {
                    // Example: with LastNDaysVal 7 the period runs from seven days before today
                    // through today, eight calendar days, both at midnight.
                    PeriodFrom = DateTime.Now.AddDays(-LastNDaysVal).Date;
                    PeriodTo = DateTime.Now.Date;
                    SetOutPutFilePath();
                    // An empty property name tells bindings that every property changed, so all
                    // period controls refresh at once.
                    NotifyPropertyChanged(string.Empty);
                }
            }
        }

        public bool LastMonth
        {
            get { return _lastMonth; }
            set
            {
                _lastMonth = value;
                // Setting the flag to false only stores it; the period stays as the last selector
                // left it.
                if (_lastMonth)
                {
                    // Run on any day of March, temp falls in February, so PeriodFrom is 1 February
                    // and PeriodTo is the day before 1 March, covering 28 or 29 days; in January
                    // AddMonths rolls the year back.
                    DateTime temp = DateTime.Now.AddMonths(-1);
                    PeriodFrom = new DateTime(temp.Year, temp.Month, 1);
                    PeriodTo = new DateTime(temp.Year, temp.Month, 1).AddMonths(1).AddDays(-1);

                    
                    SetOutPutFilePath();
                    NotifyPropertyChanged(string.Empty);
                }
            }
        }

        public bool LastWeek
        {
            get { return _lastWeek; }
            set
            {
                _lastWeek = value;
                if (_lastWeek)
                {
                    // Sunday counts as day 0, so it is shifted to count days since Monday: on a
                    // Wednesday this steps back 9 days to the Monday of the week before, and PeriodTo
                    // is the Sunday six days later. On a Sunday it steps back 13 days.
                    DateTime temp = DateTime.Now.AddDays(-(((int)DateTime.Now.DayOfWeek + 6) % 7) - 7);
                    PeriodFrom = temp.Date;
                    PeriodTo = temp.AddDays(6).Date;

                    SetOutPutFilePath();
                    NotifyPropertyChanged(string.Empty);
                }
            }
        }

        public bool LastNDays
        {
            get { return _lastNDays; }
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
            get { return _thisMonth; }
            set
            {
                _thisMonth = value;
                if (_thisMonth)
                {
                    // PeriodTo is today, not the month end, so the period runs from the first of
                    // the month through today.
                    DateTime temp = DateTime.Now.Date;
                    PeriodFrom = new DateTime(temp.Year, temp.Month, 1);
                    PeriodTo = temp;

                    SetOutPutFilePath();
                    NotifyPropertyChanged(string.Empty);
                }
            }
        }

        public string OutputFilePath
        {
            get { return _outputFilePath;}
            // The setter raises no change event; bindings see new names through the PeriodFrom and
            // PeriodTo setters and the selectors' full refresh.
            set { _outputFilePath = value; }
        }


        /// <summary>
        /// Reads the backing fields directly, so it must run after both dates are assigned, which
        /// is why each selector calls it last; the name follows the pattern
        /// caption_yyyyMMdd-yyyyMMdd.xml.
        /// </summary>
        public void SetOutPutFilePath()
        {
            if (AllowPeriodFromChange)
            {
                string myString = Strings.Caption_HourOverviewFilename + "_" + this._periodFrom.ToString("yyyyMMdd") + "-" + this._periodTo.ToString("yyyyMMdd") + ".xml";

                this.OutputFilePath = myString;
            }
            else
            {
                // With a locked start date only the end date names the file, as
                // caption_yyyyMMdd.xml.
                string myString = Strings.Caption_HourOverviewFilename + "_" + this._periodTo.ToString("yyyyMMdd") + ".xml";
                this.OutputFilePath = myString;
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
                // When the start is locked the assignment is dropped without notice, so the
                // selectors then move only PeriodTo.
                if (AllowPeriodFromChange)
                {
                    _periodFrom = value;
                }
                // Raised even when the value was dropped, because the file name depends on the
                // period.
                NotifyPropertyChanged("OutputFilePath");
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
                // A default name is built only when none exists and the start is locked; a name
                // already set is kept.
                if (string.IsNullOrWhiteSpace(this._outputFilePath) && AllowPeriodFromChange ==false)
                {
                    SetOutPutFilePath();
                }
                NotifyPropertyChanged("OutputFilePath");
            }
        }


        /// <summary>
        /// Replacing this instance would leave the new collection without the constructor's
        /// CollectionChanged handler, so EmpIDs would stop following it.
        /// </summary>
        public ObservableCollection<UIEmployee> Employees { get; set; }


        public ObservableCollection<UIGroup> Groups { get; set; }

    }
}
