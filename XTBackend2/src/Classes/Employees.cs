/*
 * Extends EmployeeList with two display flags and with AddEmployee, which saves an unsaved
 * employee before putting it in the list. The flags are only stored. Nothing in this class filters
 * the list by them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using XTBackend2.Helper;
using DalteRen.DataContracts;
using XTViewModel.VMCommand;

namespace XTBackend2.Classes
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("0E7BD6E8-35BC-4E86-ACEE-5288B755EC9F")]
    [ComVisible(true)]
    public class Employees : EmployeeList, Interfaces.IEmployees
    {
        #region " -- Felder --"

        /// <summary>
        /// Starts true, set in the constructor.
        /// </summary>
        private bool _showActuale;
        /// <summary>
        /// Starts false, set in the constructor.
        /// </summary>
        private bool _showArchive;
        #endregion
        #region " -- Konstruktoren --"
        public Employees()
            : this(null)
        {

        }

        internal Employees(IEnumerable<XTViewModel.UIEmployee> employees = null) : base(employees)
        {

            _showActuale = true;
            _showArchive = false;

        }
        #endregion

        #region " -- Eigenschaften --"
        public bool ShowActual
        {
            get { return _showActuale; }
            set
            {
                _showActuale = value;

            }
        }

        public bool ShowArchive
        {
            get { return _showArchive; }
            set { _showArchive = value; }
        }

       
        #endregion

        #region " -- Funktionen --"

        /// <summary>
        /// An employee with AutoID -1 is posted first. A non-zero ErrNo is returned and the
        /// employee is not added. An employee that is already saved is appended without any server
        /// call. Duplicates are not checked, so adding the same object twice lists it twice.
        /// </summary>
        public ErrInfo AddEmployee(Classes.Employee employee)
        {
            try
            {
                if (employee.AutoID == -1)
                {
                    ErrInfo posted = employee.Post();
                    if (posted.ErrNo != 0)
                        return posted;
                }
            }
            catch (Exception e)
            {
               // An exception thrown by Post is returned as error 42, and the employee is not
               // added.
               return BackendTools.AssignExceptionToErrInfo(e,42);
            }

            _employees.Add(employee);

            return new ErrInfo();
        }

        #endregion
    }





}
