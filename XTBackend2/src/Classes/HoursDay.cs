/*
 * Exposes one employee's hours for one calendar day to COM clients by wrapping a HoursDayData
 * record. Getters convert the stored decimal values to double. Each setter writes the converted
 * value into the record and saves the whole day through the work-calendar server at once, so every
 * single assignment is its own save call. Employee is looked up from the view model's employee
 * list on first read and cached after that.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using XTViewModel;
using DalteRen.DataContracts;
using WorkCalendarInterface.DataContracts;
using WorkCalendarViewModel;
using XTBackend2.Interfaces;

namespace XTBackend2.Classes
{
    [ComVisible(true)]
    [Guid("DE85CA50-8611-4186-A89D-E59D47991526")]
    [ClassInterface(ClassInterfaceType.None)]
    public class HoursDay : BaseCOM, IHoursDay
    {
        HoursDayData _data;

        /// <summary>
        /// COM needs a public parameterless constructor; it chains to the internal one with null,
        /// which gives a placeholder record.
        /// </summary>
        public HoursDay() : this(null) { }

        internal HoursDay(HoursDayData data = null)
        {
            // AutoID -1 marks a record that did not come from the server.
            _data = data ?? new HoursDayData { AutoID = -1 };
        }
        #region IHoursDay Members

        public DateTime Date => _data.Date;

        public double DebitHours
        {
            get
            {
                // Stored as decimal, handed out as double, so a value such as 7.5 comes back as
                // 7.5 but fractions may lose exact decimal form.
                return Convert.ToDouble(_data.DebitHours);
            }
            set
            {
                // Convert.ToDecimal throws OverflowException for NaN, infinity or values outside
                // the decimal range, and then SaveDay below is not reached.
                _data.DebitHours = Convert.ToDecimal(value);
                // Sends the whole record, not just this field; the record is saved only if this
                // call succeeds.
                WorkCalCurrentServer.Instance(0).Server.SaveDay(_data);

            }
        }

        public double CreditHours
        {
            get
            {
                return Convert.ToDouble(_data.CreditHours);
            }
            set
            {
                _data.CreditHours = Convert.ToDecimal(value);
                WorkCalCurrentServer.Instance(0).Server.SaveDay(_data);
            }
        }

        public string Remark
        {
            get
            {
                return _data.Remark;
            }
            set
            {
                _data.Remark = value;
                WorkCalCurrentServer.Instance(0).Server.SaveDay(_data);
            }
        }

        Employee _employee;
        public Employee Employee
        {
            get
            {
                // A failed lookup leaves _employee null, so the search runs again on the next read
                // rather than caching the miss.
                if (_employee == null)
                {
                    // Matches on the record's EmployeeID; if no employee in the list has that
                    // AutoID, the property returns null.
                    var uiempl = VMTools.Default.AllEmployees.FirstOrDefault(e => e.Employee.AutoID == _data.EmployeeID);
                    if (uiempl != null)
                        _employee = new Employee(uiempl);
                }

                return _employee;
            }
        }

        public double VacationHours
        {
            get
            {
                return Convert.ToDouble(_data.VacationHours);
            }
            set
            {
                _data.VacationHours = Convert.ToDecimal(value);
                WorkCalCurrentServer.Instance(0).Server.SaveDay(_data);
            }
        }

        public double IllHours
        {
            get
            {
                return Convert.ToDouble(_data.IllHours);
            }
            set
            {
                _data.IllHours = Convert.ToDecimal(value);
                WorkCalCurrentServer.Instance(0).Server.SaveDay(_data);
            }
        }

        public double SpecialHours
        {
            get
            {
                return Convert.ToDouble(_data.SpecialHours);
            }
            set
            {
                _data.SpecialHours = Convert.ToDecimal(value);
                WorkCalCurrentServer.Instance(0).Server.SaveDay(_data);
            }
        }

        #endregion
    }
}
