/*
 * Collects the settings for a session-list export and runs it. ShowExport fills one shared view
 * model with defaults and binds it as the DataContext. Two routed commands let the user pick the
 * target XML file and the XSL style file. The OK button checks the inputs and asks before
 * overwriting, then starts PerformExport on a worker thread. PerformExport asks the server for the
 * data, writes one XML file or one file per employee, and closes the window through the
 * dispatcher.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using WorkCalendarClient.Properties;
using WorkCalendarInterface.DataContracts;
using WorkCalendarViewModel;
using WorkCalendarViewModel.ViewModel;
using XTClient.Common.Controls;
using XTClient.Common.Persistence;
using DalteRen.DataContracts;
using XTViewModel;
using XtUi.Common;

namespace WorkCalendarClient.Controls
{
	/// <summary>
	/// Interaktionslogik für SessionList.xaml
	/// </summary>
	public partial class SessionList : Window
	{
		public static RoutedCommand TargetFileDialog = new RoutedCommand();
		public static RoutedCommand StyleFileDialog = new RoutedCommand();
		/// <summary>
		/// The same instance is reused by SetDefault and the dialogs, and PerformExport reads it
		/// from a worker thread.
		/// </summary>
		protected vmSessionList _viewModel = new vmSessionList();

		public SessionList()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Opens in the configured export folder. Only a confirmed choice changes OutputFilePath,
		/// and it raises a change notification so bound controls show the new path.
		/// </summary>
		private void TargetFileDialogExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
			dlg.DefaultExt = ".xml";
			dlg.Filter = "XML documents (.xml)|*.xml";
			dlg.InitialDirectory = AppSettings.Instance.ExportPath;

			bool? result = dlg.ShowDialog(this);
			if (result == true)
			{
				_viewModel.OutputFilePath = dlg.FileName;
				_viewModel.NotifyPropertyChanged(nameof(_viewModel.OutputFilePath));
			}
			e.Handled = true;
		}

		/// <summary>
		/// A name with a directory part is returned unchanged. A bare name such as "list.xml"
		/// becomes ExportPath plus "list.xml", and ExportPath is created first if it does not
		/// exist.
		/// </summary>
		private string AppendDirectory(string fileName)
		{
			if (Path.GetDirectoryName(fileName) == string.Empty)
			{
				if (!Directory.Exists(AppSettings.Instance.ExportPath))
				{
					Directory.CreateDirectory(AppSettings.Instance.ExportPath);
				}

				return Path.Combine(AppSettings.Instance.ExportPath, fileName);
			}
			return fileName;
		}


		private void StyleFileDialogExecuted(object sender, ExecutedRoutedEventArgs e)
		{
			// The shown styleFileDialog always returns false, so Handled ends up false.
			e.Handled = (bool)styleFileDialog(); 
		}

		private bool? styleFileDialog()
		{
			var dlg = new Microsoft.Win32.OpenFileDialog();
			string dir = string.Empty;

			// dir stays empty when there is no DataContext or the current XSL path has no folder,
			// and the dialog then falls back to XslPath.
			if (DataContext != null)
			{
				dir = Path.GetDirectoryName(((SessionListFilter)(vmSessionList)this.DataContext).XslFilePath);

			}
			if (Directory.Exists(dir) && dir != string.Empty)
			{
				dlg.InitialDirectory = dir;
			}
			else
			{
				dlg.InitialDirectory = AppSettings.Instance.XslPath;
			}
			dlg.DefaultExt = ".xsl";
			dlg.Filter = "XSL documents (.xsl)|*.xsl";

			var result = dlg.ShowDialog(this);
			if (result == true)
			{
                // A file is accepted only if some line contains the text "ProjectXTSessionList".
                // Otherwise an error is shown and the dialog opens again, and this repeats until a
                // matching file is chosen or the user cancels.
                if (!File.ReadAllLines(dlg.FileName).Any(l =>
                    l.Contains("ProjectXTSessionList")))
                {
                    MessageBox.Show(CommonStrings.Strings.Error_XSLFileDialogWrongStyle);
                    styleFileDialog();
                }
                else
                {
                    vmSessionList vm = ((vmSessionList) DataContext);
                    string filename = dlg.FileName;

                    vm.XslFilePath = filename;
                    vm.NotifyPropertyChanged(nameof(vm.XslFilePath));
                }
            }
            return false;
		}

		protected void SetDefault(int empID, DateTime showDate)
		{
			// Adds the employee only when the ID is positive and not already selected. Single
			// throws unless exactly one known employee has that ID.
			if (!_viewModel.EmpIDs.Any(e => e == empID) && empID > 0)
			{
				var emp = VMTools.Default.AllEmployees.Single(em => em.Employee.AutoID == empID);
				_viewModel.Employees.Add(emp);
			}

			// Goes back to the first day of showDate's month and then one month further, so the
			// 15th of a month gives the 1st of the previous month.
			_viewModel.PeriodFrom = showDate.AddDays(-showDate.Day + 1).AddMonths(-1);
			_viewModel.XslFilePath = AppSettings.Instance.LastOverviewXslPath;
			if (string.IsNullOrWhiteSpace(_viewModel.XslFilePath))
			{
				_viewModel.XslFilePath = Path.Combine(AppSettings.Instance.XslPath, "Sitzungsliste.xsl");
			}

			// PeriodTo is the last day of the previous month, and DaysInMonth takes care of month
			// lengths and leap years.
			var lastMonth = showDate.AddMonths(-1);
			_viewModel.PeriodTo = new DateTime(
				lastMonth.Year,
				lastMonth.Month,
				DateTime.DaysInMonth(lastMonth.Year, lastMonth.Month));

			// Clearing the DataContext first makes the bindings read every value again, even
			// though the same instance is assigned.
			DataContext = null;
			DataContext = _viewModel;
			_viewModel.SetOutPutFilePath();

			lstGroupsEmployees.Employees = _viewModel.Employees;
            lstGroupsEmployees.Groups = _viewModel.Groups;
        }

		public void ShowExport(int empID, DateTime showDate)
		{
            // The two HTML checkboxes are enabled and the window is shown modeless.
            _viewModel.AllowPeriodFromChange = true;
			SetDefault(empID, showDate);
			chkBoxHTMLGen.IsEnabled = true;
			chkBoxHTMLOpen.IsEnabled = true;
			Show();
		}

		private void PerformExport()
		{
			try
			{
				// This runs on a thread-pool thread, so every UI access goes through
				// Dispatcher.Invoke.
				Dispatcher.Invoke(() => busyIndicator.IsBusy = true);
				SessionListFilter f = new SessionListFilter();
				DalteRen.InterfaceTools.CloneForType<SessionListFilter>(_viewModel, f);

				var entries = WorkCalCurrentServer.Instance().Server.SessionList(f);
				_viewModel.OutputFilePath = XtUi.Common.UITools.AppendExportDirectory(_viewModel.OutputFilePath);

				// A single entry is written to OutputFilePath. With more entries, each file gets
				// the employee login, so "out.xml" with login "abc" becomes "out_abc.xml" in the
				// same folder.
				if (entries.ExportDataEntrys.Count == 1)
				{
					VMTools.createXMLFile(
						_viewModel.OutputFilePath,
						_viewModel.XslFilePath,
						AppSettings.Instance.XslPath,
						_viewModel.GenerateHtmlFile,
						entries.ExportDataEntrys.First().Data);
					if (_viewModel.OpenHtmlFile)
					{
						// The HTML path is the XML path with ".xml" replaced by ".html".
						System.Diagnostics.Process.Start(_viewModel.OutputFilePath.Replace(".xml", ".html"));
					}
				}
				else
				{
					foreach (var entry in entries.ExportDataEntrys)
					{
						var emp = VMTools.Default.AllEmployees.Single(em => em.Employee.AutoID == entry.EmployeeID).Employee;
						string dir = Path.GetDirectoryName(_viewModel.OutputFilePath);
						string fil = Path.GetFileNameWithoutExtension(_viewModel.OutputFilePath);
						string ext = Path.GetExtension(_viewModel.OutputFilePath);
						string session = fil + "_" + emp.Login;
						string path = Path.Combine(dir, session) + ext;

						VMTools.createXMLFile(
							path,
							_viewModel.XslFilePath,
							AppSettings.Instance.XslPath,
							_viewModel.GenerateHtmlFile,
							entry.Data);
						if (_viewModel.OpenHtmlFile && _viewModel.GenerateHtmlFile)
						{
							System.Diagnostics.Process.Start(path.Replace(".xml", ".html"));
						}
					}
				}
			}
			catch (Exception err)
			{
				// Errors are passed to the application handler on the UI thread, and the finally
				// block then clears the busy state and closes the window whether or not the export
				// succeeded.
				Dispatcher.Invoke(() => XTDesktop.App.HandleException(err));
			}
			finally
			{
				Dispatcher.Invoke(() =>
				{
					busyIndicator.IsBusy = false;
					this.Close();
				});
			}
		}

		private void btnCancel_Click(object sender, RoutedEventArgs e)
		{
			this.Close();
		}

		private void btnOk_Click(object sender, RoutedEventArgs e)
		{
			string filename = ((vmSessionList)this.DataContext).OutputFilePath;

			if (string.IsNullOrWhiteSpace(filename))
			{
				MessageBox.Show(
					CommonStrings.Strings.Error_FilenameRequired,
					CommonStrings.Strings.Error,
					MessageBoxButton.OK,
					MessageBoxImage.Hand);
				e.Handled = true;
				return;
			}

			if(_viewModel.GenerateHtmlFile)
			{
				if (!File.Exists(_viewModel.XslFilePath))
				{
					MessageBox.Show(
						CommonStrings.Strings.Error_XSLMissing,
						CommonStrings.Strings.Error,
						MessageBoxButton.OK,
						MessageBoxImage.Hand);
					e.Handled = true;
					return;
				}
				// The XSL path is remembered for the next SetDefault only when HTML is requested
				// and the file exists.
				AppSettings.Instance.LastOverviewXslPath = _viewModel.XslFilePath;
			}

			// A bare name is placed in the export folder so that the overwrite check looks at the
			// file the export will write.
			filename = AppendDirectory(filename);

			if (File.Exists(filename))
			{
				var result = MessageBox.Show(
					CommonStrings.Strings.Phrase_FileAlreadyExists,
					CommonStrings.Strings.Header_FileAlreadyExists,
					MessageBoxButton.YesNo,
					MessageBoxImage.Exclamation); ;

				if (result == MessageBoxResult.No)
				{
					e.Handled = true;
					return;
				}
			}
			// Runs without awaiting. The window stays open with the busy indicator until
			// PerformExport closes it.
			Task.Run(() => PerformExport());
		}
	}
}
