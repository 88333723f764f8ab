/*
 * Inserts a new period into an employee's workplan and saves the whole workplan to the server.
 * Execute first rejects a period whose start is not before its end, or one that starts on or
 * before the employee's overtime date. It then sanitises the period list around the insertion and
 * sends every period, converted to its contract type. Undo reverts the server's last save-workplan
 * action rather than an add action.
 */
using System;
using WorkCalendarStrings;
using WorkCalendarViewModel.ViewModel;
using DalteRen;
using DalteRen.TimePeriod;
using XTViewModel.VMCommand;
using WorkCalendarInterface.DataContracts;
using System.Linq;
using WorkCalendarInterface;

namespace WorkCalendarViewModel.VMCommand
{
	public class WorkplanAddCommandUI :UICommand 
    {
        private vmWorkplan model;
        private vmWorkplanEntry newEntry;

        public WorkplanAddCommandUI(vmWorkplan workplan, vmWorkplanEntry entry)
        {
            model = workplan;
            newEntry = entry;
        }


        public bool Execute(int contextHandle = 0)
        {
            // Equal dates are rejected as well, e.g. a period whose start and end are both the
            // first of a month fails.
            if (newEntry.ValidFrom >= newEntry.ValidUntil)
            {
                throw new ApplicationException(CommonStrings.Strings.Error_ValidFromAfterValidUntil);
            }
            // A period starting on the overtime date itself is refused, not only an earlier one.
            if (newEntry.ValidFrom<=model.Employee.OvertimeDate)
            {
                throw new ApplicationException(Strings.Error_WorkplanChangeBeforeOvertimeDate);
            }

            // Sanitize runs both before and after the insertion, so the list the server receives
            // has been normalised with the new entry in it.
            model.Sanitize();
            model.Periods.InsertIntoList(newEntry);
            model.Sanitize();

            // Each period is cloned as plain WorkplanData, so the server receives the contract
            // type rather than view-model objects.
            WorkCalCurrentServer.Instance().Server.SetWorkplan(model.Employee.AutoID,
                                                               model.Periods.Select(
                                                                   period =>
                                                                   period.GetUpCastedClone(
                                                                       typeof (WorkplanData)) as WorkplanData).ToList());
            return true;
        }

        public short GetActionID()
        {
            return (short)ActionID.ACTION_ADDWORKPLANENTRY;
        }

        public string GetHeader()
        {
            return WorkCalendarStrings.Strings.Caption_AddWorkplanPeriod;
        }

        public bool Undo(int contextHandle = 0)
        {
            CurrentBackend.CurrentServer.Instance().Server.UndoLastCommand((short)ActionID.ACTION_SAVEWORKPLAN);
            return true;
        }
	}
}
