/*
 * Shows a WageList in a grid and lets the user add, edit and remove WageData entries through
 * WageEditWindow dialogs. Value must be assigned before any command runs, since the handlers work
 * on the stored list, and after an add or remove the grid is re-bound so the change shows.
 * IsReadOnly, a two-way dependency property, greys the grid and hides the command column and the
 * add button. ShowInternal and ShowExternal toggle the two wage columns and are passed on to the
 * dialog.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Shared;

namespace XTClient.Common.Controls
{
    public partial class WageGrid
    {

        /// <summary>
        /// Static, so one command object of each kind is shared by every WageGrid; the Executed
        /// handlers below carry them out.
        /// </summary>
        public static RoutedCommand AddWageCommand = new RoutedCommand();
        public static RoutedCommand EditWageCommand = new RoutedCommand();
        public static RoutedCommand RemoveWageCommand = new RoutedCommand();

        protected WageList _wageList;

        #region Show, ReadOnly Properties

        public WageList Value
        {
            get { return _wageList; }
            set
            {
                _wageList = value;
                // The grid is bound directly to the list the caller hands in, the same one the
                // command handlers change.
                grdWages.ItemsSource = value;
            }
        }

        public bool IsReadOnly
        {
            get { return (bool)GetValue(IsReadOnlyProperty); }
            set { SetValue(IsReadOnlyProperty, value); }
        }

        public static void OnReadOnlyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs eventArgs)
        {
            WageGrid instance = (WageGrid)sender;
            if (sender == null) return;

            bool isReadOnly = (bool)eventArgs.NewValue;

            // A light grey background marks the grid as read-only; white is used otherwise.
            SolidColorBrush newBrush =
                (SolidColorBrush)new BrushConverter().ConvertFrom((isReadOnly) ? "#EEEEEE" : "#FFFFFF");
            instance.grdWages.Background = newBrush;
            // The add button and the command column take the same value: Collapsed when read-only,
            // Visible otherwise.
            instance.colCommands.Visibility = (instance.ctlAddWage.Visibility = isReadOnly ? Visibility.Collapsed : Visibility.Visible);
        }

        public static readonly DependencyProperty IsReadOnlyProperty =
            DependencyProperty.Register("IsReadOnly", typeof(bool), typeof(WageGrid),
            new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnReadOnlyChanged));


        #endregion


        #region Commands

        private void AddWageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var wage = new WageData();
            // A new entry is valid from today until the same day next month; AddMonths falls back
            // to the last day of the next month when that day does not exist there.
            wage.ValidFrom = DateTime.Now.Date;
            wage.ValidUntil = DateTime.Now.Date.AddMonths(1);

            WageEditWindow wew = new WageEditWindow(ShowInternal, ShowExternal, true);
            wew.DataContext = wage;
            // The entry is inserted only when the dialog returns true; cancelling or closing
            // leaves the list unchanged.
            if (wew.ShowDialog().GetValueOrDefault())
            {
                _wageList.InsertEntry(wage);

                RefreshItemsSource();
            }
        }



        private void EditWageExecuted(object sendet, ExecutedRoutedEventArgs e)
        {
            // The clicked element's DataContext is the WageData of its row.
            var wage = ((FrameworkElement)e.OriginalSource).DataContext as WageData;

            var wageClone = new WageData();
            InterfaceTools.CloneForType(wage, wageClone);

            WageEditWindow wew = new WageEditWindow(ShowInternal, ShowExternal, false);
            // The dialog edits the live entry, so changes show in the grid at once; wageClone
            // holds the values from before the dialog for use on cancel.
            wew.DataContext = wage;
            if (!wew.ShowDialog().GetValueOrDefault())
            {
                //wieder her stellen! 
                InterfaceTools.CloneForType(wageClone, wage);
            }
        }

        private void RemoveWageExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Like edit, the entry to remove comes from the DataContext of the clicked element.
            var wage = ((FrameworkElement)e.OriginalSource).DataContext as WageData;

            _wageList.RemoveEntry(wage);

            RefreshItemsSource();
        }
        #endregion

        public WageGrid()
        {
            InitializeComponent();
        }

        public void RefreshItemsSource()
        {
            // Assigning the same list again would not change the property; clearing it first makes
            // the grid rebuild its rows from the list.
            grdWages.ItemsSource = null;
            grdWages.ItemsSource = _wageList;
        }




        #region Show,  Properties

        public bool ShowExternal
        {
            get
            {
                // True only when the column is Visible; the setter stores false as Hidden, so this
                // reads it back as false.
                if (colWageExtern.Visibility != Visibility.Visible) return false;
                return true;
            }
            set
            {
                colWageExtern.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }

        public bool ShowInternal
        {
            get
            {
                if (colWageIntern.Visibility != Visibility.Visible) return false;
                return true;
            }
            set
            {
                colWageIntern.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
        }
        #endregion

    }
}
