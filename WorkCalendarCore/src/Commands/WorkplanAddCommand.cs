/*
 * Wraps a workplan entry and the app as a command for adding a workplan period. Its header comes
 * from the string table and its action ID from the ActionID enumeration.
 */
using System.ComponentModel.DataAnnotations;
using System;
using DalteRen;
using XTCore.Commands;
using WorkCalendarInterface.DataContracts;
using WorkCalendarInterface;

namespace WorkCalendarCore.Commands
{
    public class WorkplanAddCommand : ICommand
    {
        private WorkCalendarApp app;
        private WorkplanData data;

        public string Header
        {
            get { return WorkCalendarStrings.Strings.Caption_AddWorkplanPeriod; }
        }

        public static WorkplanAddCommand Create(WorkplanData workplan,WorkCalendarApp app)
        {
            return new WorkplanAddCommand(workplan, app);
        }

        public WorkplanAddCommand(WorkplanData workplan, WorkCalendarApp app)
        {
            this.app = app;
            data = workplan;
        }

        public void Execute()
        {
        }

        public short GetActionID()
        {
            return (short)ActionID.ACTION_ADDWORKPLANENTRY;
        }

        /// <summary>
        /// Undo always throws NotSupportedException, so callers must not offer undo for this
        /// command.
        /// </summary>
        public void Undo()
        {
            throw new NotSupportedException();
        }

    }
}
