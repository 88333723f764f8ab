/*
 * A reversible command creates an employee, with its wage entries, on the server chosen by the
 * context handle, and then reloads the shared employee list. Undo asks the server to undo the last
 * employee-add action and reloads the list.
 */
using System.Collections.Generic;
using DalteRen;
using DalteRen.DataContracts;

namespace XTViewModel.VMCommand
{
    public class EmployeeCreateCommandUI : UICommand
    {
        private EmployeeData _employee;
        private ICollection<WageData> _wages;

        public EmployeeCreateCommandUI(EmployeeData employee, ICollection<WageData> wages)
        {
            _employee = employee;
            _wages = wages;
        }

        public bool Execute(int contextHandle)
        {
            // The ID returned by the server is stored on the passed employee object, so a caller
            // holding it sees the new AutoID.
            _employee.AutoID = CurrentBackend.CurrentServer.Instance(contextHandle).EmployeeMethods.AddEmployee2(_employee, _wages);
            VMTools.Default.RefreshEmployees();
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_EMPLOYEEADD;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_EmployeeAdd;
        }

        public bool Undo(int contextHandle)
        {
            // The constant passed here is the same one GetActionID returns.
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(SharedConst.ACTION_EMPLOYEEADD);
            VMTools.Default.RefreshEmployees();
            return true;
        }
    }
}
