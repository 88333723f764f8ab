/*
 * Deletes an employee on the server by the AutoID of the held employee object, then reloads the
 * shared employee list through VMTools. Undo asks the server to undo its last employee-delete
 * action and reloads the list.
 */
using DalteRen;
using DalteRen.DataContracts;

namespace XTViewModel.VMCommand
{
    /// <summary>
    /// Deletes an employee on the server and reloads the employee list.
    /// </summary>
    public class EmployeeDeleteCommandUI : UICommand
    {
        private EmployeeData _employee;

        public EmployeeDeleteCommandUI(EmployeeData employee)
        {
            _employee = employee;
        }

        public bool Execute(int contextHandle)
        {
            // Only the ID goes to the server; the rest of the employee object is not used here.
            CurrentBackend.CurrentServer.Instance(contextHandle).EmployeeMethods.DeleteEmployee(_employee.AutoID);
            VMTools.Default.RefreshEmployees();
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_EMPLOYEEDEL;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_DeleteEmployee;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            VMTools.Default.RefreshEmployees();
            return true;
        }
    }
}
