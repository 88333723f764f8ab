/*
 * Sends a fill-vacation request for a fixed set of employee IDs to the server for the command's
 * context, then reloads the shared employee list. Undo asks the server to revert its last
 * fill-vacation action.
 */
using System.Collections.Generic;
using System.Linq;
using WorkCalendarInterface;
using WorkCalendarInterface.DataContracts;
using WorkCalendarStrings;
using WorkCalendarViewModel.ViewModel;
using XTViewModel.VMCommand;

namespace WorkCalendarViewModel.VMCommand
{
    public class FillVacationCommand : UICommand
    {
        protected List<int> _employeeIDs;
        protected bool _undo;

        public FillVacationCommand(IEnumerable<int> empIDs, bool undo)
        {
            // The IDs are copied into a list at construction, so later changes to the source
            // sequence do not affect Execute.
            _employeeIDs = empIDs.ToList();
            _undo = undo;
        }

        public bool Execute(int contextHandle = 0)
        {
            WorkCalCurrentServer.Instance(contextHandle).Server.FillVacation(_employeeIDs, _undo);
            XTViewModel.VMTools.Default.RefreshEmployees();
            return true;
        }

        public short GetActionID()
        {
            return (short)ActionID.ACTION_FILLVACATION;
        }

        public string GetHeader()
        {
            return Strings.Caption_FillVacation;
        }

        public bool Undo(int contextHandle = 0)
        {
            CurrentBackend.CurrentServer.Instance().Server.UndoLastCommand((short)ActionID.ACTION_FILLVACATION);
            return true;
        }

        
    }
}
