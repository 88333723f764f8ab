/*
 * Hosts the attachments control in its own window for either an employee or a session: each Load
 * method hands the object to the control with SetReference and builds the window title from it. On
 * load the window restores its saved layout from a stream keyed "AttachmentsWindow", then lets the
 * control restore its own state. On closing, the control saves its state and the window position
 * is stored under the same key.
 */
using DalteRen.DataContracts;
using XTViewModel;

using Common = XtUi.Common;

namespace AttachmentsClient.Controls
{
    /// <summary>
    /// Логика взаимодействия для AttachmentWindow.xaml
    /// </summary>
    public partial class AttachmentWindow
    {
        /// <summary>
        /// Static, so one persistence manager is shared by every instance of this window.
        /// </summary>
        protected static Telerik.Windows.Persistence.PersistenceManager _persistManager = new Telerik.Windows.Persistence.PersistenceManager();

        public AttachmentWindow()
        {
            InitializeComponent();
        }

        public void LoadEmployee(EmployeeData employee)
        {
            controlAttachments.SetReference(employee);
            Title = AttachmentStrings.Strings.Header_Attachments + " " + employee.DisplayName;
        }

        public void LoadSession(UISession session)
        {
            // Read-only when the session gives a non-empty reason it cannot be edited, or when the
            // user lacks supervisor access; if session or its inner Session is null, only the
            // supervisor check decides.
            controlAttachments.IsReadOnly = !string.IsNullOrEmpty(session?.Session?.CannotEditReason) || ! XTViewModel.VMTools.Default.Columns.GlobalAccess.HasSupervisorAccess;
            controlAttachments.SetReference(session);
            Title = AttachmentStrings.Strings.Header_Attachments + " " + CommonStrings.Strings.Header_Session + " " + session.Description;
        }

        #region Window events

        private void Window_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The title set by LoadEmployee or LoadSession is kept here and put back after the
            // persisted properties are loaded.
            var title = Title;

            _persistManager.Load(this, Common.Persistence.PersistenceHelper.Instance.GetStream("AttachmentsWindow"));

            Common.UITools.EnsureWindowVisible(this);

            Title = title;

            controlAttachments.LoadPersist();
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            controlAttachments.SavePersist();
            Common.Persistence.PersistenceHelper.Instance.SaveWindowPosition("AttachmentsWindow", this);
        }

        #endregion

        #region Window Owner

        private void Window_Activated(object sender, System.EventArgs e)
        {
            // on the first activation show the window on the taskbar
            ShowInTaskbar = true;
        }
        #endregion
    }
}
