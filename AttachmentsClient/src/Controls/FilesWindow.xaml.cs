/*
 * Modal dialog for a UIAttachmentInfo. Show is used for adding: it infers the file type first and
 * hides the delete-file checkbox. ShowEdit shows that checkbox and returns its state through
 * deleteFile. The FileDialog command lets the user choose a path, writes it into the path box and
 * infers the file type again; OK and Cancel set DialogResult and close.
 */
using System.Windows;
using System.Windows.Input;
using Microsoft.Win32;
using Telerik.Windows.Controls;
using AttachmentsViewModel.ViewModel;

namespace AttachmentsClient.Controls
{
    /// <summary>
    /// Interaction logic for AttachmentAddWindow.xaml
    /// </summary>
    public partial class AttachmentAddWindow : Window
    {
        public static RoutedCommand FileDialog = new RoutedCommand();
        /// <summary>
        /// Set by Show or ShowEdit, so FileDialogExecuted relies on one of them having run first.
        /// </summary>
        private UIAttachmentInfo _data;

        private void FileDialogExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SaveFileDialog saveFileDialog = new SaveFileDialog();

            bool? result = saveFileDialog.ShowDialog();
            if (result == true)
            {
                string path = saveFileDialog.FileName;
                // The chosen path goes into the text box rather than straight into _data;
                // DeductFileType then runs on _data.
                txtBoxFilePath.Text = path;
                _data.DeductFileType();
            }

            e.Handled = true;

        }

        public AttachmentAddWindow()
        {
            InitializeComponent();
        }

        internal void CloseWindow()
        {
            Close();
        }

        internal bool Show(ref UIAttachmentInfo data)
        {
            data.DeductFileType();
            DataContext = _data = data;
            chkDeleteFile.Visibility = Visibility.Collapsed;
            // True only after OK; closing the window any other way leaves DialogResult false or
            // null.
            return ShowDialog() == true;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }

        internal bool ShowEdit(ref UIAttachmentInfo data, ref bool deleteFile)
        {
            DataContext =_data= data;
            chkDeleteFile.Visibility = Visibility.Visible;

            var result = ShowDialog() == true;
            // deleteFile is assigned whenever the dialog closes, whether through OK or Cancel, so
            // callers should check the returned result first.
            deleteFile = chkDeleteFile.IsChecked == true;
            return result;
        }
    }
}
