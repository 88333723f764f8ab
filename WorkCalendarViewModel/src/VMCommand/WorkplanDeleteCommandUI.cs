/*
 * Removes one period from an employee's workplan and saves the remaining periods to the server.
 * Execute refuses an entry whose start is after its end, one starting on or before the employee's
 * overtime date, and the deletion of the only period left. Undo reverts the server's last
 * save-workplan action.
 */
using System;
using WorkCalendarStrings;
using WorkCalendarViewModel.ViewModel;
using DalteRen;
using DalteRen.TimePeriod;
using XTViewModel.VMCommand;
using WorkCalendarInterface.DataContracts;
using WorkCalendarInterface;

namespace WorkCalendarViewModel.VMCommand
{
	public class WorkplanDeleteCommandUI :UICommand
	{
        private vmWorkplan model;
        private WorkplanData deleteEntry;

        public WorkplanDeleteCommandUI(vmWorkplan workplan, WorkplanData entry)
        {
            model = workplan;
            deleteEntry = entry;
        }

        public bool Execute(int contextHandle = 0)
        {
            // Unlike the add command, equal start and end dates pass this check.
            if (deleteEntry.ValidFrom > deleteEntry.ValidUntil)
            {
                throw new ApplicationException(CommonStrings.Strings.Error_ValidFromAfterValidUntil);
            }
            if (deleteEntry.ValidFrom <= model.Employee.OvertimeDate)
            {
                throw new ApplicationException(Strings.Error_WorkplanChangeBeforeOvertimeDate);
            }
            // The count is checked before removal, so this command always leaves a workplan with
            // at least one period.
            if (model.Periods.Count == 1)
            {
                throw new ApplicationException(Strings.Error_LastEntryCannotBeDeleted);
            }

            model.Periods.RemoveFromList(deleteEntry);
            model.Sanitize();

            // The periods are sent as they are, without the conversion the add command applies.
            WorkCalCurrentServer.Instance().Server.SetWorkplan(model.Employee.AutoID, this.model.Periods);
            return true;
        }

        public short GetActionID()
        {
            return (short)ActionID.ACTION_DELETEWORKPLANENTRY;
        }

        public string GetHeader()
        {
            return Strings.Caption_DeleteWorkplanPeriod;
        }

        public bool Undo(int contextHandle = 0)
        {
            CurrentBackend.CurrentServer.Instance().Server.UndoLastCommand((short)ActionID.ACTION_SAVEWORKPLAN);
            return true;
        }
	}
}
