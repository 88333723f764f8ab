/*
 * Removes one holiday date with its remark on the server and reloads the shared employee list.
 * Undo reverts the server's last remove-holiday action and reloads the list again, so views match
 * after either step.
 */
using System;
using WorkCalendarInterface;
using WorkCalendarStrings;
using WorkCalendarViewModel.ViewModel;
using XTViewModel.VMCommand;

namespace WorkCalendarViewModel.VMCommand
{
    public class RemoveHolidayCommand : UICommand
    {
        protected DateTime _holiday;

        protected string _remark;

        public RemoveHolidayCommand(DateTime holiday, string remark)
        {
            this._holiday = holiday;
            this._remark = remark;
        }

        public bool Execute(int contextHandle = 0)
        {
            // Uses the default server instance, not the context passed to Execute.
            WorkCalCurrentServer.Instance().Server.RemoveHoliday(_holiday, _remark);
            XTViewModel.VMTools.Default.RefreshEmployees();
            return true;
        }

        public bool Undo(int contextHandle = 0)
        {
            // No date is sent; the server decides what to revert from its record of the last
            // action of this kind.
            CurrentBackend.CurrentServer.Instance().Server.UndoLastCommand((short)ActionID.ACTION_REMOVEHOLIDAY);
            XTViewModel.VMTools.Default.RefreshEmployees();
            return true;
        }

        public string GetHeader()
        {
            return Strings.Caption_RemoveHoliday;
        }
        public short GetActionID()
        {
            return (short)ActionID.ACTION_REMOVEHOLIDAY;
        }
    }
}
