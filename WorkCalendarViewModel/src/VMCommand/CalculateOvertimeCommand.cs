/*
 * Asks the backend to calculate hours for a filter filled from the hour overview view model, then
 * writes the returned export data as XML files, optionally with HTML beside them, and opens those
 * HTML files when asked. A single result entry goes to the output path as given. Several entries
 * each get their own file, named by putting the employee login before the extension. After the
 * export the shared employee list is reloaded, and Undo asks the server to revert its last
 * overtime calculation.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using WorkCalendarInterface;
using WorkCalendarInterface.DataContracts;
using WorkCalendarStrings;
using WorkCalendarViewModel.ViewModel;
using DalteRen;
using XTViewModel;
using XTViewModel.VMCommand;

namespace WorkCalendarViewModel.VMCommand
{
    public class CalculateOvertimeCommand : UICommand
    {
        protected vmHourOverview _viewModel;

        protected string _xslDirectory;

        public ExportResult Result;

        public CalculateOvertimeCommand(vmHourOverview vm, string xslDirectory)
        {
            this._viewModel = vm;
            this._xslDirectory = xslDirectory;
        }

        public bool Execute(int contextHandle = 0)
        {
            HoursExportFilter filter = new HoursExportFilter();
            // Fills the filter from the view model; the filter is the only input the server
            // receives.
            InterfaceTools.CloneForType<HoursExportFilter>(_viewModel, filter);
            // Kept in a public field and read below; each Execute overwrites it.
            this.Result = WorkCalCurrentServer.Instance().Server.CalculateHours(filter);

            // Exactly one entry is written to OutputFilePath unchanged. Zero or several entries go
            // through the per-employee loop, which writes nothing for zero.
            if (Result.ExportDataEntrys.Count == 1)
            {
                VMTools.createXMLFile(_viewModel.OutputFilePath,
                                 _viewModel.XslFilePath,
                                 this._xslDirectory,
                                 _viewModel.GenerateHtmlFile,
                                 Result.ExportDataEntrys.First().Data);
                if (_viewModel.OpenHtmlFile)
                {
                    // The HTML name comes from a text replacement, e.g. C:\out\hours.xml becomes
                    // C:\out\hours.html.
                    var htmlFile = _viewModel.OutputFilePath.Replace(".xml", ".html");
                    if (File.Exists(htmlFile))
                    {
                        Process.Start(htmlFile);
                    }
                }
            }
            else
            {
                foreach (var entry in Result.ExportDataEntrys)
                {
                    // Each entry must match exactly one loaded employee by AutoID, because Single
                    // throws when it finds none or several.
                    var emp = VMTools.Default.AllEmployees.Single(em => em.Employee.AutoID == entry.EmployeeID).Employee;
                    var dir = Path.GetDirectoryName(_viewModel.OutputFilePath);
                    var file = Path.GetFileNameWithoutExtension(_viewModel.OutputFilePath);
                    var ext = Path.GetExtension(_viewModel.OutputFilePath);

                    // Example: output C:\out\hours.xml and login abc give C:\out\hours_abc.xml.
                    var filename = file + "_" + emp.Login;

                    var fileAndPath = Path.Combine(dir, filename + ext);

                    VMTools.createXMLFile(fileAndPath,
                                     _viewModel.XslFilePath,
                                     this._xslDirectory,
                                     _viewModel.GenerateHtmlFile,
                                     entry.Data);
                    if (_viewModel.OpenHtmlFile)
                    {
                        // As in the single-file case, the HTML file is opened only if it was
                        // really written.
                        var htmlFile = fileAndPath.Replace(".xml", ".html");
                        if (File.Exists(htmlFile))
                        {
                            Process.Start(htmlFile);
                        }
                    }

                }
            }

            // Reloads the shared employee list so views show the hours the server just calculated.
            XTViewModel.VMTools.Default.RefreshEmployees();

            return true;
        }

        public bool Undo(int contextHandle = 0)
        {
            CurrentBackend.CurrentServer.Instance().Server.UndoLastCommand((short)ActionID.ACTION_CALCOVERTIME);

            return true;
        }

        public string GetHeader()
        {
            return Strings.Caption_CalculateOvertime;
        }
        public short GetActionID()
        {
            return (short)ActionID.ACTION_CALCOVERTIME;
        }
    }
}
