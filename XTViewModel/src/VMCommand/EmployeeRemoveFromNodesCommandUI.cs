/*
 * A reversible command asks the server, chosen by the context handle, to remove one employee from
 * nodes, passing the withFinished flag through unchanged. Undo requests an undo of the last
 * command with this action ID. Neither method refreshes any view data, and both report true unless
 * the server call throws.
 */
using DalteRen;

namespace XTViewModel.VMCommand
{
    public class EmployeeRemoveFromNodesCommandUI : UICommand
    {
        private int _employeeID;
        private bool _withFinished;

        public EmployeeRemoveFromNodesCommandUI(int employeeID, bool withFinished)
        {
            _employeeID = employeeID;
            _withFinished = withFinished;
        }

        public bool Execute(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).EmployeeMethods.RemoveFromNodes(_employeeID, _withFinished);
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_REMOVEEMPFROMNODES;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_RemoveEmpFromNodes;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            return true;
        }
    }
}
