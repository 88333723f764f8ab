/*
 * Wraps one employee view-model record (UIEmployee) as a COM-visible object and exposes its fields
 * as flat read/write properties. Each getter reads through _data.Employee. Each setter passes its
 * assignment to the inherited CheckSetter as a lambda instead of assigning directly. The public
 * constructor marks the object as Create. Post reads _state to decide whether to send a create
 * command or an edit command, and calls base.Post only if that command did not throw. Delete and
 * SetArchive call CheckBrowse first, and failures come back as ErrInfo values rather than
 * exceptions.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using XTBackend2.Helper;
using DalteRen.DataContracts;
using XTViewModel;

namespace XTBackend2.Classes
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("AA295C85-7804-4DCE-9202-360528B3B2AD")]
    [ComVisible(true)]
    public class Employee :  BaseObject, Interfaces.IEmployee
    {
        #region " -- Feldvariablen --"
        /// <summary>
        /// The wrapped record. It is never null after construction because the internal constructor
        /// replaces null with a blank record. Every property goes through its Employee member.
        /// </summary>
        XTViewModel.UIEmployee _data = null;
        /// <summary>
        /// Created on first read of Substractions. It is kept apart from _data and is not loaded or
        /// sent by any command in this class.
        /// </summary>
        SubstractionList _substractionList = null;
        #endregion


        #region " -- Konstructoren --"

        /// <summary>
        /// Parameterless COM constructor. It chains to the internal one with null, so it gets a
        /// blank record with AutoID -1. The chained body runs first, and then _state is set to
        /// Create so that a later Post sends EmployeeCreateCommandUI.
        /// </summary>
        public Employee()
            : this(null)
        {
            _state = ObjectState.Create;
        }

        /// <summary>
        /// Used by the list classes to wrap records that already exist. It does not touch _state. A
        /// null argument gets a new record with AutoID -1, which Employees.AddEmployee reads as
        /// "not yet saved" and posts before adding.
        /// </summary>
        internal Employee(XTViewModel.UIEmployee data = null)
        {
            _data = data ?? new XTViewModel.UIEmployee(new EmployeeData() { AutoID = -1 });
        }

        #endregion 

        #region " -- Properties --"
        /// <summary>
        /// Gives other backend classes the wrapped record. Group.AddMember reads its Employee to
        /// build the member list it sends.
        /// </summary>
        internal XTViewModel.UIEmployee UIEmployee
        {
            get { return _data; }
        }

        /// <summary>
        /// Read-only. It stays -1 for an object built without data.
        /// </summary>
        public int AutoID
        { get { return _data.Employee.AutoID; } }

        public bool Archive
        {
            get { return _data.Employee.Archive; }
        }


        /// <summary>
        /// Created lazily, so repeated reads return the same list instance.
        /// </summary>
        public SubstractionList Substractions
        {
            get
            {
                if (_substractionList == null)
                    _substractionList = new SubstractionList();
                return _substractionList;
            }
        }

        public string LoginName
        {
            get
            {
                return _data.Employee.Login;
            }
            set
            {
                CheckSetter(() => { _data.Employee.Login = value; });
            }
        }

        public string PreName
        {
            get { return _data.Employee.FirstName; }
            set { CheckSetter(() =>{ _data.Employee.FirstName = value; }); }
        }

        public string SurName
        {
            get { return _data.Employee.SurName; }
            set { CheckSetter(() => { _data.Employee.SurName = value; }); }
        }

        public DateTime Birthdate
        {
            // A missing birth date reads as DateTime.MinValue. Writing DateTime.MinValue stores
            // that value, not null.
            get { return _data.Employee.BirthDate.GetValueOrDefault(DateTime.MinValue); }
            set { CheckSetter(() => { _data.Employee.BirthDate = value; }); }
        }

        public string PersonalStreet
        {
            // The Personal* properties all go through the ContactPrivate sub-object, and the
            // Business* ones through ContactBusiness.
            get { return _data.Employee.ContactPrivate.Street; }
            set { CheckSetter(() => { _data.Employee.ContactPrivate.Street = value; }); }
        }

        public string PersonalPostalcode
        {
            get { return _data.Employee.ContactPrivate.PostalCode; }
            set { CheckSetter(() => { _data.Employee.ContactPrivate.PostalCode = value; }); }
        }

        public string PersonalPlace
        {
            get { return _data.Employee.ContactPrivate.Place; }
            set { CheckSetter(() => { _data.Employee.ContactPrivate.Place = value; }); }
        }

        public string PersonalPhone
        {
            get { return _data.Employee.ContactPrivate.Phone; }
            set { CheckSetter(() => { _data.Employee.ContactPrivate.Phone = value; }); }
        }

        public string PersonalMobile
        {
            get { return _data.Employee.ContactPrivate.Mobile; }
            set { CheckSetter(() => { _data.Employee.ContactPrivate.Mobile = value; }); }
        }

        public string PersonalFax
        {
            get { return _data.Employee.ContactPrivate.Fax; }
            set { CheckSetter(() => { _data.Employee.ContactPrivate.Fax = value; }); }
        }

        public string PersonalMail
        {
            get { return _data.Employee.ContactPrivate.MailAdr; }
            set { CheckSetter(() => { _data.Employee.ContactPrivate.MailAdr = value; }); }
        }

        public string BusinessPhone
        {
            get { return _data.Employee.ContactBusiness.Phone; }
            set { CheckSetter(() => { _data.Employee.ContactBusiness.Phone = value; }); }
        }

        public string BusinessFax
        {
            get { return _data.Employee.ContactBusiness.Fax; }
            set { CheckSetter(() => { _data.Employee.ContactBusiness.Fax = value; }); }
        }

        public string BusinessMail
        {
            get { return _data.Employee.ContactBusiness.MailAdr; }
            set { CheckSetter(() => { _data.Employee.ContactBusiness.MailAdr = value; }); }
        }

        /// <summary>
        /// The record holds decimals and COM callers see doubles. Convert.ToDecimal throws
        /// OverflowException for NaN, infinity or values beyond decimal's range, and that exception
        /// is not caught here.
        /// </summary>
        public double WageIntern
        {
            get { return Convert.ToDouble(_data.Employee.WageIntern); }
            set { CheckSetter(() => { _data.Employee.WageIntern = Convert.ToDecimal(value); }); }
        }

        public double HoursPerDay
        {
            get { return Convert.ToDouble(_data.Employee.HoursPerDay); }
            set { CheckSetter(() => { _data.Employee.HoursPerDay = Convert.ToDecimal(value); }); }
        }

        public double VacationDays
        {
            // Field mapping differs from the property names: VacationDays maps to VacationDaysPA,
            // VacationAccount to VacationDaysLeft, and HoursAccount to OvertimeAccount.
            get { return Convert.ToDouble(_data.Employee.VacationDaysPA); }
            set { CheckSetter(() => { _data.Employee.VacationDaysPA = Convert.ToDecimal(value); }); }
        }

        public double VacationAccount
        {
            get { return Convert.ToDouble(_data.Employee.VacationDaysLeft); }
            set { CheckSetter(() => { _data.Employee.VacationDaysLeft = Convert.ToDecimal(value); }); }
        }

        public double HoursAccount
        {
            get { return Convert.ToDouble(_data.Employee.OvertimeAccount); }
            set { CheckSetter(() => { _data.Employee.OvertimeAccount = Convert.ToDecimal(value); }); }
        }

        public DateTime HoursDate
        {
            // A null OvertimeDate reads as DateTime.MinValue. Convert.ToDateTime on a DateTime
            // returns it unchanged.
            get { return Convert.ToDateTime(_data.Employee.OvertimeDate.GetValueOrDefault(DateTime.MinValue)); }
            set { CheckSetter(() => { _data.Employee.OvertimeDate = value; }); }
        }

        public string Initial
        {
            get { return _data.Employee.Initial; }
            set { CheckSetter(() => { _data.Employee.Initial = value; }); }
        }

        public string SupplierNumber
        {
            get { return _data.Employee.SupplierNumber; }
            set { CheckSetter(() => { _data.Employee.SupplierNumber = value; }); }
        }

        public string Remark
        {
            get { return _data.Employee.Remark; }
            set { CheckSetter(() => { _data.Employee.Remark = value; }); }
        }

        public string Department
        {
            get { return _data.Employee.Department; }
            set { CheckSetter(() => { _data.Employee.Department = value; }); }
        }
        #endregion

        #region " -- Funktionen --"
        /// <summary>
        /// Sends EmployeeDeleteCommandUI for the wrapped record. Any exception becomes an ErrInfo
        /// with number 42. It does not remove this object from any EmployeeList that holds it.
        /// </summary>
        public ErrInfo Delete()
        {
            CheckBrowse();
            try
            {
                XTViewModel.UIApplication.ExecuteCommand(new XTViewModel.VMCommand.EmployeeDeleteCommandUI(_data.Employee));
            }
            catch (Exception e)
            {
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            }
            return new ErrInfo();
        }
        /// <summary>
        /// Writes the flag straight onto the wrapped record. No command is executed here.
        /// </summary>
        public ErrInfo SetArchive(bool bArchive)
        {
            CheckBrowse();
            _data.Employee.Archive = bArchive;
            return new ErrInfo();
        }
        /// <summary>
        /// Ignores its argument and always answers with error 42 and the text "Not supported".
        /// </summary>
        public ErrInfo AddSubstraction(Substraction substraction)
        {
            return new ErrInfo(42, "Not supported");
        }
        #endregion

        #region " -- Overrides --"
        /// <summary>
        /// Returns error 42 with the access-error text when staff columns lack edit access, and
        /// does so before base.Edit runs.
        /// </summary>
        public override ErrInfo Edit()
        {
            if (!XTViewModel.VMTools.Default.Columns.StaffColumns.HasEditAccess)
                return new ErrInfo(42, CommonStrings.Strings.Error_Access);

            return base.Edit();
        }
        /// <summary>
        /// In Create state it sends the create command with an empty WageList. In Edit state it
        /// sends the edit command. In any other state it sends no command and goes straight to
        /// base.Post. If a command throws, base.Post is skipped and the error is returned.
        /// </summary>
        public override ErrInfo Post()
        {
            // Creating or Editing an Employee
            try
            {
                if (_state == ObjectState.Create)
                    XTViewModel.UIApplication.ExecuteCommand(new XTViewModel.VMCommand.EmployeeCreateCommandUI(_data.Employee, new DalteRen.Shared.WageList()));

                if (_state == ObjectState.Edit)
                {
                    // Loads the employee's stored wages from server instance 0 by AutoID, so the
                    // edit command sends the current wages back along with the changed employee
                    // data.
                    DalteRen.Shared.WageList wages = new DalteRen.Shared.WageList(CurrentBackend.CurrentServer.Instance(0).EmployeeMethods.GetEmployeeWages(_data.Employee.AutoID));
                    XTViewModel.UIApplication.ExecuteCommand(new XTViewModel.VMCommand.EmployeeEditCommandUI(_data.Employee, wages));
                }
            }
            catch (Exception e)
            {
                return BackendTools.AssignExceptionToErrInfo(e, 42);
            }
            return base.Post();
        }
        #endregion
    }
}
