/*
 * Two bindable wrappers over data contracts. vmVacationData adds an employee object that keeps
 * EmployeeID in step, plus a validation check. vmWorkplanEntry copies an existing workplan record
 * and exposes its validity bounds as display text and boolean switches, with MINDATE and MAXDATE
 * standing for no start and no end.
 */
using System;
using System.ComponentModel;

namespace WorkCalendarViewModel.ViewModel
{
    public class vmVacationData : WorkCalendarInterface.DataContracts.VacationData, INotifyPropertyChanged
    {
        #region properties
        protected DalteRen.DataContracts.EmployeeData _employee;
        public DalteRen.DataContracts.EmployeeData Employee
        {
            get
            {
                return _employee;
            }
            set
            {
                // Copies the employee's AutoID into the inherited EmployeeID that Validate checks.
                // Only Employee is announced.
                _employee = value;
                EmployeeID = _employee.AutoID;
                NotifyPropertyChanged(nameof(Employee));
            }
        }
        #endregion
        #region interfaces
        public event PropertyChangedEventHandler PropertyChanged;
        protected void NotifyPropertyChanged(String info)
        {
            if (PropertyChanged != null)
            {
                // raise event to let the framework know a property has changed
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion
        #region methods

        /// <summary>
        /// Stops at the first failure and puts its message in errorText. An EmployeeID of 0 or
        /// below fails first, then a Start later than End. Equal Start and End pass, and success
        /// leaves errorText empty.
        /// </summary>
        public Boolean Validate(out String errorText)
        {
            errorText = String.Empty;
            if (EmployeeID < 1)
            {
                errorText = WorkCalendarStrings.Strings.Error_EmployeeNotSet;
                return false;
            }
            if (Start > End)
            {
                errorText = WorkCalendarStrings.Strings.Error_EndBeforeStart;
                return false;
            }
            return true;
        }
        #endregion
    }

    #region class vmWorkplanEntry


    public class vmWorkplanEntry : WorkCalendarInterface.DataContracts.WorkplanData, INotifyPropertyChanged
    {
        #region Constructor
        public vmWorkplanEntry(WorkCalendarInterface.DataContracts.WorkplanData baseObj) : base()
        {
            // base() has run first; the record's values are then brought in from baseObj through
            // CloneForType with WorkplanData as the type.
            DalteRen.InterfaceTools.CloneForType(baseObj, this, typeof(WorkCalendarInterface.DataContracts.WorkplanData));
        }
        #endregion

        #region interfaces
        public event PropertyChangedEventHandler PropertyChanged;
        public void NotifyPropertyChanged(String info)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
        }
        #endregion

        #region properties ValidFrom
        public String ValidFromText
        {
            get
            {
                // MINDATE shows as "-"; any other date is formatted with ToShortDateString in the
                // current culture.
                if (ValidFrom == DalteRen.SharedConst.MINDATE)
                    return "-";
                return ValidFrom.ToShortDateString();
            }
        }
        
        public bool ValidFromStart
        {
            get
            {
                return ValidFrom == DalteRen.SharedConst.MINDATE;
            }
            set
            {
                // Setting false always replaces ValidFrom with today's UTC date, even when another
                // real date was set.
                ValidFrom = value ? DalteRen.SharedConst.MINDATE : DateTime.UtcNow.Date;
                NotifyPropertyChanged(nameof(ValidFrom));
            }
        }
        #endregion
        #region properties ValidUntil
        public String ValidUntilText
        {
            get
            {
                if (ValidUntil == DalteRen.SharedConst.MAXDATE)
                    return "-";
                return ValidUntil.ToShortDateString();
            }
        }
        public bool ValidUntilEnd
        {
            get
            {
                return ValidUntil == DalteRen.SharedConst.MAXDATE;
            }
            set
            {
                // Same rule as ValidFromStart, with MAXDATE marking an open end.
                ValidUntil = value ? DalteRen.SharedConst.MAXDATE : DateTime.UtcNow.Date;
                NotifyPropertyChanged(nameof(ValidUntil));
            }
        }
        #endregion
    }
    #endregion
}
