/*
 * Window that either exports hour data per employee to XML, optionally transformed with an XSL
 * stylesheet into HTML, or runs an overtime calculation over a period. ShowExport opens it
 * modelessly, and ShowCalculate opens it modally and switches it into calculation mode. Both go
 * through SetDefault to fill the shared view model with employees, a period and a stylesheet path.
 * btnOk_Click validates the input, then starts PerformExport or PerformCalculation on a worker
 * task. Those methods reach the UI only through Dispatcher.Invoke and close the window when done.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;
using System.IO;
using System.Linq;
using XTViewModel;
using WorkCalendarInterface.DataContracts;
using System.Windows.Input;
using XTDesktop;
using System.Threading.Tasks;
using System.Windows;
using WorkCalendarViewModel.VMCommand;
using WorkCalendarViewModel;
using CommonStrings;
using XTClient.Common.Persistence;
using DalteRen;
using WorkCalendarStrings;
using WorkCalendarViewModel.ViewModel;
using DalteRen.DataContracts;

namespace WorkCalendarClient.Controls
{
    /// <summary>
    /// Interaktionslogik für HourOverview.xaml
    /// </summary>
    public partial class HourOverview
    {
        public static RoutedCommand TargetFileDialog = new RoutedCommand();
        public static RoutedCommand StyleFileDialog = new RoutedCommand();

        /// <summary>
        /// Set only by ShowCalculate; btnOk_Click uses it to choose between the calculation path
        /// and the export path.
        /// </summary>
        protected bool _calculationMode;

        /// <summary>
        /// One instance for the window's lifetime, serving both as DataContext and as the source of
        /// the export settings.
        /// </summary>
        protected vmHourOverview _viewModel = new vmHourOverview();

        public HourOverview()
        {
            InitializeComponent();
            DataContext = _viewModel;
        }

        /// <summary>
        /// Stores the chosen path and raises the change notification so bound controls update;
        /// cancelling leaves the path as it was, but the command is still marked handled.
        /// </summary>
        private void TargetFileDialogExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.DefaultExt = ".xml";
            dlg.Filter = "XML documents (.xml)|*.xml";
            dlg.InitialDirectory = AppSettings.Instance.ExportPath;

            bool? result = dlg.ShowDialog(this);
            if (result == true)
            {
                string filename = dlg.FileName;
                _viewModel.OutputFilePath = filename;
                _viewModel.NotifyPropertyChanged(nameof(_viewModel.OutputFilePath));
            }
            e.Handled = true;
        }

        private void StyleFileDialogExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = styleFileDialog().GetValueOrDefault();
        }

        /// <summary>
        /// Starts in the folder of the current XSL path if that folder exists, otherwise in the
        /// configured XSL folder. A file is accepted only if some line contains the marker
        /// ProjectXTOverView. Otherwise an error is shown and the dialog reopens recursively until
        /// a valid file is picked or the user cancels.
        /// </summary>
        private bool? styleFileDialog()
        {
            var dlg = new OpenFileDialog();
            string dir = string.Empty;
            if (DataContext != null)
            {
                dir = System.IO.Path.GetDirectoryName(((HoursExportFilter) DataContext).XslFilePath);
            }
            if (Directory.Exists(dir) && string.Empty != dir) dlg.InitialDirectory = dir;
            else dlg.InitialDirectory = AppSettings.Instance.XslPath;
            dlg.DefaultExt = ".xsl";
            dlg.Filter = "XSL documents (.xsl)|*.xsl";

            bool? result = dlg.ShowDialog(this);
            if (result == true)
            {
                if (!File.ReadAllLines(dlg.FileName).Any(l => l.Contains("ProjectXTOverView")))
                {
                    MessageBox.Show(CommonStrings.Strings.Error_XSLFileDialogWrongStyle);
                    styleFileDialog();
                }
                else
                {
                    ((HoursExportFilter)DataContext).XslFilePath = dlg.FileName;
                    ((vmHourOverview)DataContext).NotifyPropertyChanged(nameof(HoursExportFilter.XslFilePath));
                }
            }

            return false;
        }

        /// <summary>
        /// Adds the employee when empID is positive and not already listed, then sets the period to
        /// the whole previous month. For a showDate on the 15th, AddDays(-14) gives the 1st and
        /// AddMonths(-1) gives the 1st of the previous month, while PeriodTo becomes that month's
        /// last day via DaysInMonth. The XSL path falls back from the last used one to
        /// Stundenuebersicht.xsl in the configured folder.
        /// </summary>
        protected void SetDefault(int empID, DateTime showDate)
        {
            if (!_viewModel.EmpIDs.Any(e => e == empID) && empID > 0)
            {
                UIEmployee employee = (XTViewModel.VMTools.Default.AllEmployees.Single(em => em.Employee.AutoID == empID));
                _viewModel.Employees.Add(employee);
            }

            _viewModel.PeriodFrom = showDate.AddDays(-showDate.Day + 1).AddMonths(-1);
            _viewModel.XslFilePath = AppSettings.Instance.LastOverviewXslPath;
            if (string.IsNullOrWhiteSpace(_viewModel.XslFilePath))
            {
                _viewModel.XslFilePath = Path.Combine(AppSettings.Instance.XslPath, "Stundenuebersicht.xsl");
            }

            DateTime lastMonth = showDate.AddMonths(-1);
            _viewModel.PeriodTo = new DateTime(lastMonth.Year, lastMonth.Month, DateTime.DaysInMonth(lastMonth.Year, lastMonth.Month));
            // Clearing and reassigning DataContext makes the bindings re-read the same instance
            // after its properties were set directly.
            DataContext = null;
            DataContext = _viewModel;
            _viewModel.SetOutPutFilePath();

            lstGroupsEmployees.Employees = _viewModel.Employees;
            lstGroupsEmployees.Groups = _viewModel.Groups;
        }

        public void ShowExport(int empID, DateTime showDate)
        {
            Title = WorkCalendarStrings.Strings.Caption_HourOverview;
            _viewModel.AllowPeriodFromChange = true;
            SetDefault(empID, showDate);
            chkBoxHTMLGen.IsEnabled = true;
            chkBoxHTMLOpen.IsEnabled = true;
            Show();
        }

        /// <summary>
        /// The period starts the day after the employee's stored OvertimeDate, or on the 1st of
        /// showDate's month if none is stored, and runs one month minus a day, so a start on the
        /// 16th ends on the 15th of the next month. With empID 0, SetDefault's previous-month
        /// period is kept. HTML generation is forced on with its check box locked.
        /// </summary>
        public void ShowCalculate(int empID, DateTime showDate)
        {
            Title = WorkCalendarStrings.Strings.Caption_CalculateOvertime;
            _viewModel.AllowPeriodFromChange = true;
            SetDefault(empID, showDate);
            if (empID > 0)
            {
                DateTime periodFrom;
                if (
                    VMTools.Default.AllEmployees.Single(em => em.Employee.AutoID == empID)
                        .Employee.OvertimeDate
                        .HasValue)
                {
                    periodFrom = VMTools.Default.AllEmployees.Single(em => em.Employee.AutoID == empID)
                        .Employee.OvertimeDate.GetValueOrDefault().AddDays(1);
                }
                else
                {
                    periodFrom = new DateTime(showDate.Year, showDate.Month, 1);
                }

                DateTime periodTo = periodFrom.AddMonths(1).AddDays(-1);

                _viewModel.PeriodFrom = periodFrom;
                _viewModel.PeriodTo = periodTo;
            }
            _viewModel.AllowPeriodFromChange = false;
            _viewModel.GenerateHtmlFile = true;
            _viewModel.OpenHtmlFile = true;
            chkBoxHTMLGen.IsEnabled = false;
            _calculationMode = true;
            ShowDialog();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Checked only when HTML is generated; the stylesheet must contain the same
        /// ProjectXTOverView marker that styleFileDialog requires.
        /// </summary>
        private bool CheckStylesheet()
        {
            if (_viewModel.GenerateHtmlFile)
            {
                if (!File.ReadAllLines(_viewModel.XslFilePath).Any(l => l.Contains("ProjectXTOverView")))
                {
                    MessageBox.Show(CommonStrings.Strings.Error_XSLFileDialogWrongStyle);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Runs on a worker task started by btnOk_Click, so the busy indicator, error handling and
        /// closing go through Dispatcher.Invoke; the finally block closes the window whether the
        /// export succeeded or failed.
        /// </summary>
        private void PerformExport()
        {
            if (!CheckStylesheet()) return;

            try
            {
                Dispatcher.Invoke(() => busyIndicator.IsBusy = true);
                var settings = new HoursExportFilter();
                // The server gets a separate HoursExportFilter filled from the view model by
                // InterfaceTools.CloneForType.
                InterfaceTools.CloneForType<HoursExportFilter>(_viewModel, settings);
                var eData = WorkCalCurrentServer.Instance(0).Server.ExportHours(settings);
                _viewModel.OutputFilePath = XtUi.Common.UITools.AppendExportDirectory(_viewModel.OutputFilePath);
                // A single result is written to the chosen path; several results get one file
                // each, named with an underscore and the employee's Login, so output.xml for login
                // abc becomes output_abc.xml in the same folder.
                if (eData.ExportDataEntrys.Count == 1)
                {
                    VMTools.createXMLFile(_viewModel.OutputFilePath, _viewModel.XslFilePath, 
                        AppSettings.Instance.XslPath, _viewModel.GenerateHtmlFile, eData.ExportDataEntrys.First().Data);
                    // The HTML path is derived by replacing .xml with .html in the output path.
                    if (_viewModel.OpenHtmlFile) Process.Start(_viewModel.OutputFilePath.Replace(".xml", ".html"));
                }
                else
                {
                    foreach (var entry in eData.ExportDataEntrys)
                    {
                        EmployeeData e = VMTools.Default.AllEmployees.Single(em => em.Employee.AutoID == entry.EmployeeID).Employee;
                        string root = System.IO.Path.GetDirectoryName(_viewModel.OutputFilePath);
                        string file = Path.GetFileNameWithoutExtension(_viewModel.OutputFilePath);
                        string ext = Path.GetExtension(_viewModel.OutputFilePath);
                        string name = file + "_" + e.Login;
                        string target = Path.Combine(root, name) + ext;
                        VMTools.createXMLFile(target, _viewModel.XslFilePath, 
                            AppSettings.Instance.XslPath, _viewModel.GenerateHtmlFile, entry.Data);
                        if (_viewModel.OpenHtmlFile && _viewModel.GenerateHtmlFile)
                            Process.Start(target.Replace(".xml", ".html"));
                    }
                }
            }
            catch (Exception exp)
            {
                Dispatcher.Invoke(delegate () { App.HandleException(exp); });
            }
            finally
            {
                Dispatcher.Invoke(delegate () 
                {
                    busyIndicator.IsBusy = false;
                    Close();
                });
            }
        }

        /// <summary>
        /// Same threading and closing pattern as PerformExport; the calculation runs through
        /// CalculateOvertimeCommand with the view model and the configured XSL folder.
        /// </summary>
        private void PerformCalculation()
        {
            if (!CheckStylesheet()) return;

            try
            {
                Dispatcher.Invoke(() => busyIndicator.IsBusy = true);
                _viewModel.OutputFilePath = XtUi.Common.UITools.AppendExportDirectory(_viewModel.OutputFilePath);
                UIApplication.ExecuteCommand(new CalculateOvertimeCommand(_viewModel, AppSettings.Instance.XslPath));
                XTDesktop.Windows.MainWindow.GetInstance().RefreshLastCommandHeader();
            }
            catch (Exception exp)
            {
                Dispatcher.Invoke(delegate () { App.HandleException(exp); });
            }
            finally
            {
                Dispatcher.Invoke(delegate()
                {
                    busyIndicator.IsBusy = false;
                    Close();
                });
            }
        }
                
        /// <summary>
        /// Checks in order: an output file name is set, and the XSL file exists when HTML is wanted
        /// (that path is then remembered as the last used one). The name is then resolved into the
        /// export directory, and overwriting an existing file must be confirmed. Calculation mode
        /// also asks for confirmation showing PeriodTo. The work then runs on Task.Run so the
        /// window keeps responding while the busy indicator shows.
        /// </summary>
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            vmHourOverview vm = (vmHourOverview)DataContext;
            string filename = ((vmHourOverview)DataContext).OutputFilePath;

            if (string.IsNullOrWhiteSpace(filename))
            {
                MessageBox.Show(CommonStrings.Strings.Error_FilenameRequired, CommonStrings.Strings.Error, MessageBoxButton.OK,
                    MessageBoxImage.Hand);
                e.Handled = true;
                return;
            }

            if (vm.GenerateHtmlFile)
            {
                if (!File.Exists(vm.XslFilePath))
                {
                    MessageBox.Show(CommonStrings.Strings.Error_XSLMissing, CommonStrings.Strings.Error, MessageBoxButton.OK,
                        MessageBoxImage.Hand);
                    e.Handled = true;
                    return;
                }
                AppSettings.Instance.LastOverviewXslPath = _viewModel.XslFilePath;
            }

            filename = XtUi.Common.UITools.AppendExportDirectory(filename);

            if (File.Exists(filename))
            {
                if (MessageBox.Show(CommonStrings.Strings.Phrase_FileAlreadyExists, CommonStrings.Strings.Header_FileAlreadyExists, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                {
                    e.Handled = true;
                    return;
                }
            }

            if (_calculationMode)
            {
                if (MessageBox.Show(string.Format(WorkCalendarStrings.Strings.Phrase_RequestCalculation, _viewModel.PeriodTo.ToShortDateString()),
                    CommonStrings.Strings.Header_Request, MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                {
                    e.Handled = true;
                    return;
                }
                Task.Run(() => PerformCalculation());
            }
            else Task.Run(() => PerformExport());
        }
        
        private void radDatePicker_ManipulationCompleted(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// With more than one employee selected, the start date picker is hidden; Hidden keeps its
        /// layout space.
        /// </summary>
        private void lstEmployees_LostFocus(object sender, RoutedEventArgs e)
        {

            if (_viewModel.Employees.Count > 1)
            {
                radDatePckrFrom.Visibility = Visibility.Hidden;
            }
            else
            {
                radDatePckrFrom.Visibility = Visibility.Visible;
            }
        }
    }
}
