/*
 * Dialog that shows a GroupData for editing or creating, checks it on OK, and then passes it to an
 * optional callback that decides whether the dialog closes. DataContext must hold the group before
 * ShowDialog, which is why both Start methods set it first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Windows;

using XTViewModel;
using DalteRen.DataContracts;
using XtUi.Common;

namespace XTDesktop.Windows
{
    public partial class GroupEditWindow : Window
    {
        /// <summary>
        /// Optional callback run after validation passes; returning false keeps the dialog open,
        /// and a null callback counts as approval.
        /// </summary>
        private Func<GroupData, bool> _okHandler;

        public GroupEditWindow(Func<GroupData, bool> okHandler)
        {
            _okHandler = okHandler;
            InitializeComponent();
        }

        public void StartEdit(GroupData group)
        {
            DataContext = group;
            Title = CommonStrings.Strings.Header_GroupEdit;
            ShowDialog();
        }

        public void StartCreate(GroupData group)
        {
            DataContext = group;
            Title = CommonStrings.Strings.Header_GroupCreate;
            ShowDialog();
        }

        public GroupEditWindow()
        {
            InitializeComponent();
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // With no GroupData in DataContext, such as after the parameterless constructor with
            // no Start call, OK does nothing.
            if (DataContext is GroupData data)
            {
                ICollection<ValidationResult> results;
                if (!data.TryValidate(out results))
                {
                    UITools.DisplayValidationResults(results, typeof(EmployeeData));
                    return;
                }

                // The ?? true makes a missing handler close the dialog with DialogResult true.
                if (_okHandler?.Invoke(data) ?? true)
                {
                    DialogResult = true;
                    Close();
                }
            }
        }
    }
}
