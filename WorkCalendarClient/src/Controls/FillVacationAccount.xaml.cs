/*
 * Lets the user pick employees and groups, resolves the picks into one list of distinct employees
 * shown in a grid, and runs a FillVacationCommand on their IDs. The command's second argument is
 * false from the perform button and true from the undo button. ShowDialog(int) can preselect one
 * employee before the window opens modally. After each command the employee data is reloaded and
 * the grid is rebound from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XTClient.Common.Controls;
using XTViewModel;
using XtUi.Common;
using WorkCalendarViewModel.VMCommand;
using CommonStrings;
using WorkCalendarStrings;

namespace WorkCalendarClient.Controls
{
    /// <summary>
    /// Interaktionslogik für FillVacationAccount.xaml
    /// </summary>
    public partial class FillVacationAccount
    {
        /// <summary>
        /// Handed to the selection control as its employee list; ShowDialog clears and refills it
        /// each time the window opens.
        /// </summary>
        List<UIEmployee> _employees = new List<UIEmployee>();
        List<UIGroup> _groups = new List<UIGroup>();

        public FillVacationAccount()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Merges the directly selected employees with every member of each selected group, looking
        /// up each ID in VMTools.Default.EmployeeList with Single, which throws if an ID matches no
        /// entry or more than one. Duplicates are removed by AutoID, keeping the first occurrence,
        /// so an employee picked both directly and through a group appears once: employee 5 plus a
        /// group holding 5 and 7 yields 5, 7.
        /// </summary>
        private IEnumerable<UIEmployee> GetResolvedEmployees()
        {
            var toConvert = new List<UIEmployee>();
            toConvert.AddRange(lstGroupsEmployees.Employees.Select(em => VMTools.Default.EmployeeList.Single(innerEm => innerEm.Employee.AutoID == em.Employee.AutoID)));
            toConvert.AddRange(lstGroupsEmployees.Groups.SelectMany(gr => gr.Group.EmployeeIDs).Select(empID => VMTools.Default.EmployeeList.Single(em => em.Employee.AutoID == empID)));
            return toConvert.GroupBy(em => em.Employee.AutoID).Select(grouping => grouping.First()).ToList();
        }

        private void lstGroupsEmployees_SelectionChanged(object sender, EventArgs e)
        {
            grdEmployees.ItemsSource = GetResolvedEmployees();
        }

        private void btnClose_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// An employeeID of 0 opens the window with nothing preselected; any other ID must exist
        /// exactly once in the employee list.
        /// </summary>
        internal void ShowDialog(int employeeID)
        {
            _employees.Clear();
            if (employeeID != 0)
            {
                _employees.Add(VMTools.Default.EmployeeList.Single(em => em.Employee.AutoID == employeeID));
            }
            lstGroupsEmployees.Employees = _employees;
            lstGroupsEmployees.Groups = _groups;
            ShowDialog();
        }

        private void btnPerform_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var resolved = GetResolvedEmployees();

            // With nothing resolved the button does nothing and shows no message.
            if (resolved.Any())
            {
                try
                {
                    UIApplication.ExecuteCommand(new FillVacationCommand(resolved.Select(em => em.Employee.AutoID), false));
                    XTDesktop.Windows.MainWindow.GetInstance().RefreshLastCommandHeader();
                    // Employees are reloaded before the grid is rebuilt because
                    // GetResolvedEmployees reads VMTools.Default.EmployeeList; nulling ItemsSource
                    // first forces a full rebind.
                    VMTools.Default.RefreshEmployees();
                    grdEmployees.ItemsSource = null;
                    grdEmployees.ItemsSource = GetResolvedEmployees();
                    System.Windows.MessageBox.Show(WorkCalendarStrings.Strings.Phrase_VacationAccountChanged, CommonStrings.Strings.Caption_Info);
                }
                catch (Exception ex)
                {
                    XTDesktop.App.HandleException(ex);
                }
            }
        }

        private void btnUndo_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            var resolved = GetResolvedEmployees();

            if (resolved.Any())
            {
                try
                {
                    // Same sequence as btnPerform_Click except that true is passed as the
                    // command's second argument.
                    UIApplication.ExecuteCommand(new FillVacationCommand(resolved.Select(em => em.Employee.AutoID), true));
                    XTDesktop.Windows.MainWindow.GetInstance().RefreshLastCommandHeader();
                    VMTools.Default.RefreshEmployees();
                    grdEmployees.ItemsSource = null;
                    grdEmployees.ItemsSource = GetResolvedEmployees();
                    System.Windows.MessageBox.Show(WorkCalendarStrings.Strings.Phrase_VacationAccountChanged, CommonStrings.Strings.Caption_Info);
                }
                catch (Exception ex)
                {
                    XTDesktop.App.HandleException(ex);
                }
            }
        }
    }
}
