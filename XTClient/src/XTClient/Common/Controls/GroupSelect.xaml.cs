/*
 * A modal window that lets the user pick one or several UIGroup items from a grid. Each Show
 * method sets the grid source, selection mode and checkbox visibility, then blocks on ShowDialog.
 * The OK button and row activation copy the grid selection into the public fields. Callers read
 * SelectedGroup, SelectedGroups and BequeathGroups after the call returns.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

using Telerik.Windows.Controls.GridView;
using XTViewModel;

namespace XTClient.Common.Controls
{
    public partial class GroupSelect : Window
    {
        protected static Telerik.Windows.Persistence.PersistenceManager _persistManager = new Telerik.Windows.Persistence.PersistenceManager();

        public UIGroup SelectedGroup;

        public ICollection<UIGroup> SelectedGroups = new List<UIGroup>();

        public bool BequeathGroups;

        public GroupSelect()
        {
            InitializeComponent();
        }

        public void ShowExtended(IEnumerable<UIGroup> source)
        {
            grdGroups.ItemsSource = source;

            grdGroups.SelectionMode = SelectionMode.Multiple;
            chkBequeathGroups.Visibility = Visibility.Visible;
            if (!this.ShowDialog().GetValueOrDefault())
            {
                this.SelectedGroups.Clear();
            }
            else
            {
                // BequeathGroups is only updated on a confirmed dialog, so a cancel leaves its
                // previous value in place.
                BequeathGroups = chkBequeathGroups.IsChecked.GetValueOrDefault();
            }
        }

        public void ShowMulti(IEnumerable<UIGroup> source, string header = "", IEnumerable<UIGroup> selected =null)
        {
            grdGroups.ItemsSource = source;

            grdGroups.SelectionMode = SelectionMode.Multiple;
            chkBequeathGroups.Visibility = Visibility.Collapsed;
            if(header !="")
            {
                Title = header;
            }
            // Items are preselected before ShowDialog, so the grid opens with them already marked.
            if(selected != null)
            {
                foreach (var item in selected)
                {
                    grdGroups.SelectedItems.Add(item);
                }
            }
            if (!this.ShowDialog().GetValueOrDefault())
            {
                this.SelectedGroups.Clear();
            }
        }

        public void Show(IEnumerable<UIGroup> source)
        {
            grdGroups.ItemsSource = source;
            grdGroups.SelectionMode = SelectionMode.Single;
            chkBequeathGroups.Visibility = Visibility.Collapsed;
            if (!this.ShowDialog().GetValueOrDefault())
            {
                // Unlike ShowExtended and ShowMulti, a cancelled single pick sets SelectedGroups
                // to null rather than emptying it, so callers of Show must check for null.
                this.SelectedGroups = null;
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            if (grdGroups.SelectedItems != null)
            {
                // Any selected item that is not a UIGroup becomes a null entry because of the as
                // cast.
                this.SelectedGroups = grdGroups.SelectedItems.Select(it => it as UIGroup).ToList();
            }

            // DialogResult is set only when a current item exists. With no selection, the window
            // closes without it, ShowDialog returns false, and the Show method clears or nulls the
            // list just assigned.
            if (grdGroups.SelectedItem != null)
            {
                UIGroup group = grdGroups.SelectedItem as UIGroup;
                this.SelectedGroup = group;
                this.DialogResult = true;
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.SelectedGroup = null;
            this.DialogResult = false;
            this.Close();
        }

        /// <summary>
        /// Activating a row always yields exactly one group, even in multiple-selection mode,
        /// replacing whatever SelectedGroups held.
        /// </summary>
        private void grdGroups_RowActivated(object sender, RowEventArgs e)
        {
            if (grdGroups.SelectedItem != null)
            {
                UIGroup group = grdGroups.SelectedItem as UIGroup;
                this.SelectedGroup = group;
                this.SelectedGroups.Clear();
                this.SelectedGroups.Add(group);
                this.DialogResult = true;
                this.Close();
            }
        }
    }
}
