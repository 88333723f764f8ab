/*
 * Modal dialog that edits a UIAttachmentType held as its DataContext. StartCreate stores the
 * object and an OK handler, then blocks in ShowDialog. The suffix commands either prompt for a new
 * suffix or take the selected list entry, and change the bound object directly. OK validates first
 * and keeps the dialog open on errors; after that, the handler decides whether the dialog closes
 * with DialogResult true.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Input;
using AttachmentsViewModel.ViewModel;
using XTViewModel;
using XtUi.Common;

namespace AttachmentsClient.Controls
{
    /// <summary>
    /// Логика взаимодействия для FileTypeEditWindow.xaml
    /// </summary>
    public partial class FileTypeEditWindow
    {
        /// <summary>
        /// Returns true to accept the edit and close the dialog; false keeps it open.
        /// </summary>
        private Func<UIAttachmentType, bool> _okHandler;
        public static RoutedCommand commandAddSuffix = new RoutedCommand();

        private void AddSuffixExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            // The prompt starts empty and gives an empty string when cancelled; that value is
            // still passed to AddSuffix.
            string suffix = Microsoft.VisualBasic.Interaction.InputBox(AttachmentStrings.Strings.Phrase_EnterSuffix, CommonStrings.Strings.Header_Request, @"");
            (DataContext as UIAttachmentType)?.AddSuffix(suffix);
        }

        public static RoutedCommand commandRemoveSuffix = new RoutedCommand();

        private void RemoveSuffixExecuted(object sender, ExecutedRoutedEventArgs args)
        {
            string suffix = lstSuffixes.SelectedItem as string;
            if (!string.IsNullOrEmpty(suffix))
                (DataContext as UIAttachmentType)?.RemoveSuffix(suffix);
        }

        public FileTypeEditWindow()
        {
            InitializeComponent();
        }

        public void StartCreate(UIAttachmentType fileType, Func<UIAttachmentType, bool> okHandler)
        {
            DataContext = fileType;
            _okHandler = okHandler;
            // Blocks until the dialog closes, so the caller can read DialogResult immediately
            // afterwards.
            ShowDialog();
        }

        private void btnOK_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!(DataContext is UIAttachmentType data))
                return;
            if (!VMTools.TryValidate(data, out var results))
            {
                UITools.DisplayValidationResults(results, typeof(UIAttachmentType));
                return;
            }

            // With no handler set, a valid object is accepted and the dialog closes.
            if (_okHandler?.Invoke(data) ?? true)
            {
                DialogResult = true;
                Close();
            }
        }
    }
}
