/*
 * Read-only COM collection of Employee wrappers, each built around a UIEmployee record passed to
 * the internal constructor. The indexer takes either a position or a name, and getItem resolves
 * it. The list can be enumerated through both the Enumerator property and GetEnumerator. The list
 * field is protected so that the Employees subclass can append to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DalteRen.DataContracts;

using XTViewModel.VMCommand;

namespace XTBackend2.Classes
{
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("4EC195B7-3854-4034-B63F-02A5A48AC45B")]
    [ComVisible(true)]
    public class EmployeeList : BaseCOM, Interfaces.IEmployeeList
    {

        #region "-- Felder --"
        /// <summary>
        /// Holds wrapper objects, not raw records. Employees.AddEmployee appends to it directly.
        /// </summary>
        protected List<Employee> _employees;
        #endregion

        #region " -- Konstructoren --"
        public EmployeeList()
            : this(null)
        {
        }


        /// <summary>
        /// Wraps each record in a new Employee through the internal constructor, so those wrappers
        /// do not get the Create state. Null gives an empty list.
        /// </summary>
        internal EmployeeList(IEnumerable<XTViewModel.UIEmployee> data = null)
        {
            _employees = data != null ? data.Select(e => { return new Classes.Employee(e); }).ToList() : new List<Employee>();
        }
        #endregion

        #region " -- Eigenschaften --"

        public Classes.Employee this[object index]
        { get { return getItem(index); } }

        public int Count
        {
            get { return _employees.Count; }
        }

        public IEnumerator Enumerator
        {
            get { return _employees.GetEnumerator(); }
        }

        public IEnumerator GetEnumerator()
        {
            return _employees.GetEnumerator();
        }
        #endregion

        #region " -- Funktionen --"
        /// <summary>
        /// An index whose runtime type is exactly Int32 is used as a position when it is below
        /// Count. A string is matched against LoginName, then SurName, then PreName, and the first
        /// hit of the first field that matches wins. For example, "Meier" with no login match
        /// returns the first employee whose surname is "Meier". Any other type, or an Int32 at or
        /// past Count, returns null.
        /// </summary>
        Classes.Employee getItem(object index)
        {
            if (index.GetType() == typeof(Int32))
            {
                Int32 index2 = Convert.ToInt32(index);
                if (index2 < _employees.Count)
                    return _employees[index2];
            }

            if (index.GetType() == typeof(string))
            {
                Employee e = _employees.FirstOrDefault(emp => { return emp.LoginName == Convert.ToString(index); });
                if (e == null)
                    e = _employees.FirstOrDefault(emp => { return emp.SurName == Convert.ToString(index); });
                if (e == null)
                    e = _employees.FirstOrDefault(emp => { return emp.PreName == Convert.ToString(index); });
                return e;
            }

            return null;
        }
        #endregion
    }
}
