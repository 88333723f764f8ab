/*
 * Adds a holiday on the server from a date, a repeat value and a remark. Undo asks the server to
 * revert its last set-holiday action. Neither step reloads the employee list.
 */
using System;
using WorkCalendarInterface;
using WorkCalendarStrings;
using WorkCalendarViewModel.ViewModel;
using XTViewModel.VMCommand;

namespace WorkCalendarViewModel.VMCommand
{
    public class SetHolidayCommand : UICommand
    {


        protected DateTime _holiday;

        /// <summary>
        /// Passed to the server unchanged; this class gives it no meaning of its own.
        /// </summary>
        protected int _repeat;

        protected string _remark;

        public SetHolidayCommand(DateTime holiday, int repeat, string remark)
        {
            _holiday = holiday;
            _repeat = repeat;
            _remark = remark;
        }

        public bool Execute(int contextHandle = 0)
        {
            WorkCalCurrentServer.Instance().Server.SetHoliday(_holiday, _repeat, _remark);
            return true;
        }

        public bool Undo(int contextHandle = 0)
        {
            CurrentBackend.CurrentServer.Instance().Server.UndoLastCommand((short)ActionID.ACTION_SETHOLIDAY);
            return true;
        }

        public string GetHeader()
        {
            return Strings.Caption_AddHoliday;
        }

        public short GetActionID()
        {
            return (short)ActionID.ACTION_SETHOLIDAY;
        }
    }
}
