/*
 * A reversible command sends an edited employee and that employee's wage entries to the server
 * chosen by the context handle, and then reloads the shared employee list. Undo asks the server to
 * undo the last edit-employee action, using the same constant that GetActionID returns, and
 * reloads the list again.
 */
using System.Collections.Generic;
using DalteRen;
using DalteRen.DataContracts;

namespace XTViewModel.VMCommand
{
    public class EmployeeEditCommandUI : UICommand
    {
        private EmployeeData _employee;
        private ICollection<WageData> _wages;

        public EmployeeEditCommandUI(EmployeeData employee, ICollection<WageData> wages)
        {
            _employee = employee;
            _wages = wages;
        }

        public bool Execute(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).EmployeeMethods.EditEmployee2(_employee, _wages);
            VMTools.Default.RefreshEmployees();
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_EDITEMPLOYEE;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_EmployeeEdit;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(SharedConst.ACTION_EDITEMPLOYEE);
            VMTools.Default.RefreshEmployees();
            return true;
        }
    }
}
