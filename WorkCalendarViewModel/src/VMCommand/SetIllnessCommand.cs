/*
 * Sends an illness entry to the work calendar server and reloads employees. Undo asks the backend
 * to reverse its last command with this action ID and then reloads again.
 */
using WorkCalendarInterface;
using WorkCalendarInterface.DataContracts;
using WorkCalendarStrings;
using WorkCalendarViewModel.ViewModel;
using XTViewModel.VMCommand;

namespace WorkCalendarViewModel.VMCommand
{
    public class SetIllnessCommand : UICommand
    {
        /// <summary>
        /// Sets an illness entry; the data object is held by reference.
        /// </summary>
        protected VacationData _data;

        public SetIllnessCommand(vmVacationData data)
        {
            this._data = data;
        }

        public bool Execute(int contextHandle = 0)
        {
            // Employees are reloaded so views show the new illness hours.
            WorkCalCurrentServer.Instance().Server.SetIllness(_data);
            XTViewModel.VMTools.Default.RefreshEmployees();
            return true;
        }

        /// <summary>
        /// Execute goes through WorkCalCurrentServer, while Undo goes through
        /// CurrentBackend.CurrentServer; neither uses contextHandle.
        /// </summary>
        public bool Undo(int contextHandle = 0)
        {
            CurrentBackend.CurrentServer.Instance().Server.UndoLastCommand(GetActionID());
            XTViewModel.VMTools.Default.RefreshEmployees();
            return true;
        }

        public string GetHeader()
        {
            return Strings.Caption_AddIllness;
        }
        /// <summary>
        /// Returns the same ActionID value as WorkCalendarCore's SetIllnessCommand.GetActionID, and
        /// Undo passes it to the backend.
        /// </summary>
        public short GetActionID()
        {
            return (short)ActionID.ACTION_SETILLNESS;
        }
    }
}
