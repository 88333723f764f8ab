/*
 * Applies an edit to one period of an employee's work plan. It checks the changed and original
 * dates against the overtime date, swaps the original period for the changed one in the local
 * list, normalises the list and sends all of it to the backend as the new plan. Undo asks the
 * backend to reverse its last plan save.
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
	public class WorkplanEditCommandUI :UICommand
	{
        private vmWorkplan model;
        private vmWorkplanEntry changedEntry;
        private WorkplanData originalEntry;


        public WorkplanEditCommandUI(vmWorkplan workplan, vmWorkplanEntry entry, WorkplanData original)
        {
            model = workplan;
            changedEntry = entry;
            originalEntry = original;
        }

        public bool Execute(int contextHandle = 0)
        {
            // Same rules as adding: non-empty range starting after the overtime date.
            if (changedEntry.ValidFrom >= changedEntry.ValidUntil)
            {
                throw new ApplicationException(CommonStrings.Strings.Error_ValidFromAfterValidUntil);
            }
            if (changedEntry.ValidFrom <= model.Employee.OvertimeDate)
            {
                throw new ApplicationException(Strings.Error_WorkplanChangeBeforeOvertimeDate);
            }
            // Checking the original too means a settled period cannot be moved to a later start;
            // an edit passes only when both the old and the new start lie after the overtime date.
            if (originalEntry.ValidFrom <= model.Employee.OvertimeDate)
            {
                throw new ApplicationException(Strings.Error_WorkplanChangeBeforeOvertimeDate);
            }

            // The old period is removed before the changed one goes in, so they never both occupy
            // the list.
            model.Periods.RemoveFromList(originalEntry);
            model.Periods.InsertIntoList(changedEntry);
            // Normalised once after both steps; the full list then replaces the stored plan.
            model.Sanitize();

            // The list is passed as it stands, and the edit is committed by replacing this
            // employee's stored plan.
            WorkCalCurrentServer.Instance().Server.SetWorkplan(this.model.Employee.AutoID, this.model.Periods);
            return true;

        }

        public short GetActionID()
        {
            return (short)ActionID.ACTION_EDITWORKPLANENTRY;
        }

        public string GetHeader()
        {
            return Strings.Caption_EditWorkplanPeriod;
        }

        public bool Undo(int contextHandle = 0)
        {
            // Undo acts on the backend only and leaves the local Periods list as edited.
            CurrentBackend.CurrentServer.Instance().Server.UndoLastCommand((short)ActionID.ACTION_SAVEWORKPLAN);
            return true;
        }
	}
}
