/*
 * Replaces an employee's whole workplan as an undoable command. Execute keeps a copy of the stored
 * plan, then ExecuteInternal overwrites the plan, passes qualifying entries to the hours store and
 * logs before and after. Undo runs the same path with the kept copy. Each call re-reads the stored
 * plan, so every log entry records what was actually replaced.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using XTModel;
using DalteRen;
using XTCore.Employees;
using XTCore.Commands;
using WorkCalendarInterface.DataContracts;
using WorkCalendarInterface;

namespace WorkCalendarCore.Commands
{
    public class WorkplanSaveCommand : ICommand
    {
        private WorkCalendarApp app;
        private IEnumerable<WorkplanData>  dataList;
        private int employeeID;
        /// <summary>
        /// Only Execute sets this. Undo passes it to ExecuteInternal, so Undo needs a prior
        /// Execute.
        /// </summary>
        private ICollection<WorkplanData> olddataList;

        public string Header
        {
            get { return WorkCalendarStrings.Strings.Caption_Workplan; }
        }

      
        public static WorkplanSaveCommand Create(IEnumerable<WorkplanData> workplan, int employeeID, WorkCalendarApp app)
        {
            return new WorkplanSaveCommand(workplan, employeeID, app);
        }

        public WorkplanSaveCommand(IEnumerable<WorkplanData> workplan, int employeeID, WorkCalendarApp app)
        {
            this.app = app;
            this.employeeID = employeeID;
            dataList = workplan;
        }


        public void Execute()
        {
            olddataList = app.GetWorkplanStore().GetWorkPlanForEmployee(employeeID);
            ExecuteInternal(dataList, "Add/Update workplan for employee: ");
        }

        public short GetActionID()
        {
            return (short)ActionID.ACTION_SAVEWORKPLAN;
        }

        public void Undo()
        {
            ExecuteInternal(olddataList, "Undo workplan for employee: ");
        }


        private void ExecuteInternal(IEnumerable<WorkplanData> newWorkPlan, string logCaption)
        {
            var workPlanRepos = app.GetWorkplanStore();
            // This is read before the overwrite so the log's before text shows the plan being
            // replaced. During Undo, that is the plan Execute wrote.
            var oldWorkPlan = workPlanRepos.GetWorkPlanForEmployee(employeeID);

            workPlanRepos.OverwriteWorkplanForEmployee(newWorkPlan, employeeID);


            Employee employee = Employee.GetEmployee(employeeID);
            string logActionBefore = InterfaceTools.LogThis(oldWorkPlan, typeof(WorkplanData));
            var hourRepos = app.GetHoursStore();
            foreach (var wp in newWorkPlan)
            {
                var validUntil = wp.ValidUntil;
                var overtimeDate = employee.OvertimeDate;
                // An entry is merged into the hours store when the employee has no overtime date
                // or the entry is valid past it. For example, an entry ending the day after the
                // overtime date is merged, while one ending on that date is skipped.
                if (overtimeDate == null || validUntil > overtimeDate)
                {
                    hourRepos.MergeWorkplanChanges(wp, app);
                }
            }

            string logActionAfter = InterfaceTools.LogThis(newWorkPlan, typeof(WorkplanData));

            app.XTApp.GetLog().AddLog((short)4507, logCaption + employee.Login, XTCore.Constants.DATATYPE_WORKPLAN, employee.AutoID, logActionBefore, logActionAfter);
        }
    }





}
