/*
 * Drives the accounting dialog. Show loads the saved filter from the server into a vmAccounting
 * and refuses to open while the server reports a deduction lock held by an employee. Otherwise it
 * keeps that lock alive with a one-minute timer until the window closes. Each filter change marks
 * the preview stale and starts a one-second timer whose tick runs commandGetDeductable, which asks
 * the server for deductable hours and costs. The OK button validates the output and stylesheet
 * paths, runs an AccountingCommand and closes the window, and the step radio buttons are copied to
 * and from the view model's Step1/Step2 flags around these calls.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using DalteRen;
using XTViewModel;
using Microsoft.Win32;
using System.IO;
using XTClient.Common;
using XTClient.Common.Persistence;
using AccountingInterface.Strings;
using System.Windows.Controls;
using Telerik.Windows.Controls;
using AccountingUI.ViewModel;
using XTViewModel.VMCommand;
using XtUi.Common;
using System.Linq;
using AccountingUI.VMCommand;
using System.Windows.Input;
using XTDesktop.Windows;

namespace AccountingUI {
    /// <summary>
    /// Interaction logic for AccountingWindow.xaml
    /// </summary>
    public partial class AccountingWindow : Window {

        /// <summary>
        /// Static routed commands; commandGetDeductable is also executed from the update timer
        /// tick, not only from the UI.
        /// </summary>
        public static RoutedCommand TargetFileDialog = new RoutedCommand();
        public static RoutedCommand StyleFileDialog = new RoutedCommand();
        public static RoutedCommand commandGetDeductable = new RoutedCommand();
        
        /// <summary>
        /// Created in Show from the server filter and null until then, which is why the event
        /// handlers check it before use.
        /// </summary>
        protected ViewModel.vmAccounting _viewModel = null;

        private void TargetFileDialogExecuted(object sender, ExecutedRoutedEventArgs e) {

            // The chosen path is only stored in the view model here; the export directory is
            // applied and overwriting is confirmed later in btnOk_Click.
            SaveFileDialog targetFile = new SaveFileDialog {
                DefaultExt = ".xml",
                Filter = "XML documents (.xml)|*.xml",
                InitialDirectory = AppSettings.Instance.ExportPath

            };

            var result = targetFile.ShowDialog(this);

            if (result == true) {
                var filepath = targetFile.FileName;
                _viewModel.OutputFilePath = filepath;
            }

            e.Handled = true;
        }
        #region Stylesheet
        private void StyleFileDialogExecuted(object sender, ExecutedRoutedEventArgs e) {

            e.Handled = styleFileDialog() ?? false;
        }

        private bool? styleFileDialog() {
            OpenFileDialog styleFile = new OpenFileDialog();
            string dir = string.Empty;
            // Path.GetDirectoryName can throw on a malformed path; the exception is swallowed so
            // the dialog falls back to the configured XSL folder.
            if (DataContext != null) {
                try {
                    dir = Path.GetDirectoryName(_viewModel.XslFilePath);
                } catch (Exception) {
                }
            }

            // An empty or nonexistent directory, including a null result for a null path, falls
            // back to AppSettings.Instance.XslPath.
            if (Directory.Exists(dir) && dir != string.Empty)
                styleFile.InitialDirectory = dir;
            else
                styleFile.InitialDirectory = AppSettings.Instance.XslPath;
            styleFile.DefaultExt = ".xsl";
            styleFile.Filter = "XSL documents (.xsl)|*.xsl";

            var result = styleFile.ShowDialog(this);

            if (result == true) {
                if (CheckStylesheet(styleFile.FileName)) {
                    var filepath = styleFile.FileName;
                    _viewModel.XslFilePath = filepath;
                    _viewModel.NotifyPropertyChanged("XslFilePath");
                }
            }
            return false;
        }
        #endregion

        #region Check Stylesheet
        /// <summary>
        /// Text-level check: the file passes when any line contains the substring DeductFilter; it
        /// is not parsed as XSL, and read errors from File.ReadAllLines are not caught here.
        /// </summary>
        private bool CheckStylesheet(string xslFileName) {
            string[] source = File.ReadAllLines(xslFileName);
            if (!source.Any(l => l.Contains("DeductFilter"))) {
                MessageBox.Show(CommonStrings.Strings.Error_XSLFileDialogWrongStyle);
                return false;
            }
            return true;
        }
        #endregion
        #region regular implementation
        /// <summary>
        /// Lazily created single window; Window_Closed sets _instance back to null so the next
        /// access builds a fresh window.
        /// </summary>
        public static AccountingWindow Instance {
            get {
                if (_instance == null)
                    _instance = new AccountingWindow();
                return _instance;
            }
        }

        public static bool HasInstance() {
            return _instance != null;
        }

        /// <summary>
        /// _timerUpdate delays preview refreshes by one second and _timerLock renews the
        /// server-side deduction lock every minute; both get their handlers and intervals in Show.
        /// </summary>
        protected System.Windows.Threading.DispatcherTimer _timerUpdate = new System.Windows.Threading.DispatcherTimer();

        protected System.Windows.Threading.DispatcherTimer _timerLock = new System.Windows.Threading.DispatcherTimer();

        /// <summary>
        /// True when the filter changed since the last deductable query; it feeds CanExecute of
        /// commandGetDeductable, so starting true allows the first query.
        /// </summary>
        private bool _needUpdate = true;

        private static AccountingWindow _instance = null;

        public AccountingWindow() {
            InitializeComponent();
        }

        public void Show(IEnumerable<UINode> nodes) {
            AccountingInterface.DataContracts.AccountingFilter filter = CurrentServer.Server.GetFilter();
            // The server's AccountingFilter is copied into the derived vmAccounting type so the
            // window binds to a view model that carries the saved filter values.
            _viewModel = InterfaceTools.GetDownCastedClone(filter, typeof(AccountingInterface.DataContracts.AccountingFilter), typeof(AccountingUI.ViewModel.vmAccounting)) as AccountingUI.ViewModel.vmAccounting;
            _viewModel.Nodes = nodes.ToList<UINode>();
            this.DataContext = _viewModel;

            _timerUpdate.Tick += new EventHandler(_timerUpdate_Tick);
            _timerUpdate.Interval = new TimeSpan(0, 0, 0, 1);

            _timerLock.Tick += new EventHandler(_timerLock_Tick);
            _timerLock.Interval = new TimeSpan(0, 1, 0);

            // A positive ID names the employee holding the deduction lock; in that case only a
            // message is shown, and neither the window nor the lock timer is started.
            int lockID = CurrentServer.Server.CheckDeductLock();
            if (lockID > 0) {
                UIEmployee employee = VMTools.Default.EmployeeList.SingleOrDefault(em => em.Employee.AutoID == lockID);
                // An ID that matches no employee in the loaded list aborts Show with an exception
                // instead of showing the message.
                if (employee == null)
                    throw new ApplicationException("Cannot get Employee with ID " + lockID.ToString());
                MessageBox.Show(string.Format(Strings.Phrase_AccountingLocked, employee.Employee.SurName + ", " + employee.Employee.FirstName), CommonStrings.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
            } else {
                _timerLock.Start();
                if (VMTools.Licence.TwoStepDeduction) {
                    gridSteps.Visibility = Visibility.Visible;
                } else {
                    gridSteps.Visibility = Visibility.Collapsed;
                    // Without the two-step licence the step choice is hidden and both steps are
                    // always run.
                    _viewModel.Step1 = _viewModel.Step2 = true;
                }
                DefineColumns();
                _viewModel.Invalidate();
                // Runs before base.Show so the radio buttons already reflect the view model's
                // steps when the window appears.
                ViewModelToStepControls();
                base.Show();
                _viewModel.SetOutPutFilePath();
            }
        }

        public void Show(UINode node) {
            Show(new UINode[] { node });
        }

        /// <summary>
        /// If no radio button is checked, Step1 and Step2 keep their previous values.
        /// </summary>
        private void StepControlsToViewModel() {
            if (rdBtnStep1.IsChecked.GetValueOrDefault()) {
                _viewModel.Step1 = true;
                _viewModel.Step2 = false;
            }
            if (rdBtnStep2.IsChecked.GetValueOrDefault()) {
                _viewModel.Step1 = false;
                _viewModel.Step2 = true;
            }

            if (rdBtnStep1And2.IsChecked.GetValueOrDefault()) {
                _viewModel.Step1 = true;
                _viewModel.Step2 = true;
            }
        }

        /// <summary>
        /// Mapping: both flags set checks the combined button, Step1 alone checks step 1, Step2
        /// alone checks step 2; with neither set no button is checked.
        /// </summary>
        private void ViewModelToStepControls() {
            if (_viewModel.Step1) {
                if (_viewModel.Step2) {
                    rdBtnStep1And2.IsChecked = true;
                } else {
                    rdBtnStep1.IsChecked = true;
                }
            } else {
                if (_viewModel.Step2) {
                    rdBtnStep2.IsChecked = true;
                }
            }
        }

        public void DefineColumns() {
            if (VMTools.Default.Columns.GlobalAccess.HasCostAccess)
                areaCosts.Visibility = Visibility.Visible;
            else
                areaCosts.Visibility = Visibility.Hidden;
        }

        private void _timerLock_Tick(object sender, EventArgs e) {
            // Renews the lock every minute while the window is open; Window_Closed stops this and
            // releases the lock.
            CurrentServer.Server.SetDeductLock();
        }

        private void rdBtnLastMonth_Checked(object sender, RoutedEventArgs e) {
            if (_viewModel != null) {
                var now = VMTools.CurrentDateTime;
                // LastMonth example: today 15 March goes to 15 February, then 1 February plus one
                // month minus one day gives the last day of February.
                if (_viewModel.LastMonth) {
                    now = now.AddMonths(-1);
                    _viewModel.EntriesEndDate = new DateTime(now.Year, now.Month, 1).AddMonths(1).AddDays(-1);
                } else if (_viewModel.LastWeek) {
                    // DayOfWeek counts Sunday as 0; on a Wednesday (3) this goes back 9 days to
                    // the previous Monday, and adding 6 gives the previous Sunday.
                    var diff = now.AddDays(-((int)(now.DayOfWeek) + 6));
                    _viewModel.EntriesEndDate = diff.AddDays(6);
                }
                // Choosing either period always switches the end-date filter on.
                _viewModel.UseEntriesEndDate = true;
                _viewModel.NotifyPropertyChanged("UseEntriesEndDate");
                _viewModel.NotifyPropertyChanged("EntriesEndDate");
            }
        }

        private void chkEntriesUntil_Click(object sender, RoutedEventArgs e) {
            if (_viewModel != null) {
                _viewModel.NotifyPropertyChanged("UseEntriesEndDate");
            }
            SetUpdateRequired(sender, e);
        }

        private void chkOnlyForCustomer_Click(object sender, RoutedEventArgs e) {
            if (_viewModel != null) {
                _viewModel.NotifyPropertyChanged("OnlyForCustomer");
            }
            SetUpdateRequired(sender, e);
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        /// <summary>
        /// Change handlers funnel here, so the deductable query runs on the next timer tick rather
        /// than directly on every change.
        /// </summary>
        private void SetUpdateRequired(object sender, RoutedEventArgs e) {
            _needUpdate = true;
            _timerUpdate.Start();
        }

        private void edtCust_ClientChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            SetUpdateRequired(this, e);
        }

        private void radEntriesEndDate_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e) {
            SetUpdateRequired(this, e);
        }

        private void commandGetDeductableCanExecute(object sender, CanExecuteRoutedEventArgs args) {
            args.CanExecute = _needUpdate;
        }

        private void commandGetDeductableExecuted(object sender, ExecutedRoutedEventArgs args) {
            StepControlsToViewModel();
            AccountingInterface.DataContracts.AccountingFilter filter = new AccountingInterface.DataContracts.AccountingFilter();
            // The server takes the plain data contract, so the view model's filter values are
            // first copied into a fresh AccountingFilter.
            InterfaceTools.CloneForType<AccountingInterface.DataContracts.AccountingFilter>(_viewModel, filter);
            var amounts = CurrentServer.Server.GetDeductables(filter);
            // Both the totals and the editable amounts are reset to the server figures, and change
            // notifications are raised for them and the percentages.
            _viewModel.TotalHours = _viewModel.HoursAmount = amounts.HoursDeductable;
            _viewModel.TotalCosts = _viewModel.CostsAmount = amounts.CostsDeductable;
            _viewModel.NotifyPropertyChanged("TotalHours");
            _viewModel.NotifyPropertyChanged("HoursAmount");
            _viewModel.NotifyPropertyChanged("Percentage");
            _viewModel.NotifyPropertyChanged("TotalCosts");
            _viewModel.NotifyPropertyChanged("CostsAmount");
            _viewModel.NotifyPropertyChanged("PercentageCosts");
            // OK is enabled only when there are hours or costs to deduct.
            btnOk.IsEnabled = amounts.HoursDeductable != 0 || amounts.CostsDeductable != 0;
            // Disables commandGetDeductable until the next filter change sets the flag again.
            _needUpdate = false;
        }

        private void _timerUpdate_Tick(object sender, EventArgs e) {
            // Stopping first means one query per burst of changes; InvalidateRequerySuggested then
            // refreshes CanExecute now that _needUpdate is false.
            _timerUpdate.Stop();
            commandGetDeductable.Execute(null, this);
            CommandManager.InvalidateRequerySuggested();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e) {

            StepControlsToViewModel();
            // The filter is saved to the server before validation, so it is kept even when one of
            // the checks below aborts.
            CurrentServer.Server.SaveFilter(_viewModel);

            var file = _viewModel.OutputFilePath;
            if (string.IsNullOrWhiteSpace(file)) {
                MessageBox.Show(CommonStrings.Strings.Error_FilenameRequired, CommonStrings.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                e.Handled = true;
                return;
            }
            if (_viewModel.GenerateHtmlFile) {
                if (!File.Exists(_viewModel.XslFilePath)) {
                    MessageBox.Show(CommonStrings.Strings.Error_XSLMissing, CommonStrings.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    e.Handled = true;
                    return;
                } else {
                    if (!CheckStylesheet(_viewModel.XslFilePath)) {
                        e.Handled = true;
                        return;
                    }
                }
                AppSettings.Instance.LastAccountingXslPath = _viewModel.XslFilePath;
            }

            // The overwrite check uses the path with the export directory applied, the same form
            // that is assigned to OutputFilePath below.
            file = XtUi.Common.UITools.AppendExportDirectory(file);
            if (File.Exists(file)) {
                if(MessageBox.Show(string.Format(CommonStrings.Strings.Phrase_FileAlreadyExists2, file), CommonStrings.Strings.Header_FileAlreadyExists, MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No) {
                    e.Handled = true;
                    return;
                }
            }

            try {
                this.Dispatcher.Invoke(() => busyIndicator.IsBusy = true);

                _viewModel.OutputFilePath = XtUi.Common.UITools.AppendExportDirectory(_viewModel.OutputFilePath);

                AccountingCommand command = new AccountingCommand(_viewModel);
                // With PerformDeduction the command runs through UIApplication.ExecuteCommand and
                // the main window's last-command header is refreshed; otherwise it runs directly
                // with context handle 0.
                if (_viewModel.PerformDeduction) {
                    XTViewModel.UIApplication.ExecuteCommand(command);
                    MainWindow.GetInstance().RefreshLastCommandHeader();
                }
                else {
                    command.Execute(0);
                }
            } catch (Exception ex) {
                this.Dispatcher.Invoke(() => {
                    XTDesktop.App.HandleException(ex);
                });
            } finally {
                // The window is closed in every case, after success or after the exception has
                // been passed to the application handler.
                this.Dispatcher.Invoke(() => {
                    busyIndicator.IsBusy = false;
                    Close(); 
                });
            }
        }

        private void Window_Closed(object sender, EventArgs e) {
            _timerLock.Stop();
            // Releases the lock kept alive by _timerLock and clears the singleton so Instance
            // creates a new window next time.
            CurrentServer.Server.ReleaseDeductLock();
            _instance = null;
        }

        private void Window_Activated(object sender, EventArgs e) {
            this.ShowInTaskbar = true;
        }
        #endregion
    }
}
