/*
 * Adds a vacation entry on the server for the context passed to Execute and reloads the shared
 * employee list. Undo reverts the server's last set-vacation action on the default instance and
 * reloads the list again.
 */
using WorkCalendarInterface;
using WorkCalendarStrings;
using WorkCalendarViewModel.ViewModel;
using XTViewModel.VMCommand;
using WorkCalendarInterface.DataContracts;

namespace WorkCalendarViewModel.VMCommand
{
    public class SetVacationCommand : UICommand
    {
        protected VacationData _data;

        public SetVacationCommand( vmVacationData data)
        {
            this._data = data;
        }

        public bool Execute(int contextHandle = 0)
        {
            // Unlike Undo, this call uses contextHandle, so in a multi-session host the entry goes
            // to that session's server.
            WorkCalCurrentServer.Instance( contextHandle ).Server.SetVacation(_data);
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
            return Strings.Caption_AddVacation;
        }
        public short GetActionID()
        {
            return (short)ActionID.ACTION_SETVACATION;
        }
    }
}
