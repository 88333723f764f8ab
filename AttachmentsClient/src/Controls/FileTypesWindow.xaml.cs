/*
 * Shows the attachment types from VMAttTools.Default.AttachmentTypes in a grid and edits them
 * through routed commands. Create and edit open FileTypeEditWindow with a handler that runs the
 * matching UI command, rebinds the grid and returns true; if the command throws, the exception is
 * reported and the handler returns false, so the dialog stays open. Delete asks for confirmation
 * first. Init must be called to fill the grid, and changing the selection copies the chosen type's
 * memo into the memo box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using AttachmentsInterface.DataContracts;
using AttachmentsViewModel;
using AttachmentsViewModel.VMCommand;
using AttachmentsViewModel.ViewModel;
using XTDesktop;
using XTViewModel;

namespace AttachmentsClient.Controls
{
    /// <summary>
    /// Логика взаимодействия для FileTypesWindow.xaml
    /// </summary>
    public partial class FileTypesWindow
    {
        /// <summary>
        /// These static commands are bound to the handlers below by the window's markup.
        /// </summary>
        public static RoutedCommand FileTypeCreateCommand = new RoutedCommand();
        public static RoutedCommand FileTypeEditCommand = new RoutedCommand();
        public static RoutedCommand FileTypeDeleteCommand = new RoutedCommand();
        public static RoutedCommand RefreshCommand = new RoutedCommand();

        #region command handlers

        private void FileTypeCreateCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Creating a type is always allowed, whether or not anything is selected.
            e.CanExecute = true;
        }

        private void FileTypeCreateExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            FileTypeEditWindow dlg = new FileTypeEditWindow();
            dlg.Owner = this;
            dlg.StartCreate(new UIAttachmentType(), (fileType) =>
            {
                try
                {
                    UIApplication.ExecuteCommand(new AttachmentTypeCreateCommandUI(fileType));

                    // Clearing ItemsSource first makes the grid rebind even when the same
                    // collection instance is assigned again.
                    grdAttachmentTypes.ItemsSource = null;
                    grdAttachmentTypes.ItemsSource = VMAttTools.Default.AttachmentTypes;

                    return true;
                }
                catch (Exception ex)
                {
                    // The exception is reported here and the handler falls through to return
                    // false.
                    XTDesktop.App.HandleException(ex);
                }

                return false;
            });
            e.Handled = true;
        }

        private void FileTypeEditCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Edit and delete are enabled only while a UIAttachmentType is selected; the null
            // check also covers the grid not existing yet.
            e.CanExecute = grdAttachmentTypes?.SelectedItem is UIAttachmentType;
        }

        private void FileTypeEditExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(grdAttachmentTypes?.SelectedItem is UIAttachmentType data))
                return;

            FileTypeEditWindow dlg = new FileTypeEditWindow
            {
                Owner = this
            };
            // The selected instance is edited in place, so a cancelled dialog reloads the types.
            dlg.StartCreate(data, (fileType) =>
            {
                try
                {
                    UIApplication.ExecuteCommand(new AttachmentTypeEditCommandUI(fileType));

                    grdAttachmentTypes.ItemsSource = null;
                    grdAttachmentTypes.ItemsSource = VMAttTools.Default.AttachmentTypes;

                    return true;
                }
                catch (Exception ex)
                {
                    XTDesktop.App.HandleException(ex);
                }

                return false;
            });
            // DialogResult is not true when the dialog was closed without a successful OK,
            // including after a failed save, so the types are fetched again and the grid rebound.
            if (dlg.DialogResult != true)
            {
                VMAttTools.Default.Refresh();
                grdAttachmentTypes.ItemsSource = null;
                grdAttachmentTypes.ItemsSource = VMAttTools.Default.AttachmentTypes;
            }
            e.Handled = true;
        }

        private void FileTypeDeleteCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = grdAttachmentTypes?.SelectedItem is UIAttachmentType;
        }

        private void FileTypeDeleteExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!(grdAttachmentTypes?.SelectedItem is UIAttachmentType data))
                return;

            // Nothing happens unless the user answers Yes; the caption names the type being
            // deleted.
            if (MessageBox.Show(CommonStrings.Strings.Phrase_DeleteObject, AttachmentStrings.Strings.Caption_FileType + @" " + data.Title, MessageBoxButton.YesNo) ==
                    MessageBoxResult.Yes)
            {
                try
                {
                    // Deletion sends only the type's AutoID rather than the whole object.
                    UIApplication.ExecuteCommand(new AttachmentTypeDeleteCommandUI(data.AutoID));

                    grdAttachmentTypes.ItemsSource = null;
                    grdAttachmentTypes.ItemsSource = VMAttTools.Default.AttachmentTypes;
                }
                catch (Exception ex)
                {
                    XTDesktop.App.HandleException(ex);
                }
            }
        }

        private void RefreshCommandExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            // Unlike the create and edit handlers, which only rebind, this reloads the types
            // before rebinding.
            VMAttTools.Default.Refresh();
            grdAttachmentTypes.ItemsSource = null;
            grdAttachmentTypes.ItemsSource = VMAttTools.Default.AttachmentTypes;
        }
        #endregion

        public FileTypesWindow()
        {
            InitializeComponent();
        }

        internal void CloseWindow()
        {
            Close();
        }

        /// <summary>
        /// Fills the grid for the first time.
        /// </summary>
        internal void Init()
        {
            grdAttachmentTypes.ItemsSource = VMAttTools.Default.AttachmentTypes;
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // on the first activation show the window on the taskbar
            ShowInTaskbar = true;
        }

        private void grdAttachmentTypes_SelectionChanged(object sender, Telerik.Windows.Controls.SelectionChangeEventArgs e)
        {
            // The memo is cleared first, so if the selection is not a UIAttachmentType (for
            // example, nothing is selected) the box stays empty.
            edtMemo.Text = string.Empty;
            if (grdAttachmentTypes.SelectedItem is UIAttachmentType data)
            {
                edtMemo.Text = data.Memo;
            }
        }
    }
}
