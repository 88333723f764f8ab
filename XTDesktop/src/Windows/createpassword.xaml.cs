/*
 * Asks for a new password twice and hands it back through a ref parameter once both entries match.
 * The two Show methods differ only in whether the description label is visible.
 */
namespace XTDesktop.Windows {
    using System.Windows;

    public partial class CreatePassword : Window {
        /// <summary>
        /// Set only when the entries match; otherwise it keeps its previous value, which is null on
        /// a new window, and callers receive that.
        /// </summary>
        private string pwT;

        public CreatePassword() {
            InitializeComponent();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e) {
            Close();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e) {
            // The comparison is exact and case-sensitive; on a mismatch the dialog stays open for
            // another try.
            if (!edtPassword1.Password.Equals(edtPassword2.Password)) {
                MessageBox.Show(CommonStrings.Strings.Phrase_PasswordsDoNotMatch);
                return;
            }
            pwT = edtPassword1.Password;
            Close();
        }

        public void ShowDialog(ref string pw) {
            lblDescription.Visibility = Visibility.Visible;
            base.ShowDialog();
            pw = pwT;
        }

        public void ShowForAdmin(ref string pw) {
            lblDescription.Visibility = Visibility.Hidden;
            base.ShowDialog();
            pw = pwT;
        }
    }
}
