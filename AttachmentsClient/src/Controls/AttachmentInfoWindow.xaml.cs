using System.Collections.Generic;
using System.Linq;
using System.Windows;
using AttachmentsViewModel.ViewModel;

namespace AttachmentsClient.Controls
{
    /// <summary>
    /// Lists the versions of an attachment, newest first.
    /// </summary>
    public partial class AttachmentInfoWindow : Window
    {
        public AttachmentInfoWindow()
        {
            InitializeComponent();
        }

        public void Show(IEnumerable<UIAttachmentInfo> versions)
        {
            // Sorted into a list once, so the grid shows the highest VersionNr first.
            grdVersions.ItemsSource = versions.OrderByDescending(v => v.VersionNr).ToList();
            // Owned by the main window so the modal dialog stays above it; ShowDialog blocks until
            // it is closed.
            Owner = Application.Current.MainWindow;
            ShowDialog();
        }
    }
}
