/*
 * Shows and edits one employee's access rights: a global set and five per-entity sets (packages,
 * sessions, costs, customers, employees). ShowWindow reads all six from the server and puts them
 * into the tabs, and Ok writes the same objects back, so the tabs must keep them as their
 * DataContext or Content until then.
 */
using System.Windows;
using DalteRen;
using DalteRen.DataContracts;
using XTViewModel;

namespace XTClient.Windows
{
    /// <summary>
    /// Global and per-entity access rights of one employee (EmployeesWindow, "Access rights").
    /// </summary>
    public partial class EmployeeAccessWindow : Window
    {
        private int _employeeID;

        /// <summary>
        /// Resolved again on each use, through the instance index current at that moment.
        /// </summary>
        private static IEmployeeMethods Methods => CurrentBackend.CurrentServer.Instance(VMTools.Default.CurrentInstanceIndex).EmployeeMethods;

        public EmployeeAccessWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must be called instead of ShowDialog, because it sets the employee ID that Ok later
        /// saves under.
        /// </summary>
        public bool? ShowWindow(EmployeeData employee)
        {
            _employeeID = employee.AutoID;
            Title = employee.DisplayName;
            // The global set is the tab's DataContext, so its controls bind to it; the entity sets
            // are tab Content.
            tabGlobal.DataContext = Methods.GetEmployeeGlobalAccess(_employeeID);
            tabPackages.Content = Methods.GetEmployeePackageAccess(_employeeID);
            tabSessions.Content = Methods.GetEmployeeSessionAccess(_employeeID);
            tabCosts.Content = Methods.GetEmployeeCostAccess(_employeeID);
            tabCustomers.Content = Methods.GetEmployeeCustomerAccess(_employeeID);
            tabEmployees.Content = Methods.GetEmployeeEmployeeAccess(_employeeID);
            return ShowDialog();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            // The casts read back exactly the objects ShowWindow placed, now holding the user's
            // changes; only this handler writes anything.
            Methods.SetEmployeeGlobalAccess(_employeeID, (AccessGlobalData)tabGlobal.DataContext);
            Methods.SetEmployeePackageAccess(_employeeID, (AccessEntityData)tabPackages.Content);
            Methods.SetEmployeeSessionAccess(_employeeID, (AccessEntityData)tabSessions.Content);
            Methods.SetEmployeeCostAccess(_employeeID, (AccessEntityData)tabCosts.Content);
            Methods.SetEmployeeCustomerAccess(_employeeID, (AccessEntityData)tabCustomers.Content);
            Methods.SetEmployeeEmployeeAccess(_employeeID, (AccessEntityData)tabEmployees.Content);
            DialogResult = true;
        }
    }
}
