/*
 * Shows a dialog for editing, saving and selecting named export filter profiles, then runs an XML
 * export for one node or for all nodes and writes the result, optionally opening the HTML output.
 * The profile selected in the combo box becomes the DataContext; its selection handler calls
 * initSettings, marks only that profile Active and recomputes the period dates. Command handlers
 * change the ExportFilter in DataContext directly and rebind lists by setting ItemsSource to null
 * and back. btnOk_Click validates the input, then starts PerformExport on a pool thread, which
 * reaches the UI only through the Dispatcher and closes the window when it ends.
 */
using CommonStrings;
using Microsoft.Win32;
using NodeExportInterface.DataContracts;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using XTClient.Common.Persistence;
using XtUi.Common;
using DalteRen;
using DalteRen.DataContracts;
using XTViewModel;
using XTBaseData;

namespace NodeExportClient
{
    public partial class NodeExportWindow : Window
    {
        /// <summary>
        /// Node the window was opened for; it may be null, in which case NodeId is -1 and the
        /// single-node radio button is disabled.
        /// </summary>
        private UINode _node;
        private NodeExportInterface.INodeExport _client;
        /// <summary>
        /// SaveProfile is also executed directly by btnOk_Click when the default-named profile is
        /// exported.
        /// </summary>
        public static RoutedCommand TargetFileDialog = new RoutedCommand();
        public static RoutedCommand StyleFileDialog = new RoutedCommand();
        public static RoutedCommand EmployeeAddDialog = new RoutedCommand();
        public static RoutedCommand GroupAddDialog = new RoutedCommand();
        public static RoutedCommand EmployeeRemove = new RoutedCommand();
        public static RoutedCommand CustomerDialog = new RoutedCommand();
        public static RoutedCommand SaveProfile = new RoutedCommand();
        public static RoutedCommand AddProfile = new RoutedCommand();
        public static RoutedCommand RemoveProfile = new RoutedCommand();

        /// <summary>
        /// -1 is the same value that ExportFilter.NodeId uses to mean all nodes.
        /// </summary>
        private int NodeId { get { return _node?.Package.AutoID ?? -1; } }

        private void TargetFileDialogExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Only the target text box is filled here; the chosen path is not written to the
            // filter in this method.
            SaveFileDialog saver = new SaveFileDialog();
            saver.DefaultExt = ".xml";
            saver.Filter = "XML documents (.xml)|*.xml";
            saver.InitialDirectory = AppSettings.Instance.ExportPath;
            bool? resultDialog = saver.ShowDialog(this);
            // Comparing with true treats both false and null (dialog dismissed) as no selection.
            if (true == resultDialog)
            {
                string filename = saver.FileName;
                txtBoxTargetFilePath.Text = filename;
            }
            e.Handled = true;
        }

        private void StyleFileDialogExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = styleFileDialog() == true;
        }

        private bool CheckStylesheet(string xslFileName)
        {
            // Reads the whole file and accepts it if any line contains the text "ProjectXTData";
            // the XSL itself is not parsed.
            if (!File.ReadAllLines(xslFileName).Any(l => l.Contains("ProjectXTData")))
            {
                MessageBox.Show(CommonStrings.Strings.Error_XSLFileDialogWrongStyle);
                return false;
            }
            else
                return true;
        }

        private bool? styleFileDialog()
        {
            OpenFileDialog opener = new OpenFileDialog();
            string path = string.Empty;
            // Starts in the folder of the profile's current stylesheet; the empty catch leaves
            // path empty if the cast or the path call fails.
            if (DataContext != null)
            {
                try
                {
                    path = Path.GetDirectoryName(((ExportFilter)DataContext).XSLFilePath);
                }
                catch { }
            }
            // Falls back to the configured XSL folder when no usable folder was found, for example
            // when the profile has no stylesheet yet.
            if (Directory.Exists(path) && string.Empty != path)
                opener.InitialDirectory = path;
            else
                opener.InitialDirectory = AppSettings.Instance.XslPath;
            opener.DefaultExt = ".xsl";
            opener.Filter = "XSL documents (.xsl)|*.xsl";
            bool? resultDialog = opener.ShowDialog(this);
            if (true == resultDialog && CheckStylesheet(opener.FileName))
            {
                ExportFilter datacontext = (ExportFilter)DataContext;
                string filename = opener.FileName;
                // The chained assignment updates both the filter and the text box with the same
                // path.
                datacontext.XSLFilePath = txtBoxStyleFilePath.Text = filename;
            }
            return resultDialog;
        }

        private void EmployeeAddDialogExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ExportFilter filter = (ExportFilter)DataContext;
            // An employee ID is added only if it is not already present, so EmployeeIDs stays free
            // of duplicates and the later Remove calls remove the only copy.
            var employees = UITools.SelectEmployees();
            foreach (var employee in employees)
                if (!filter.EmployeeIDs.Any(empID => empID == employee.Employee.AutoID))
                    filter.EmployeeIDs.Add(employee.Employee.AutoID);
            // Clearing ItemsSource before assigning the freshly built list makes the list box
            // rebuild its items from the updated IDs.
            lstEmployees.ItemsSource = null;
            lstEmployees.ItemsSource = GetGroupsEmployees(filter);
            e.Handled = true;
        }

        private void GroupAddDialogExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ExportFilter filter = (ExportFilter)DataContext;
            var groups = UITools.SelectGroups();
            foreach (var group in groups)
                if (!filter.GroupIDs.Any(grpId => grpId == group.Group.AutoID))
                    filter.GroupIDs.Add(group.Group.AutoID);
            lstEmployees.ItemsSource = null;
            lstEmployees.ItemsSource = GetGroupsEmployees(filter);
            e.Handled = true;
        }

        private void EmployeeRemoveExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ExportFilter filter = (ExportFilter)DataContext;
            // Selected list items are a mix of GroupData and EmployeeData; each kind is removed
            // from its own ID list.
            var selectedEMps = GetSelectedEmployees();
            var selectedGrps = GetSelectedGroups();
            foreach (int empID in selectedEMps.Select(emp => emp.AutoID))
                filter.EmployeeIDs.Remove(empID);
            foreach (int grpDI in selectedGrps.Select(gr => gr.AutoID))
                filter.GroupIDs.Remove(grpDI);
            lstEmployees.ItemsSource = null;
            lstEmployees.ItemsSource = GetGroupsEmployees(filter);
            e.Handled = true;
        }

        private void CustomerDialogExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var cust = UITools.SelectCustomer();
            edtCust.Refresh();
            e.Handled = true;
        }
        private void SaveProfileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ExportFilter filter = (ExportFilter)DataContext;
            // Persists the current profile, including any unsaved edits made in this window,
            // through the server connection.
            CurrentServer.Server.SaveExportFilter(filter);
            e.Handled = true;
        }

        private void AddProfileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            string Promt = NodeExportStrings.Strings.NewFilterNameRequest;
            // InputBox returns an empty string when cancelled, so both cancel and a blank name end
            // here without changes.
            string profileName = Microsoft.VisualBasic.Interaction.InputBox(Promt, CommonStrings.Strings.Header_Request);
            if (string.IsNullOrWhiteSpace(profileName))
                return;
            // The duplicate check ignores case: with an existing "Weekly", entering "weekly" is
            // rejected.
            if(edtComboBoxProfiles.ItemsSource is IList<ExportFilter> settsList)
                if (settsList.Any(pr => pr.SettingsName.ToLower() == profileName.ToLower()))
                {
                    MessageBox.Show(NodeExportStrings.Strings.Error_DuplicateFiltername, CommonStrings.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    e.Handled = true;
                    return;
                }
            var curProfile = (ExportFilter)DataContext;
            var newProfile = new ExportFilter();
            // The new profile starts as a copy of the current profile's settings and only its name
            // differs.
            DalteRen.InterfaceTools.CloneForType(curProfile, newProfile);
            newProfile.SettingsName = profileName;
            // The new profile is added to the bound collection, rebound and selected, which makes
            // it the DataContext and the only Active profile before it is sent to the server.
            var profiles = (ICollection<ExportFilter>)edtComboBoxProfiles.ItemsSource;
            profiles.Add(newProfile);
            edtComboBoxProfiles.ItemsSource = null;
            edtComboBoxProfiles.ItemsSource = profiles;
            edtComboBoxProfiles.SelectedItem = newProfile;
            CurrentServer.Server.AddExportFilter(newProfile);
        }

        private void RemoveProfileExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            ExportFilter filter = (ExportFilter)DataContext;
            var profiles = ((ICollection<ExportFilter>)edtComboBoxProfiles.ItemsSource);
            // An empty list has nothing to remove, so the server is not called.
            if (profiles.Count < 1)
            {
                e.Handled = true;
                return;
            }
            // Removal is by name on the server and by reference in the local list; selection then
            // moves to the first remaining profile, if any.
            CurrentServer.Server.RemoveExportFilter(filter.SettingsName);
            profiles.Remove(filter);
            edtComboBoxProfiles.ItemsSource = null;
            edtComboBoxProfiles.ItemsSource = profiles;
            edtComboBoxProfiles.SelectedItem = profiles.FirstOrDefault();
            e.Handled = true;
        }

        /// <summary>
        /// Builds one mixed list with groups first and then employees, by filtering the global
        /// stores by the IDs in the filter. IDs not found in the stores are left out, and a null
        /// filter gives null, which empties the list box.
        /// </summary>
        private List<object> GetGroupsEmployees(ExportFilter filter)
        {
            if (filter == null)
                return null;
            var result = new List<object>();
            var currEmpls = VMTools.Default.AllEmployees;
            var grStore = VMTools.Default.Groups;
             result.AddRange(grStore.Where(gr=>filter.GroupIDs.Contains(gr.Group.AutoID)).Select(gr=>gr.Group));
            result.AddRange(currEmpls.Where(em => filter.EmployeeIDs.Contains(em.Employee.AutoID)).Select(em => em.Employee));
            return result;
        }

        private IEnumerable<EmployeeData> GetSelectedEmployees()
        {
            List<EmployeeData> result = new List<EmployeeData>();
            // Returns an empty sequence if the list box does not exist yet.
            if (lstEmployees ==  null )
                return Enumerable.Empty<EmployeeData>();
            
            foreach (var item in lstEmployees.SelectedItems)
            {
                if (item is EmployeeData emp)
                    result.Add(emp);
            }
            return result;
        }

        private IEnumerable<GroupData> GetSelectedGroups()
        {
            List<GroupData> result = new List<GroupData>();
            if (lstEmployees == null)
                return Enumerable.Empty<GroupData>();

            foreach (var item in lstEmployees.SelectedItems)
            {
                if (item is GroupData gp)
                    result.Add(gp);
            }
            return result;
        }

        /// <summary>
        /// data must not be null. An empty list receives a default profile, and the caller's list
        /// is changed. The profile shown first is the first one marked Active.
        /// </summary>
        public NodeExportWindow(UINode node ,List<ExportFilter> data , NodeExportInterface.INodeExport client)
        {
            _node = node;
            _client = client;
            InitializeComponent();
            if (!data.Any())
            {
                // Default profile: HTML generated and opened, no employee or group restrictions,
                // and the stylesheet last used for a node export.
                var newFilter = new ExportFilter();
                newFilter.SettingsName = global::NodeExportClient.Strings.DefaultSettingsName;
                newFilter.OpenHTMLFile = true;
                newFilter.GenerateHTMLFile = true;
                newFilter.EmployeeIDs = new List<int>();
                newFilter.GroupIDs = new List<int>();
                newFilter.Active = true;
                newFilter.XSLFilePath = AppSettings.Instance.LastNodeExportXslPath;
                data.Add(newFilter);
            }
            edtComboBoxProfiles.ItemsSource = data;
            // data is non-empty at this point, so First() cannot fail; this guarantees that some
            // profile is Active and can be selected.
            if (!data.Any(x => x.Active))
            {
                data.First().Active = true;
            }
            edtComboBoxProfiles.SelectedItem = data.FirstOrDefault(x => x.Active);
            rdBtnNode.IsEnabled = (node != null);
            // Does nothing if no DataContext has been set by then.
            initSettings();
        }

        /// <summary>
        /// Requires an ExportFilter as DataContext; without one it returns at once.
        /// </summary>
        private void initSettings()
        {
            if (DataContext == null)
                return;
            ExportFilter vm = (ExportFilter)DataContext;
            var currEmpls = VMTools.Default.ActiveEmployees;
            this.lstEmployees.ItemsSource = GetGroupsEmployees(vm);
            if (string.IsNullOrEmpty(vm.OutputFilePath))
                vm.OutputFilePath = GetOutPutFilePath(vm);
            string XtenPath = vm.XSLFilePath;
            if (!string.IsNullOrEmpty(XtenPath))
            {
                // A relative stylesheet name is resolved against the default XSL folder if that
                // file exists; Path.Combine returns an absolute second argument unchanged, so
                // absolute paths stay as they are.
                string fullPath = Path.Combine(SharedConst.DEFAULT_XSLPATH, XtenPath);
                if (File.Exists(fullPath))
                    vm.XSLFilePath = fullPath;
            }
            // Setting DataContext to null and back forces every binding to re-read the filter,
            // whose properties were changed directly above.
            var saveDataContext = this.DataContext;
            this.DataContext = null;
            this.DataContext = saveDataContext;
            // A profile stored for all nodes checks the all-nodes radio button.
            if (vm.NodeId == -1)
                rdBtnAllNodes.IsChecked = true;

            // A stored preset period restores the day count text and recomputes the date pickers
            // from the preset.
            if (vm.LastMonth || vm.LastNDays || vm.LastWeek || vm.ThisMonth)
            {
                txtBoxLastDays.Text = vm.LastNDaysVal.ToString();
                rdBtnPeriodSpan_Checked(this, null);
            }
            // The prepared-only option is shown only with the TwoStepDeduction licence; otherwise
            // it is hidden and forced off so a stored value cannot apply.
            if (VMTools.Licence.TwoStepDeduction)
                chkOnlyPrepared.Visibility = Visibility.Visible;
            else
            {
                chkOnlyPrepared.Visibility = Visibility.Collapsed;
                vm.PreparedNodesOnly = false;
            }
        }

        private void chkBoxHTMLGen_Checked(object sender, RoutedEventArgs e)
        {
            // The option to open the HTML file is enabled only while HTML generation is checked;
            // the null checks cover the handler firing before the named control is created.
            if (((System.Windows.Controls.CheckBox)sender).IsChecked.GetValueOrDefault())
            {
                if (chkBoxHTMLOpen != null)
                {
                    chkBoxHTMLOpen.IsEnabled = true;
                }
            }
            else
            {
                if (chkBoxHTMLOpen != null)
                {
                    chkBoxHTMLOpen.IsEnabled = false;
                }
            }
        }

        private void edtComboBoxProfiles_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (edtComboBoxProfiles.SelectedItem == null)
                return;
            DataContext = edtComboBoxProfiles.SelectedItem;
            ExportFilter filter = (ExportFilter)DataContext;
            // A profile tied to a node is retargeted to this window's node, which becomes -1 (all
            // nodes) when the window has no node; a profile already set to all nodes keeps -1.
            if (filter.NodeId != -1)
                filter.NodeId = NodeId;
            initSettings();
            // Exactly the selected profile is marked Active; the constructor selects the first
            // Active profile.
            foreach (ExportFilter ft in (IList<ExportFilter>)edtComboBoxProfiles.ItemsSource)
                ft.Active = ft == edtComboBoxProfiles.SelectedItem;
            // Recomputes the dates for the newly selected profile's period preset.
            rdBtnPeriodSpan_Checked(null, new RoutedEventArgs());
            e.Handled = true;
        }

        private void rdBtnNode_Checked(object sender, RoutedEventArgs e)
        {
            ExportFilter filter = (ExportFilter)DataContext;
            if (filter == null)
                return;
            // One handler serves both radio buttons; only the button that is now checked changes
            // NodeId.
            if (sender == rdBtnNode)
                if (rdBtnNode.IsChecked == true)
                    filter.NodeId = NodeId;
            if (sender == rdBtnAllNodes)
                if (rdBtnAllNodes.IsChecked == true)
                    filter.NodeId = -1;
        }

        private void rdBtnPeriodSpan_Checked(object sender, RoutedEventArgs e)
        {
            ExportFilter filter = (ExportFilter)DataContext;
            if (filter == null)
                return;
            // DirtyFlag1 stays true while the pickers are set in code, so
            // radDatePicker_ManipulationCompleted does not clear the preset radio buttons in
            // response.
            DirtyFlag1 = true;
            DateTime now = VMTools.CurrentDateTime;
            if (filter.LastMonth)
            {
                //First Day if Last Month
                DateTime v = now.AddMonths(-1);
                // Example: on the 15th of March, v is in February, so the range runs from February
                // 1 to March 1 minus one day, the last day of February.
                radDatePckrFrom.SelectedDate = new DateTime(v.Year, v.Month, 1);
                radDatePckrUntil.SelectedDate = new DateTime(v.Year, v.Month, 1).AddMonths(1).AddDays(-1d);
                filter.LastMonth = true;
            }
            else if (filter.LastWeek)
            {
                // DayOfWeek is Sunday=0, so it is shifted to count days since Monday; this lands on
                // Monday of the previous week. Example: Wednesday the 10th is 2 days past Monday,
                // giving 10-2-7 = the 1st, a Monday; until is the 7th, a Sunday. On a Sunday it
                // goes back 13 days to the Monday of the previous week.
                DateTime v = now.AddDays(-(((int)now.DayOfWeek + 6) % 7) - 7);
                radDatePckrFrom.SelectedDate = v;
                radDatePckrUntil.SelectedDate = v.AddDays(6);
                filter.LastWeek = true;
            }
            else if (filter.LastNDays)
            {
                // With 7 days, the range runs from the current time minus 7 days to the current
                // time, including time of day.
                int days = VMTools.IntSaveParse(txtBoxLastDays.Text);
                radDatePckrFrom.SelectedDate = now.AddDays(-days);
                radDatePckrUntil.SelectedDate = now;
                filter.LastNDays = true;
            }
            else if (filter.ThisMonth)
            {
                // From the first of the current month up to now.
                radDatePckrFrom.SelectedDate = new DateTime(now.Year, now.Month, 1);
                radDatePckrUntil.SelectedDate = now;
                filter.ThisMonth = true;
            }

            // A generated output name is rebuilt to reflect the new dates.
            ReCalcOutputFilePath();
            DirtyFlag1 = false;
        }

        private void PerformExport(ExportFilter currentFilter)
        {
            try
            {
                    // This runs on a pool thread, so the busy indicator must be set through the
                    // Dispatcher on the UI thread.
                    this.Dispatcher.Invoke(new Func<bool>(() => this.busyIndicator.IsBusy = true));
                // The server produces the export data; the output path is then passed through
                // UITools.AppendExportDirectory before the file is written.
                ExportResult result = _client.XMLExport(currentFilter);
                currentFilter.OutputFilePath = UITools.AppendExportDirectory(currentFilter.OutputFilePath );
                XMLExport.createXMLFile(currentFilter, result);
                // The HTML file shares the XML file's name with a changed extension, for example
                // report.xml becomes report.html.
                if (currentFilter.OpenHTMLFile && currentFilter.GenerateHTMLFile)
                    Process.Start(Path.ChangeExtension(currentFilter.OutputFilePath, "html"));

            }
            catch (Exception ex)
            {
                // The error is shown on the UI thread; the finally block still runs afterwards.
                this.Dispatcher.Invoke(new Func<MessageBoxResult>(() => MessageBox.Show(VMTools.GetExceptionDisplay(ex), CommonStrings.Strings.Caption_ActionFailed, MessageBoxButton.OK, MessageBoxImage.Error)));
                return;
            }
            finally
            {
                // Runs after success and failure alike: the busy indicator is cleared and the
                // window closes.
                this.Dispatcher.Invoke(new System.Action(() =>
                {
                    this.busyIndicator.IsBusy = false;
                    Close();
                }));
            }

        }

        /// <summary>
        /// A bare file name with no directory part is placed in the configured export folder, which
        /// is created if missing; "out.xml" becomes ExportPath\out.xml, while a path with a
        /// directory is returned unchanged.
        /// </summary>
        private string AppendDirectory(string fileName)
        {
            if (Path.GetDirectoryName(fileName) == string.Empty)
            {
                if (!Directory.Exists(AppSettings.Instance.ExportPath))
                    Directory.CreateDirectory(AppSettings.Instance.ExportPath);
                return Path.Combine(AppSettings.Instance.ExportPath, fileName);
            }
            else
                return fileName;
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            ExportFilter vm = (ExportFilter)DataContext;
            string fileName = vm.OutputFilePath;
            if (string.IsNullOrWhiteSpace(fileName))
            {
                MessageBox.Show(CommonStrings.Strings.Error_FilenameRequired, CommonStrings.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                e.Handled = true;
                return;
            }
            if (vm.GenerateHTMLFile)
            {
                if (!File.Exists(vm.XSLFilePath))
                {
                    MessageBox.Show(CommonStrings.Strings.Error_XSLMissing, CommonStrings.Strings.Error, MessageBoxButton.OK, MessageBoxImage.Error);
                    e.Handled = true;
                    return;
                }
                else
                {
                    if (!CheckStylesheet(vm.XSLFilePath))
                    {
                        e.Handled = true;
                        return;
                    }
                    else
                    {
                        // A stylesheet that passed the checks becomes the default for new
                        // profiles.
                        AppSettings.Instance.LastNodeExportXslPath = vm.XSLFilePath;
                    }
                }
            }
            fileName = AppendDirectory(fileName);
            if (File.Exists(fileName))
            {
                if (MessageBox.Show(CommonStrings.Strings.Phrase_FileAlreadyExists, CommonStrings.Strings.Header_FileAlreadyExists, MessageBoxButton.YesNo, MessageBoxImage.Warning)==MessageBoxResult.No)
                {
                    e.Handled = true;
                    return;
                }
            }
            // Only the date part of the current time is stored as the export date.
            vm.ExportDate = VMTools.CurrentDateTime.Date;
            vm.Active = true;
            busyIndicator.IsBusy = true;
            // The export runs off the UI thread, and the window stays open behind the busy
            // indicator until PerformExport closes it.
            System.Threading.Tasks.Task.Run(() => PerformExport(vm));
            // The default-named profile is saved automatically by executing the SaveProfile
            // command with this window as its target.
            if (vm.SettingsName == Strings.DefaultSettingsName)
                NodeExportWindow.SaveProfile.Execute(null, this);

        }

        private void chkBoxUsePeriodChanged(object sender, RoutedEventArgs e)
        {
            // The date pickers are editable only while a period is in use; the output name is then
            // recomputed.
            if (chkBoxUsePeriod.IsChecked.GetValueOrDefault(false))
            {
                radDatePckrFrom.IsEnabled = true;
                radDatePckrUntil.IsEnabled = true;
            }
            else
            {
                radDatePckrFrom.IsEnabled = false;
                radDatePckrUntil.IsEnabled = false;
            }
            ReCalcOutputFilePath();
        }

        /// <summary>
        /// True while rdBtnPeriodSpan_Checked is setting the date pickers in code.
        /// </summary>
        private bool DirtyFlag1 = false;
        /// <summary>
        /// A manual date change no longer matches any preset, so all preset period radio buttons
        /// are cleared.
        /// </summary>
        private void radDatePicker_ManipulationCompleted(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (DirtyFlag1)
                return;
            rdBtnLastMonth.IsChecked = false;
            rdBtnLastNDays.IsChecked = false;
            rdBtnLastWeek.IsChecked = false;
            rdBtnThisMonth.IsChecked = false;
            ReCalcOutputFilePath();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// With a period, the name is "XMLExport_" plus the start date as yyyyMMdd, followed by "-"
        /// and the end date when the two fall on different days. Without a period, today's date is
        /// used. The name is written into the filter and returned, and with UsePeriod set both
        /// dates must have values or .Value throws.
        /// </summary>
        public string GetOutPutFilePath(ExportFilter filter)
        {
            if (filter.UsePeriod)
            {
                string period;
                if (filter.SessionsFrom.Value.Date == filter.SessionsUntil.Value.Date)
                    period = "XMLExport_" + filter.SessionsFrom.Value.ToString("yyyyMMdd") + ".xml";
                else
                    period = "XMLExport_" + filter.SessionsFrom.Value.ToString("yyyyMMdd") + "-" +
                             filter.SessionsUntil.Value.ToString("yyyyMMdd") + ".xml";
                filter.OutputFilePath = period;
            }
            else
                filter.OutputFilePath = "XMLExport_" + DateTime.Now.ToString("yyyyMMdd") + ".xml";
            return filter.OutputFilePath;
        }

        public void ReCalcOutputFilePath()
        {
            ExportFilter filter = (ExportFilter)DataContext;
            if (filter == null)
                return;
            // Only generated names starting with "XMLExport_" are replaced, so a name the user
            // chose survives changes to the dates or period settings.
            if (filter.OutputFilePath.StartsWith("XMLExport_"))
                txtBoxTargetFilePath.Text = GetOutPutFilePath(filter);
        }
    }
}
