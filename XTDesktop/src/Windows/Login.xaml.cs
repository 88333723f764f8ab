/*
 * Starts the session: tries a login by the Windows user name and domain first, else waits for a
 * name and password. A successful login stores the user in VMTools, gives the server session to
 * the client modules and replaces this window with the main window.
 */
using System;
using System.Linq;
using System.Windows;
using DalteRen;
using XTViewModel;
using XtUi.Common;

namespace XTDesktop.Windows
{
    /// <summary>
    /// First window (App.xaml StartupUri): logs in, hands the session to the client modules and opens the main window.
    /// </summary>
    public partial class Login : Window
    {
        private static IXT Server => CurrentBackend.CurrentServer.Instance().Server;

        public Login()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            cboLogin.ItemsSource = Server.GetLoginList();
            cboLogin.Text = Environment.UserName;
            // A negative ID means no automatic login, so the user types a password.
            int userID = Server.AutoLogin(Environment.UserName, Environment.UserDomainName);
            if (userID >= 0)
                LoginDone(userID, Environment.UserName);
            else
                edtPassword.Focus();
        }

        private void btnLogin_Click(object sender, RoutedEventArgs e)
        {
            string login = cboLogin.Text;
            string password = edtPassword.Password;
            // A known login without password sets one now, as its first login; an unknown one fails below.
            if (!Server.HasPassword(login) && Server.GetLoginList().Contains(login, StringComparer.OrdinalIgnoreCase))
            {
                // The dialog hands the new password back through ref; a null one ends the attempt
                // without logging in.
                new CreatePassword { Owner = this }.ShowDialog(ref password);
                if (password == null) return;
                Server.SetPassword(login, password);
            }
            // Any negative ID counts as a failed login.
            int userID = Server.Login(login, password);
            if (userID < 0)
            {
                MessageBox.Show(CommonStrings.Strings.Error_LoginFailed, CommonStrings.Strings.Error);
                return;
            }
            LoginDone(userID, login);
        }

        private void LoginDone(int userID, string login)
        {
            // The user is stored before the modules get the session data and the main window is
            // built.
            VMTools.Default.UserID = userID;
            VMTools.Default.UserName = login;
            ClientModuleManager.Instance.SetSessionData(CurrentBackend.CurrentServer.Instance().GetSessionData());
            var main = MainWindow.GetInstance();
            // The main window is shown and made the application's main window before this one
            // closes, so a window stays open.
            Application.Current.MainWindow = main;
            main.Show();
            Close();
        }
    }
}
