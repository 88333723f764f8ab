/*
 * Removes an illness entry on the server, and on Undo asks the server to revert its last
 * remove-illness action. Unlike the vacation commands, it does not reload the employee list
 * afterwards.
 */
using WorkCalendarInterface;
using WorkCalendarInterface.DataContracts;
using WorkCalendarStrings;
using WorkCalendarViewModel.ViewModel;
using XTViewModel.VMCommand;

namespace WorkCalendarViewModel.VMCommand
{
    public class RemoveIllnessCommand : UICommand
    {
        protected VacationData _data;

        /// <summary>
        /// Takes the view-model entry but stores it as its VacationData contract type, which is
        /// what the server call receives.
        /// </summary>
        public RemoveIllnessCommand(vmVacationData data)
        {
            this._data = data;
        }

        public bool Execute(int contextHandle = 0)
        {
            WorkCalCurrentServer.Instance().Server.RemoveIllness(this._data);
            return true;
        }

        public bool Undo(int contextHandle = 0)
        {
            CurrentBackend.CurrentServer.Instance().Server.UndoLastCommand(GetActionID());
            return true;
        }

        public string GetHeader()
        {
            return Strings.Caption_RemoveIllness;
        }
        public short GetActionID()
        {
            return (short)ActionID.ACTION_REMOVEILLNESS;
        }
    }
}
