/*
 * Removes a vacation entry on the server and reloads the shared employee list. Undo reverts the
 * server's last remove-vacation action, found by this command's action ID, and reloads the list
 * again.
 */
using WorkCalendarInterface;
using WorkCalendarStrings;
using WorkCalendarViewModel.ViewModel;
using XTViewModel.VMCommand;
using WorkCalendarInterface.DataContracts;

namespace WorkCalendarViewModel.VMCommand
{
    public class RemoveVacationCommand : UICommand
    {
        protected VacationData _data;

        /// <summary>
        /// The view-model entry is held as VacationData, the type the server call takes.
        /// </summary>
        public RemoveVacationCommand(vmVacationData data)
        {
            this._data = data;
        }

        public bool Execute(int contextHandle = 0)
        {
            WorkCalCurrentServer.Instance().Server.RemoveVacation(_data);
            XTViewModel.VMTools.Default.RefreshEmployees();
            return true;
        }

        public bool Undo(int contextHandle = 0)
        {
            CurrentBackend.CurrentServer.Instance().Server.UndoLastCommand(GetActionID());
            XTViewModel.VMTools.Default.RefreshEmployees();
            return true;
        }

        public string GetHeader()
        {
            return Strings.Caption_RemoveVacation;
        }
        public short GetActionID()
        {
            return (short)ActionID.ACTION_REMOVEVACATION;
        }
    }
}
