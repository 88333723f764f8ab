/*
 * Shows groups and employees together in one list built from two dependency properties, and lets
 * routed commands add or remove entries in the bound collections. Assigning either collection, or
 * running a command, rebuilds the list's ItemsSource through GetGroupsEmployees and then raises
 * SelectionChanged. Add commands take candidates from UITools picker dialogs and skip any whose
 * AutoID is already present, while remove works from the current selection in lstEmployees. The
 * commands edit the bound collections in place, so the owner sees the changes in the same objects
 * it supplied.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using XTViewModel;

namespace XTClient.Common.Controls
{
    public partial class GroupsEmpsList : UserControl
    {
        /// <summary>
        /// Static routed commands, so command bindings and buttons in every instance of the control
        /// refer to the same three command objects.
        /// </summary>
        public static RoutedCommand RemoveEmployeeCommand = new RoutedCommand();
        public static RoutedCommand AddEmployeeCommand = new RoutedCommand();
        public static RoutedCommand AddGroupCommand = new RoutedCommand();

        public GroupsEmpsList()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raised after the displayed groups and employees change, not when the list selection
        /// changes; TriggerSelectionChanged decides when it is suppressed.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Only assigning a new collection calls OnGroupsPropertyChanged; adding to or removing
        /// from the same collection does not, which is why the command handlers rebuild the list
        /// themselves.
        /// </summary>
        public static readonly DependencyProperty GroupsProperty = DependencyProperty.Register(
    "Groups", typeof(ICollection<UIGroup>), typeof(GroupsEmpsList),
    new PropertyMetadata(OnGroupsPropertyChanged));

        public ICollection<UIGroup> Groups
        {
            get { return (ICollection<UIGroup>)GetValue(GroupsProperty); }
            set { SetValue(GroupsProperty, value); }
        }

        private static void OnGroupsPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            var us = sender as GroupsEmpsList;

            if(us != null)
            {
                us.lstEmployees.ItemsSource = us.GetGroupsEmployees();
            }
            us.TriggerSelectionChanged();
        }

        public static readonly DependencyProperty EmployeesProperty = DependencyProperty.Register(
    "Employees", typeof(ICollection<UIEmployee>), typeof(GroupsEmpsList),
    new PropertyMetadata(OnEmployeesPropertyChanged));
        
        public ICollection<UIEmployee> Employees
        {
            get { return (ICollection<UIEmployee>)GetValue(EmployeesProperty); }
            set { SetValue(EmployeesProperty, value); }
        }

        private static void OnEmployeesPropertyChanged(DependencyObject sender,
            DependencyPropertyChangedEventArgs e)
        {
            var us = sender as GroupsEmpsList;

            if (us != null)
            {
                us.OnEmployeesChanged((ICollection<UIEmployee>)e.OldValue, (ICollection<UIEmployee>)e.NewValue);
                us.lstEmployees.ItemsSource = us.GetGroupsEmployees();
            }
            us.TriggerSelectionChanged();
        }

        private void OnEmployeesChanged(ICollection<UIEmployee> oldValue, ICollection<UIEmployee> newValue)
        {
            
        }
    
    private void RemoveEmployeeCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled when at least one selected item is an employee or a group, so selecting a
            // single group is enough.
            e.CanExecute = GetSelectedEmployees().Any() || GetSelectedGroups().Any();
        }

        private void RemoveEmployeeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var emps = GetSelectedEmployees();
            var groups = GetSelectedGroups();

            // emps is a separate list built before any removal, so removing from Employees does
            // not disturb this loop. Single finds the bound instance by AutoID and throws if none
            // or several match.
            foreach (var empID in emps.Select(emp => emp.Employee.AutoID))
            {
                Employees.Remove(Employees.Single(em => em.Employee.AutoID == empID));
            }
            foreach (var groupID in groups.Select(gr => gr.Group.AutoID))
            {
                Groups.Remove(Groups.Single(gr => gr.Group.AutoID == groupID));
            }
            // Clearing ItemsSource before assigning the rebuilt snapshot makes the ListBox drop
            // its old items first.
            lstEmployees.ItemsSource = null;
            lstEmployees.ItemsSource = GetGroupsEmployees();
            TriggerSelectionChanged();
        }

       
        private void AddEmployeeExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Duplicates are skipped by AutoID: picking employees 5 and 7 when 5 is already bound
            // adds only 7.
            foreach (var employee in XtUi.Common.UITools.SelectEmployees())
            {
                if (!Employees.Any(em => em.Employee.AutoID == employee.Employee.AutoID))
                    Employees.Add(employee);
            }
            lstEmployees.ItemsSource = null;
            lstEmployees.ItemsSource = GetGroupsEmployees();
            TriggerSelectionChanged();
        }

        private void AddGroupExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            foreach (var group in XtUi.Common.UITools.SelectGroups())
            {
                if (!Groups.Any(gr => gr.Group.AutoID == group.Group.AutoID))
                    Groups.Add(group);
            }
            lstEmployees.ItemsSource = null;
            lstEmployees.ItemsSource = GetGroupsEmployees();
            TriggerSelectionChanged();
        }

        /// <summary>
        /// Returns a new snapshot with groups first, then employees; a null collection contributes
        /// nothing, so both null yields an empty list. Later edits to the collections are not
        /// reflected until this is called again.
        /// </summary>
        private ICollection<object> GetGroupsEmployees()
        {
            var result = new List<object>();
            result.AddRange(Groups ?? Enumerable.Empty<object>());
            result.AddRange(Employees ?? Enumerable.Empty<object>());
            return result;
        }

        /// <summary>
        /// Keeps only the selected items that are UIEmployee. Returns empty if lstEmployees has not
        /// been created yet.
        /// </summary>
        private IEnumerable<UIEmployee> GetSelectedEmployees()
        {
            List<UIEmployee> result = new List<UIEmployee>();

            if (lstEmployees == null)
                return Enumerable.Empty<UIEmployee>();

            foreach (var item in lstEmployees.SelectedItems)
            {
                var uiEmp = item as UIEmployee;
                if (uiEmp != null)
                    result.Add(uiEmp);
            }

            return result;
        }

        /// <summary>
        /// Same filter as GetSelectedEmployees, keeping only UIGroup items from the mixed
        /// selection.
        /// </summary>
        private IEnumerable<UIGroup> GetSelectedGroups()
        {
            List<UIGroup> result = new List<UIGroup>();

            if (lstEmployees == null)
                return Enumerable.Empty<UIGroup>();

            foreach (var item in lstEmployees.SelectedItems)
            {
                var uiGr = item as UIGroup;
                if (uiGr != null)
                    result.Add(uiGr);
            }

            return result;
        }

        private void TriggerSelectionChanged()
        {
            // The event fires only when a handler is attached and both collections are set, so
            // setting just one of them raises nothing.
            if (SelectionChanged != null && Employees != null && Groups != null)
            {
                SelectionChanged(this, new EventArgs());
            }
        }
    }
}
