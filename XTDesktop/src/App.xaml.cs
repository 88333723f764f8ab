/*
 * Runs the WPF application's lifetime. At startup it checks whether another instance is running,
 * and a second start given a projektxt: link with -openpath forwards the decoded path over a named
 * pipe and quits. Otherwise startup starts the pipe server, loads persisted settings and any
 * unsaved session, checks the backend for a required update and initializes the server connection.
 * Application_Exit stops the pipe server, saves or deletes the unsaved session, and writes the
 * current version and settings back. The dispatcher, AppDomain and task-scheduler exception
 * handlers share a set of message-box helpers, and several paths end the process with exit code
 * -1.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Configuration;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization;
using System.Security;
using System.ServiceModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Persistence.Services;
using XTClient.Common;
using XTClient.Common.Persistence;
using DalteRen.DataContracts;
using XTViewModel;
using XtUi.Common;

namespace XTDesktop
{
    /// <summary>
    ///     Logique d'interaction pour App.xaml
    /// </summary>
    public partial class App : Application
    {
        public App()
        {
            // Umleiten des Assembly-Ladevorgangs, wenn eine Assembly benötigt wird. 
            DalteRen.FunctionsAssemblyResolver.RedirectAssemblies();

            // These Telerik switches are static and process-wide, so every Telerik control created
            // later runs without automation peers and touch handling.
            Telerik.Windows.Automation.Peers.AutomationManager.AutomationMode =
                Telerik.Windows.Automation.Peers.AutomationMode.Disabled;
            Telerik.Windows.Input.Touch.TouchManager.IsTouchEnabled = false;

            // InitializeComponent comes after the assembly redirection above, so the redirection
            // is already in effect while App.xaml loads.
            InitializeComponent();
        }


        /// <summary>
        /// Kept in a static field for the whole run so the named mutex stays open. A later start
        /// then opens the existing mutex and gets createdNew as false.
        /// </summary>
        private static Mutex _mutexXT;

        /// <summary>
        /// Set by HandleUpdateRequired once Shutdown(42) has been requested, so Application_Startup
        /// returns before initializing the server.
        /// </summary>
        private bool _updateShutdownRequested;

        // Set when this start only handed its link to the running instance. Nothing was loaded,
        // so Application_Exit must not save or delete anything.
        private bool _handedToRunningInstance;


        /// <summary>
        /// The first process creates the mutex and releases ownership at once, but it keeps the
        /// handle in _mutexXT, so the name stays registered. Any start made while it runs gets
        /// createdNew false. Detection therefore rests on the mutex existing, not on who owns it.
        /// </summary>
        private static bool IsSingleInstance()
        {
            _mutexXT = new Mutex(true, "ProjektXT5Mutex", out var createdNew);
            if (createdNew)
            {
                _mutexXT.ReleaseMutex();
            }

            return createdNew;
        }

        /// <summary>
        /// Runs in a fixed order: culture, instance and link check, pipe server, settings and
        /// persistence loading, exception hooks, proxy credentials, session restore, update check,
        /// server init. A handed-off link or a required update returns early.
        /// </summary>
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Overriding the default of FrameworkElement.LanguageProperty makes every element
            // format values with the OS culture instead of WPF's built-in en-US.
            FrameworkElement.LanguageProperty.OverrideMetadata(
                typeof(FrameworkElement),
                new FrameworkPropertyMetadata(
                    XmlLanguage.GetLanguage(CultureInfo.CurrentCulture.IetfLanguageTag)
                )
            );

            try
            {
                // The instance check runs before the argument check, so the mutex is taken even
                // when no link is passed.
                var isFirstInstance = IsSingleInstance();
                var cmdArgs = Environment.GetCommandLineArgs();
                // Expects arguments like [exe, -openpath, projektxt:...]. Element 0 is the
                // executable path, so at least three entries are needed. The switch and the scheme
                // are compared case-insensitively through ToLower.
                if (cmdArgs.Count() >= 3 && cmdArgs[1].ToLower() == "-openpath")
                {
                    var path = cmdArgs[2];
                    if (path.ToLower().StartsWith("projektxt:"))
                    {
                        // Relative paths now resolve against the executable's folder, whichever
                        // directory the process was started from.
                        Directory.SetCurrentDirectory(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location));
                        if (!isFirstInstance)
                        {
                            // For example, projektxt:C%3A%5Cdata is cut to C%3A%5Cdata and
                            // URL-decoded to C:\data. UrlDecode also turns '+' into a space.
                            path = path.Substring("projektxt:".Length);
                            path = WebUtility.UrlDecode(path);
                            // Only a second instance sends the path. The first instance with a
                            // link falls through and starts normally.
                            NamedPipeHelper.SendPathToServer(path);
                            _handedToRunningInstance = true;
                            // Shutdown only requests the end of the application, so the return is
                            // needed to skip the rest of startup.
                            Shutdown();
                            return;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Parameter haben keine Rolle gespielt, Anwendung normal starten
            }

            try
            {
                // If the pipe server fails to start, the error is ignored and the application runs
                // without a pipe server.
                NamedPipeHelper.StartPipeServer();
            }
            catch (Exception)
            {
                // Keiner weiß wie Prozesse abgespaltet werden.
            }

            // mySemVer is the running four-part assembly version that is sent to the backend's
            // update check. An empty LastVersion setting parses as 0.0.0.0.
            var mySemVer = Assembly.GetEntryAssembly().GetName().Version;
            var lastSemVer = Version.Parse(string.IsNullOrWhiteSpace(XTDesktop.Properties.Settings.Default.LastVersion) ? "0.0.0.0" : XTDesktop.Properties.Settings.Default.LastVersion);

            // Registered before the persisted state is loaded below.
            ServiceProvider.RegisterPersistenceProvider<ICustomPropertyProvider>(typeof(RadGridView),
                new XtUi.Common.Persistence.GridViewCustomPropertyProvider());

            ClientModuleManager.Instance.Init(string.Empty);

            XTDesktop.Properties.Settings.Default.Reload();
            XtUi.Common.Persistence.PersistenceHelper.Instance.LoadFromIso();

            AppSettings.Load();

            // Both handlers show a message for the exception. For kinds they do not recognise,
            // they then exit with -1.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
            TaskScheduler.UnobservedTaskException += TaskScheduler_UnobservedTaskException;

            XTViewModel.VMTools.Default.UserID = -1;

            //Naughty, but sometimes required when no DNS is available, but the cache might have some addresses
            var proxySettings = WebRequest.DefaultWebProxy;
            // Default network credentials are set first. They are replaced below only when
            // RequestProxyCredentials is true.
            proxySettings.Credentials = CredentialCache.DefaultNetworkCredentials;

            // Ungespeicherte Sitzung aus dem Persistenzspeicher wiederherstellen
            var stream = XtUi.Common.Persistence.PersistenceHelper.Instance.GetStream("UnstoredSession");
            // A stream of zero or one byte counts as no saved session. A stream that fails to
            // deserialize is dropped silently and the session stays null, so a corrupt entry does
            // not stop startup. Application_Exit later overwrites or deletes the entry.
            if (stream != null && stream.Length > 1)
            {
                var serializer = new DataContractSerializer(typeof(SessionData));
                SessionData sessionData = null;
                try
                {
                    sessionData = (SessionData)serializer.ReadObject(stream);
                }
                catch (SerializationException)
                {
                }

                if (sessionData != null)
                {
                    XTViewModel.VMTools.Default.UnstoredSession = new UISession(sessionData);
                }
            }

            // The null check comes first because the key may be absent. The comparison ignores
            // case, so "True" also prompts the user for proxy credentials.
            if (ConfigurationManager.AppSettings["RequestProxyCredentials"] != null && ConfigurationManager.AppSettings["RequestProxyCredentials"].ToLower() == "true")
            {
                var credential = XtUi.Common.UITools.RequestCredentials("proxy");
                proxySettings.Credentials = credential;
            }

            // Sends the running version string, e.g. 1.2.3.4. Only updateRequired interrupts
            // startup.
            if (CurrentBackend.CurrentServer.Instance().Server.GetUpdateState(mySemVer.ToString()).State == UpdateState.updateRequired)
            {
                HandleUpdateRequired();
                // If the user declines the update, the flag stays false and startup continues.
                if (_updateShutdownRequested)
                {
                    return;
                }
            }

            try
            {
                // Only ApplicationException is caught here, so any other exception from Init
                // propagates out of the startup handler.
                CurrentBackend.CurrentServer.Instance().Server.Init();
            }
            catch (ApplicationException ex)
            {
                HandleApplicationException(ex);
                // Environment.Exit ends the process at once, so Application_Exit does not run and
                // nothing is saved.
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Both branches request shutdown with exit code 42 and set _updateShutdownRequested, and
        /// the Yes branch first shows the update dialog. Answering No leaves the flag false and
        /// returns without shutting down.
        /// </summary>
        private void HandleUpdateRequired()
        {
            if (XtUi.Common.UITools.ClientUpdateEnabled())
            {
                var result = MessageBox.Show(CommonStrings.Strings.Phrase_UpdateRequired + Environment.NewLine + CommonStrings.Strings.Phrase_PerformUpdateQuestion, CommonStrings.Strings.Header_Request, MessageBoxButton.YesNo);
                if (result == MessageBoxResult.Yes)
                {
                    var updateDlg = new Windows.UpdateDialog();
                    updateDlg.ShowForRequiredUpdate();
                    _updateShutdownRequested = true;
                    Shutdown(42);
                }
            }
            else
            {
                MessageBox.Show(CommonStrings.Strings.Phrase_UpdateRequired, CommonStrings.Strings.Error, MessageBoxButton.OK);
                _updateShutdownRequested = true;
                Shutdown(42);
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            if (_handedToRunningInstance)
                return;
            // Modules are de-initialized and the pipe is stopped before any state is written.
            // SaveToIso runs last, after the session stream has been saved or deleted.
            ClientModuleManager.Instance.DeInit();
            try
            {
                NamedPipeHelper.EndPipeServer();
            }
            catch (Exception)
            {
                // Keiner weiß wie Prozesse abgespaltet werden.
            }

            // When no session is pending, the stored stream is deleted so that the next start
            // restores nothing.
            if (XTViewModel.VMTools.Default.UnstoredSession != null)
            {
                var serializer = new DataContractSerializer(typeof(SessionData));
                var stream = new MemoryStream();
                serializer.WriteObject(stream, XTViewModel.VMTools.Default.UnstoredSession.Session);

                XtUi.Common.Persistence.PersistenceHelper.Instance.SaveStream("UnstoredSession", stream);
            }
            else
            {
                XtUi.Common.Persistence.PersistenceHelper.Instance.DeleteStream("UnstoredSession");
            }

            var semver = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            // Records the version that last ran. The next start reads it back into lastSemVer.
            XTDesktop.Properties.Settings.Default.LastVersion = semver.ToString();

            XTDesktop.Properties.Settings.Default.Save();

            AppSettings.Save();

            XtUi.Common.Persistence.PersistenceHelper.Instance.SaveToIso();
        }


        /// <summary>
        /// Only the first inner exception of the aggregate is examined. An ApplicationException or
        /// FaultException&lt;ExceptionDetail&gt; there gets its specific message without ending the
        /// process. Anything else shows the whole aggregate and exits with -1.
        /// </summary>
        private void TaskScheduler_UnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            if (e.Exception.InnerExceptions.Count > 0)
            {
                if (e.Exception.InnerExceptions[0] is ApplicationException)
                {
                    HandleApplicationException(e.Exception.InnerExceptions[0]);
                    return;
                }
                if (e.Exception.InnerExceptions[0] is FaultException<ExceptionDetail>)
                {
                    HandleFaultException(e.Exception.InnerExceptions[0] as FaultException<ExceptionDetail>);
                    return;
                }
            }

            MessageBox.Show(CommonStrings.Strings.Error_UnhandledException + e.Exception, CommonStrings.Strings.Error);
            Environment.Exit(-1);
        }

        /// <summary>
        /// Works like the task handler, but on a single exception object. The two known kinds get a
        /// specific message, and anything else shows its full text and exits with -1.
        /// </summary>
        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            if (e.ExceptionObject is ApplicationException)
            {
                HandleApplicationException(e.ExceptionObject as Exception);
                return;
            }

            if (e.ExceptionObject is FaultException<ExceptionDetail>)
            {
                HandleFaultException(e.ExceptionObject as FaultException<ExceptionDetail>);
                return;
            }

            MessageBox.Show(CommonStrings.Strings.Error_UnhandledException + e.ExceptionObject, CommonStrings.Strings.Error);
            Environment.Exit(-1);
        }

        /// <summary>
        ///     Zeigt eine dezent ausgearbeitete Meldung auf. Für Applikationsfehler
        /// </summary>
        /// <param name="ex">Die ApplicationException</param>
        private static void HandleApplicationException(Exception ex)
        {
            MessageBox.Show(CommonStrings.Strings.Error_ApplicationException + Environment.NewLine + ex.Message, CommonStrings.Strings.Error);
        }

        /// <summary>
        /// Dispatches on the server-side type name in ExceptionDetail.Type, which must match the
        /// full name exactly. For example, Type System.Security.SecurityException gets the
        /// access-error prefix. Unknown types show the whole fault but, unlike HandleException, do
        /// not exit.
        /// </summary>
        private static void HandleFaultException(FaultException<ExceptionDetail> faultEx)
        {
            if (faultEx.Detail.Type == "System.ApplicationException")
            {
                MessageBox.Show(CommonStrings.Strings.Error_ApplicationException + Environment.NewLine + faultEx.Detail.Message, CommonStrings.Strings.Error);
                return;
            }
            if (faultEx.Detail.Type == "System.ComponentModel.DataAnnotations.ValidationException")
            {
                MessageBox.Show(CommonStrings.Strings.Caption_ValidationError + Environment.NewLine + faultEx.Detail.Message, CommonStrings.Strings.Error);
                return;
            }
            if (faultEx.Detail.Type == "System.Security.SecurityException")
            {
                MessageBox.Show(CommonStrings.Strings.Error_Access + Environment.NewLine + faultEx.Detail.Message, CommonStrings.Strings.Error);
                return;
            }
            MessageBox.Show(CommonStrings.Strings.Error_UnhandledException + faultEx, CommonStrings.Strings.Error);
        }

        /// <summary>
        /// The checks run in order, so any ApplicationException subclass takes the first branch.
        /// SecurityAccessDeniedException is matched alongside SecurityException. Unrecognized
        /// exceptions end the process with -1.
        /// </summary>
        public static void HandleException(Exception ex)
        {
            if (ex is ApplicationException)
            {
                HandleApplicationException(ex);
                return;
            }

            if (ex is ValidationException)
            {
                MessageBox.Show(CommonStrings.Strings.Caption_ValidationError + Environment.NewLine + ex.Message, CommonStrings.Strings.Error);
                return;
            }

            if (ex is SecurityException || ex is System.ServiceModel.Security.SecurityAccessDeniedException)
            {
                MessageBox.Show(CommonStrings.Strings.Error_Access + Environment.NewLine + ex.Message, CommonStrings.Strings.Error);
                return;
            }

            if (ex is FaultException<ExceptionDetail>)
            {
                HandleFaultException(ex as FaultException<ExceptionDetail>);
                return;
            }

            MessageBox.Show(CommonStrings.Strings.Error_UnhandledException + ex, CommonStrings.Strings.Error);
            Environment.Exit(-1);
        }

        /// <summary>
        /// Every path except a fault carrying an ApplicationException ends the process with -1
        /// after its message. This happens even when HandleException has already shown a message
        /// for a recognized kind.
        /// </summary>
        private void Application_DispatcherUnhandledException(
            object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var faultEx = e.Exception as FaultException<ExceptionDetail>;
            if (faultEx != null)
            {
                if (faultEx.Detail.Type == "System.ApplicationException")
                {
                    MessageBox.Show(CommonStrings.Strings.Error_ApplicationException + Environment.NewLine + e.Exception.Message, CommonStrings.Strings.Error);
                    e.Handled = true;
                    return;
                }
            }

            // A CommunicationException is looked for on the exception itself and one level down. A
            // fault is itself a CommunicationException, so the faultEx == null test keeps faults
            // out of the server-unreachable message.
            var comEx = e.Exception as CommunicationException;
            if (comEx == null)
            {
                comEx = e.Exception.InnerException as CommunicationException;
            }

            if (comEx != null && faultEx == null)
            {
                // The configured host address is the only argument passed to string.Format for the
                // unreachable-server message.
                string srvAdr = ConfigurationManager.AppSettings["HostBaseAdress"];
                MessageBox.Show(string.Format(CommonStrings.Strings.Error_ServerUnreachable, srvAdr) + Environment.NewLine + comEx.Message, CommonStrings.Strings.Error);
            }
            else
            {
                HandleException(e.Exception);
            }

            e.Handled = true;
            Environment.Exit(-1);
        }

        private void Application_Deactivated(object sender, EventArgs e)
        {
        }

        private void Application_Activated(object sender, EventArgs e)
        {
        }

        #region setlanguage

        /// <summary>
        /// Win32 SetThreadUILanguage takes a 16-bit language identifier, so the LCID is cast to
        /// ushort before the call.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Kernel32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern ushort SetThreadUILanguage(ushort _languageId);

        /// <summary>
        /// Expects a culture name such as de-DE, and GetCultureInfo throws CultureNotFoundException
        /// for unknown names. UI and formatting culture are both set on the calling thread, and the
        /// native thread UI language is set too. For threads created later, only the default UI
        /// culture is set, so their formatting culture stays unchanged.
        /// </summary>
        public static void SetLanguage(string uiLanguage)
        {
            Thread.CurrentThread.CurrentUICulture = CultureInfo.GetCultureInfo(uiLanguage);
            Thread.CurrentThread.CurrentCulture = CultureInfo.GetCultureInfo(uiLanguage);

            SetThreadUILanguage((ushort)Thread.CurrentThread.CurrentUICulture.LCID);

            //Save for new objects
            CultureInfo.DefaultThreadCurrentUICulture = CultureInfo.GetCultureInfo(uiLanguage);
        }

        #endregion
    }
}
