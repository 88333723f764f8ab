/*
 * A modal dialog edits an employee's overtime balance and overtime date directly on the passed
 * object through data binding. StartEdit snapshots a clone, shows the dialog and, unless the
 * result is true, copies both overtime fields back from the snapshot. Each field and its label are
 * shown only when the matching staff column is enabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DalteRen.DataContracts;

using Telerik.Windows.Controls;
using System.ServiceModel;

using vmtools = XTViewModel.VMTools;
using XTViewModel;




namespace XTDesktop.Windows
{
    /// <summary>
    /// Interaktionslogik für EmployeeHoursAccout.xaml
    /// </summary>
    public partial class EmployeeHoursAccout : Window
    {
        protected EmployeeData _originalData;
        protected EmployeeData _changedData;

        public EmployeeHoursAccout()
        {
            InitializeComponent();
            // Hidden rather than Collapsed keeps the field's layout space reserved.
            this.edtOvertimeAccount.Visibility = vmtools.Default.Columns.StaffColumns.GetColumnByID((int)StaffColumns.OvertimeAccountID).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.lblOvertimeAccount.Visibility = this.edtOvertimeAccount.Visibility;
            this.edtOvertimeDate.Visibility = vmtools.Default.Columns.StaffColumns.GetColumnByID((int)StaffColumns.OvertimeDateID).Enabled ? Visibility.Visible : Visibility.Hidden;
            this.lblOvertimeDate.Visibility = this.edtOvertimeDate.Visibility;


        }

        public Nullable<bool> StartEdit(EmployeeData emp)
        {
            this._changedData = emp;
            // The clone is taken before binding, because bound edits change emp itself.
            _originalData = emp.Clone();
            DataContext = emp;
            Nullable<bool> result = ShowDialog();
            // A result of false or null restores both fields, so only OK keeps the edits.
            if (result != true)
            {
                _changedData.OvertimeAccount = _originalData.OvertimeAccount;
                _changedData.OvertimeDate = _originalData.OvertimeDate;
            }
            return result;
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            _changedData.OvertimeAccount = _originalData.OvertimeAccount;
            _changedData.OvertimeDate = _originalData.OvertimeDate;
            this.DialogResult = false;
            Close();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // True makes StartEdit keep the bound edits.
            this.DialogResult = true;
            Close();
        }
    }
}
