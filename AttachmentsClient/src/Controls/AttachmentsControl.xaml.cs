/*
 * A WPF control that lists the attachments of one owner (a package node, an employee or a session)
 * in a Telerik grid and offers routed commands to add, download, open, delete, version, check out
 * and finish editing them. SetReference must be called first: it stores the owner and loads the
 * grid, and the `_dataType` it sets decides which owner later commands use. Each Executed handler
 * reads the selected row, uses AttachmentHelper for local file work and AttachmentAddWindow for
 * user input, and runs a command object through UIApplication.ExecuteCommand on a background task.
 * It then calls Reload to fetch the list again from the attachments server. The CanExecute
 * handlers combine CanEditData, IsReadOnly and the checkout state of the selected row.
 */
using Telerik.Windows.Controls;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AttachmentsViewModel;
using AttachmentsViewModel.ViewModel;
using AttachmentsViewModel.VMCommand;
using AttachmentsInterface.DataContracts;
using AttachmentsClient.Helper;
using AttachmentsClient.DragDropBehavior;
using DalteRen.DataContracts;
using DalteRen.Enums;
using XTViewModel;
using XTViewModel.VMCommand;
namespace AttachmentsClient.Controls
{
    public partial class AttachmentsControl : UserControl
    {
        /// <summary>
        /// Static, so every instance of the control shares one PersistenceManager, and LoadPersist
        /// and SavePersist all use the same stream key, giving one saved grid layout for all
        /// instances.
        /// </summary>
        protected static Telerik.Windows.Persistence.PersistenceManager _persistManager = new Telerik.Windows.Persistence.PersistenceManager();
        /// <summary>
        /// Each static command has a matching CanExecute and Executed handler in this class; row
        /// activation also raises CommandOpenAttachment on the grid.
        /// </summary>
        public static RoutedCommand CommandAddAttachment = new RoutedCommand();
        public static RoutedCommand CommandDownloadAttachment = new RoutedCommand();
        public static RoutedCommand CommandOpenAttachment = new RoutedCommand();
        public static RoutedCommand CommandDeleteAttachment = new RoutedCommand();
        public static RoutedCommand CommandNewVersion = new RoutedCommand();
        public static RoutedCommand CommandCancelEdit = new RoutedCommand();
        public static RoutedCommand CommandFinishEdit = new RoutedCommand();
        public static RoutedCommand CommandAttachmentInfo = new RoutedCommand();
        public static RoutedCommand CommandCheckout = new RoutedCommand();
        /// <summary>
        /// Set only by the Load methods, so it has a meaning only after SetReference has loaded an
        /// owner; it picks which of the three owner fields the commands read.
        /// </summary>
        private DataType _dataType;
        /// <summary>
        /// Only the owner field that matches `_dataType` is read; the other two may stay null.
        /// </summary>
        private UINode _node;
        private EmployeeData _employee;
        private UISession _session;

        private void AddAttachmentCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Adding needs only edit rights on the current owner; no row has to be selected.
            args.CanExecute = CanEditData();
        }

        private async void AddAttachmentExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            args.Handled = true;

            // A new attachment starts as version 1 and newest; DataID is filled from the owner
            // just below.
            var newAttachment = new UIAttachmentInfo()
            {
                DataType = _dataType,
                VersionNr = 1,
                IsNewest = true
            };

            // The owner id comes from the field that matches `_dataType`; for any other value
            // DataID keeps its default.
            switch (_dataType)
            {
                case DataType.Package:
                    newAttachment.DataID = _node.Package.AutoID;
                    break;
                case DataType.Employee:
                    newAttachment.DataID = _employee.AutoID;
                    break;
                case DataType.Session:
                    newAttachment.DataID = _session.Session.AutoID;
                    break;
                default:
                    break;
            }

            byte[] data = null;

            // The helper gets the new record and a ref buffer for the file bytes; a false result
            // ends the command before any window or server call.
            if (!AttachmentHelper.UploadAttachment(newAttachment, ref data, false))
            {
                return;
            }

            var win = new AttachmentAddWindow();
            win.Owner = Application.Current.MainWindow;

            // The record is passed by ref, so the command below is built from whatever the window
            // leaves in it.
            if (win.Show(ref newAttachment))
            {

                var cmdAdd = new AttachmentAddCommandUI(newAttachment, data);
                // The server command runs on the thread pool; execution resumes on the UI thread,
                // where Reload rebuilds the grid.
                await Task.Run(() => { UIApplication.ExecuteCommand(cmdAdd); });

                Reload();
            }
        }

        private void DownloadAttachmentCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Download and open need only a selected attachment row, not edit rights.
            args.CanExecute = grdAttachments?.SelectedItem is UIAttachmentInfo;
        }

        private async void DownloadAttachmentExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            var att = grdAttachments?.SelectedItem as UIAttachmentInfo;

            if (att == null)
            {
                return;
            }

            await AttachmentHelper.DownloadAttachment(att);

            args.Handled = true;
        }

        private void OpenAttachmentCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = grdAttachments?.SelectedItem is UIAttachmentInfo;
        }

        private async void OpenAttachmentExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            var att = grdAttachments?.SelectedItem as UIAttachmentInfo;

            if (att == null)
            {
                return;
            }

            await AttachmentHelper.OpenAttachment(att);

            args.Handled = true;
        }

        private void DeleteAttachmentCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            // Deleting needs edit rights on the owner as well as a selected row.
            args.CanExecute = CanEditData() && grdAttachments?.SelectedItem is UIAttachmentInfo;
        }

        private async void DeleteAttachmentExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            var att = grdAttachments?.SelectedItem as UIAttachmentInfo;

            // The prompt puts the file name on its own line under the phrase; only a Yes answer
            // deletes.
            if (
                MessageBox.Show(
                    CommonStrings.Strings.Phrase_DeleteObject + ":" + Environment.NewLine + att.FileName,
                    CommonStrings.Strings.Header_ObjectDelete,
                    MessageBoxButton.YesNo
                ) == MessageBoxResult.Yes)
            {
                var cmd = new AttachmentDeleteCommandUI(att.AutoID);
                await Task.Run(() => { UIApplication.ExecuteCommand(cmd); });

                Reload();
            }
        }

        private void NewVersionCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            var att = grdAttachments?.SelectedItem as UIAttachmentInfo;

            // Allowed when the row is not checked out (ID 0) or is checked out by the current
            // user; a row checked out by user 12 blocks user 7.
            args.CanExecute = att != null && CanEditData() &&
                (att.CheckoutEmployeeID == 0 || att.CheckoutEmployeeID == VMTools.Default.UserID);
        }

        private async void NewVersionExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            var attachment = grdAttachments?.SelectedItem as UIAttachmentInfo;

            byte[] data = null;

            bool ok = AttachmentHelper.UploadAttachment(attachment, ref data, false);

            // Marked handled before the early return, so the command counts as handled even when
            // the upload step is aborted.
            args.Handled = true;

            if (!ok)
            {
                return;
            }

            // The version number and file name are changed on the selected grid item itself before
            // the window is shown; a cancelled window calls Reload, which replaces the items and
            // drops these edits.
            attachment.VersionNr += 1;
            attachment.IsNewest = true;
            attachment.FileName = Path.GetFileName(attachment.LocalFilePath);

            var win = new AttachmentAddWindow();
            win.Owner = Application.Current.MainWindow;

            // ShowEdit reports through deleteFile whether the local file should be removed once
            // the new version is stored.
            bool deleteFile = false;
            if (win.ShowEdit(ref attachment, ref deleteFile))
            { 
                var cmdAdd = new NewVersionCommandUI(attachment, data);
                await Task.Run(() => { UIApplication.ExecuteCommand(cmdAdd); });

                Reload();

                // The local file is removed only after the server command ran and the grid was
                // reloaded.
                if (deleteFile)
                {
                    AttachmentHelper.DeleteFile(attachment.LocalFilePath);
                }
            }
            else
            {
                Reload();
            }
        }

        private void CancelEditCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            var att = grdAttachments?.SelectedItem as UIAttachmentInfo;

            // Allowed for the user's own checkout, or for a checkout by anyone else when the user
            // has supervisor access; a row checked out by user 12 is enabled for supervisor 7, but
            // a row with ID 0 is not.
            args.CanExecute = att != null &&
                (
                    att.CheckoutEmployeeID == VMTools.Default.UserID ||
                    (att.CheckoutEmployeeID != 0 && VMTools.Default.Columns.GlobalAccess.HasSupervisorAccess)
                );
        }

        private async void CancelEditExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            var att = grdAttachments?.SelectedItem as UIAttachmentInfo;

            if (att == null)
            {
                return;
            }

            // The true flag asks the checkout command to release the checkout; CheckoutExecuted
            // sends the same command with false to take it.
            var cmd = new AttachmentCheckoutCommandUI(att.AutoID, true);
            await Task.Run(() => { UIApplication.ExecuteCommand(cmd); });
            Reload();

            args.Handled = true;
        }

        private void FinishEditCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            var att = grdAttachments?.SelectedItem as UIAttachmentInfo;

            // Unlike cancel edit, only the user holding the checkout may finish, with no
            // supervisor exception, and only when the control is not read-only.
            args.CanExecute = att != null && att.CheckoutEmployeeID == VMTools.Default.UserID &&
                              !IsReadOnly;
        }

        private async void FinishEditExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            var uiAttachment = grdAttachments?.SelectedItem as UIAttachmentInfo;

            if (uiAttachment == null)
            {
                return;
            }

            byte[] data = null;

            // Unlike add and new version, the helper is called with true here.
            bool ok = AttachmentHelper.UploadAttachment(uiAttachment, ref data, true);

            args.Handled = true;

            if (!ok)
            {
                return;
            }

            // Same in-place edit as for a new version: 3 becomes 4 on the selected item, and a
            // cancelled window calls Reload to drop it.
            uiAttachment.VersionNr += 1;
            uiAttachment.IsNewest = true;

            var win = new AttachmentAddWindow();
            win.Owner = Application.Current.MainWindow;

            bool deleteFile = false;
            if (win.ShowEdit(ref uiAttachment, ref deleteFile))
            {
                // The new version is stored first and the checkout is released after it; if the
                // window is cancelled, neither runs and the checkout stays in place.
                var cmdNewVersion = new NewVersionCommandUI(uiAttachment, data);
                await Task.Run(() => { UIApplication.ExecuteCommand(cmdNewVersion); });

                var cmdUndoCheckout = new AttachmentCheckoutCommandUI(uiAttachment.AutoID, true);
                await Task.Run(() => { UIApplication.ExecuteCommand(cmdUndoCheckout); });

                if (deleteFile)
                {
                    AttachmentHelper.DeleteFile(uiAttachment.LocalFilePath);
                }

                // Here the file is deleted before Reload, the opposite order from
                // NewVersionExecuted.
                Reload();
            }
            else
            {
                Reload();
            }
        }

        private void AttachmentInfoCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            args.CanExecute = grdAttachments?.SelectedItem is UIAttachmentInfo;
        }

        private void AttachmentInfoExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            var att = grdAttachments?.SelectedItem as UIAttachmentInfo;

            // The version list is fetched on the UI thread, and each returned version is wrapped
            // by GetForData for the info window.
            var versions = AttachmentsCurrentServer.Instance().Server.GetVersions(att.AutoID);

            var win = new AttachmentInfoWindow();
            win.Show(versions.Select(v => UIAttachmentInfo.GetForData(v)));
        }

        private void CheckoutCanExecute(object sender, CanExecuteRoutedEventArgs args)
        {
            var att = grdAttachments?.SelectedItem as UIAttachmentInfo;

            // Checking out needs edit rights and a row that no one has checked out (ID 0).
            args.CanExecute = att != null && CanEditData() && att.CheckoutEmployeeID == 0;
        }


        private async void CheckoutExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            var info = grdAttachments?.SelectedItem as UIAttachmentInfo;
            if (info == null)
            {
                return;
            }

            // The file is first downloaded read-only; the checkout is recorded on the server only
            // if that download reports success.
            bool success = await AttachmentHelper.DownloadAttachment(info, readOnly: true);

            if (success)
            {
                var cmd = new AttachmentCheckoutCommandUI(info.AutoID, false);
                await Task.Run(() => { UIApplication.ExecuteCommand(cmd); });

                Reload();
            }

            args.Handled = true;
        }

        /// <summary>
        /// IsReadOnly overrides everything else. The null-conditional chains make missing node,
        /// list or session data count as no rights. Employee rights come from the global staff
        /// columns, not from the employee shown.
        /// </summary>
        private bool CanEditData()
        {
            if (IsReadOnly)
            {
                return false;
            }

            switch (_dataType)
            {
                case DataType.Package:
                    return _node.ListData?.AccessPackage?.HasEditAccess == true;

                case DataType.Employee:
                    return VMTools.Default.Columns.StaffColumns.HasEditAccess;

                case DataType.Session:
                    return _session?.XTNode?.ListData?.CanAddSession == true;

                default:
                    return false;
            }
        }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// Dispatches on `_dataType`, so a reload always refreshes the owner that was loaded last.
        /// </summary>
        private void Reload()
        {
            if (_dataType == DataType.Package) LoadNodeData();
            if (_dataType == DataType.Employee) LoadEmployeeData();
            if (_dataType == DataType.Session) LoadSessionData();
        }

        /// <summary>
        /// Each Load method sets `_dataType` itself, so the latest load decides which owner later
        /// commands act on.
        /// </summary>
        private void LoadNodeData()
        {
            _dataType = DataType.Package;

            // Includes parent attachments when chkWithParents is checked; this call runs on the UI
            // thread, unlike the one in chkWithParents_Click.
            var attachments = AttachmentsCurrentServer.Instance().Server.GetNodeAttachmentInfos(_node.Package.AutoID, chkWithParents.IsChecked == true);
            var attachmentsConv = attachments.Select(info => UIAttachmentInfo.GetForData(info));

            // The Select is lazy, so GetForData builds new row objects each time the sequence is
            // enumerated, including in the duplicate check of HandleFileDrop.
            grdAttachments.ItemsSource = null;
            grdAttachments.ItemsSource = attachmentsConv;
        }

        private void LoadEmployeeData()
        {
            _dataType = DataType.Employee;
            // Employee attachments ignore chkWithParents, which is hidden for this owner.
            var attachments = AttachmentsCurrentServer.Instance().Server.GetEmployeeAttachmentInfos(_employee.AutoID);
            var attachmentsConv = attachments.Select(info => UIAttachmentInfo.GetForData(info));

            grdAttachments.ItemsSource = null;
            grdAttachments.ItemsSource = attachmentsConv;
        }

        private void LoadSessionData()
        {
            _dataType = DataType.Session;
            var attachments =
                AttachmentsCurrentServer.Instance().Server.GetSessionAttachmentInfos(_session.Session.AutoID);
            var attachmentsConv = attachments.Select(info => UIAttachmentInfo.GetForData(info));

            grdAttachments.ItemsSource = null;
            grdAttachments.ItemsSource = attachmentsConv;
        }

        public void SetReference(object reference)
        {
            // Hidden first, so it is visible only when the reference turns out to be a node.
            chkWithParents.Visibility = Visibility.Collapsed;

            // Three separate type checks; a reference of none of the three types leaves the owner
            // fields, `_dataType` and the grid as they were.
            if (reference is UINode)
            {
                _node = reference as UINode;
                LoadNodeData();

                chkWithParents.Visibility = Visibility.Visible; // Parents checkbox allowed to show only if it is known that there exists a node in this tab
            }
            if (reference is EmployeeData)
            {
                _employee = reference as EmployeeData;
                LoadEmployeeData();
                chkWithParents.Visibility = Visibility.Collapsed;
            }
            if (reference is UISession)
            {
                _session = reference as UISession;
                LoadSessionData();
                chkWithParents.Visibility = Visibility.Collapsed;
            }

            // Links the drag-drop behavior attached to the grid back to this control after the
            // grid is filled.
            grdAttachmentsDragDropBehavior.GetAttachedBehavior(grdAttachments).AssociatedControl = this;
        }

        public AttachmentsControl()
        {
            InitializeComponent();
        }

        public void LoadPersist()
        {
            // Restores the grid layout from the stream stored under "AttachmentListGrid", the same
            // key that SavePersist writes.
            _persistManager.Load(grdAttachments, XtUi.Common.Persistence.PersistenceHelper.Instance.GetStream("AttachmentListGrid"));
        }

        public void SavePersist()
        {
            XtUi.Common.Persistence.PersistenceHelper.Instance.SaveStream("AttachmentListGrid", _persistManager.Save(grdAttachments));
        }

        public async void HandleFileDrop(string[] files)
        {
            
            // An empty drop or missing edit rights ends here; of several dropped files, only the
            // first is used.
            if (!files.Any() || !CanEditData())
            {
                return;
            }

            var newAttachment = new UIAttachmentInfo()
            {
                DataType = _dataType,
                VersionNr = 1,
                IsNewest = true,
                FileName = Path.GetFileName(files[0]),
                LocalFilePath = files[0] 
            };

            var attachments = grdAttachments.ItemsSource as IEnumerable<UIAttachmentInfo>;

            // A dropped path equal to the temp folder joined with an existing row's file name is
            // ignored; if "plan.pdf" is listed, dropping the temp folder's plan.pdf does nothing.
            if (attachments != null && attachments.Any(attInfo =>
                Path.Combine(Path.GetTempPath(), attInfo.FileName) == files[0]))
            {
                return;
            }

            switch (_dataType)
            {
                case DataType.Package:
                    newAttachment.DataID = _node.Package.AutoID;
                    break;
                case DataType.Employee:
                    newAttachment.DataID = _employee.AutoID;
                    break;
                case DataType.Session:
                    newAttachment.DataID = _session.Session.AutoID;
                    break;
                default:
                    break;
            }

            byte[] data = null;

            
            // I/O and access errors end the drop silently; any other exception propagates out of
            // the async void method.
            try
            {
                data = File.ReadAllBytes(newAttachment.LocalFilePath);
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
            {
                return;
            }
            // Size, uploader and UTC storage time are filled from the bytes just read, before the
            // window shows the record.
            newAttachment.FileSize = data.Length;
            newAttachment.EmployeeID = VMTools.Default.UserID;
            newAttachment.StorageTime = DateTime.UtcNow;

            var win = new AttachmentAddWindow();
            win.Owner = Application.Current.MainWindow;

            if (win.Show(ref newAttachment))
            {
                var cmdAdd = new AttachmentAddCommandUI(newAttachment, data);
                await Task.Run(() => { UIApplication.ExecuteCommand(cmdAdd); });

                Reload();
            }
        }

        /// <summary>
        /// The checkbox state is read into a local on the UI thread, because the query lambda runs
        /// on a pool thread and must not touch the control.
        /// </summary>
        private async void chkWithParents_Click(object sender, RoutedEventArgs e)
        {
            // Has effect only after a node owner was set; for an employee or session nothing
            // happens.
            if (_node != null)
            {
                var withParents = chkWithParents.IsChecked == true;
                var attachments = await Task.Run(() => { return AttachmentsCurrentServer.Instance().Server.GetNodeAttachmentInfos(_node.Package.AutoID, withParents); });

                grdAttachments.ItemsSource = null;
                grdAttachments.ItemsSource = attachments.Select(info => UIAttachmentInfo.GetForData(info));
            }
        }

        private void grdAttachments_RowActivated(object sender, Telerik.Windows.Controls.GridView.RowEventArgs e)
        {
            // Activating a row runs the open command with the grid as target, so the same
            // selection check as the command's applies and a row that is not an attachment does
            // nothing.
            if (CommandOpenAttachment.CanExecute(null, grdAttachments))
            {
                CommandOpenAttachment.Execute(null, grdAttachments);
            }
        }
    }
}
