/*
 * Runs a deduction on the server for the filter held by a vmAccounting, and undoes it through the
 * server's last-command undo. Execute copies the view model into an AccountingFilter and calls
 * DeductNode. It writes the returned export data to OutputFilePath, plus an HTML copy when
 * GenerateHtmlFile is set, optionally opens that HTML file and refreshes the view model's nodes.
 * The view model must already hold the final output path when Execute runs.
 */
using AccountingInterface.DataContracts;
using System;
using XTViewModel.VMCommand;
using AccountingInterface.Strings;
using DalteRen;
using XtUi.Common;
using AccountingUI.ViewModel;
using System.Diagnostics;

namespace AccountingUI.VMCommand {
    /// <summary>
    /// Command  for DeductNode-Technology
    /// </summary>
    public class AccountingCommand : UICommand {
        protected vmAccounting _viewModel = null;

        /// <summary>
        /// Holds the server response of the last Execute and stays null until it runs.
        /// </summary>
        public AccountingResult Result;

        public AccountingCommand(vmAccounting viewModel) {
            _viewModel = viewModel;
        }

        /// <summary>
        /// contextHandle is not used here; Execute always talks to CurrentServer.Server.
        /// </summary>
        public bool Execute(int contextHandle = 0) {
            AccountingFilter filter = new AccountingFilter();
            InterfaceTools.CloneForType<AccountingFilter>(_viewModel, filter);
            Result = CurrentServer.Server.DeductNode(filter);
            XtUi.Common.UITools.createXMLFile(_viewModel.OutputFilePath, _viewModel.XslFilePath, _viewModel.GenerateHtmlFile, Result.ExportData);
            // The HTML path replaces every ".xml" in the output path, for example report.xml
            // becomes report.html, and the file is opened only if it exists.
            if(_viewModel.OpenHtmlFile && System.IO.File.Exists(_viewModel.OutputFilePath.Replace(".xml", ".html"))) {
                Process.Start(_viewModel.OutputFilePath.Replace(".xml", ".html"));
            }
            _viewModel.Nodes.ForEach(no => no.RefreshData(true,false));
            return true;
        }

        public short GetActionID() {
            return SharedConst.ACTION_DEDUCT;
        }

        public string GetHeader() {
            return Strings.Header_Accounting;
        }

        public bool Undo(int contextHandle = 0) {
            // Unlike Execute, this picks the server by contextHandle and asks it to undo its last
            // ACTION_DEDUCT command.
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(SharedConst.ACTION_DEDUCT);
            return true;
        }
    }
}
