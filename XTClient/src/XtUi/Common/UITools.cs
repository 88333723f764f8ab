/*
 * Static helpers for the WPF client. The selection methods open employee, group and customer
 * dialogs over the lists held by VMTools.Default and return what the user picked.
 * RequestCredentials shows the Windows credential prompt through credui.dll and unpacks its buffer
 * into a NetworkCredential. The menu and toolbar methods find a module command's control by a name
 * built from a fixed prefix plus the command ID, so adding again updates that control in place and
 * removing finds the same control. The remaining helpers resolve export paths, write XML with
 * optional XSL-to-HTML output, search the visual tree and clamp a window to the virtual screen.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Xsl;
using XTClient.Common.Controls;
using XTClient.Common.Persistence;
using DalteRen.DataContracts;
using DalteRen.Modules;
using XTViewModel;
using System.Xml.XPath;
using Telerik.Windows.Controls;
using Telerik.Windows.Data;
using Telerik.Windows.Controls.Navigation;

namespace XtUi.Common
{
    public class UITools
    {
        #region credential dialog

        /// <summary>
        /// Native layout passed to CredUIPromptForWindowsCredentials; sequential layout and
        /// CharSet.Auto marshal the strings at the same character width as the credui functions
        /// below, which are also declared with CharSet.Auto.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct CREDUI_INFO
        {
            public int cbSize;
            public IntPtr hwndParent;
            public string pszMessageText;
            public string pszCaptionText;
            public IntPtr hbmBanner;
        }

        [DllImport("ole32.dll", SetLastError = false)]
        public static extern void CoTaskMemFree(IntPtr ptr);

        /// <summary>
        /// Splits a packed authentication buffer into user name, domain and password; each count is
        /// passed in as that buffer's capacity in characters, and the call returns false if a value
        /// does not fit.
        /// </summary>
        [DllImport("credui.dll", CharSet = CharSet.Auto)]
        private static extern bool CredUnPackAuthenticationBuffer(
            int dwFlags,
            IntPtr pAuthBuffer,
            uint cbAuthBuffer,
            StringBuilder pszUserName,
            ref int pcchMaxUserName,
            StringBuilder pszDomainName,
            ref int pcchMaxDomainame,
            StringBuilder pszPassword,
            ref int pcchMaxPassword
        );

        /// <summary>
        /// Returns 0 when the user confirms; the packed credentials come back in refOutAuthBuffer,
        /// with their size in bytes.
        /// </summary>
        [DllImport("credui.dll", CharSet = CharSet.Auto)]
        private static extern int CredUIPromptForWindowsCredentials(ref CREDUI_INFO notUsedHere,
            int authError,
            ref uint authPackage,
            IntPtr InAuthBuffer,
            uint InAuthBufferSize,
            out IntPtr refOutAuthBuffer,
            out uint refOutAuthBufferSize,
            ref bool fSave,
            int flags);

        #endregion

        #region employee/group selection

        /// <summary>
        /// Shows the employee dialog over the shared employee list and returns its SelectedEmployee
        /// once Show returns.
        /// </summary>
        public static UIEmployee SelectEmployee()
        {
            var dlg = new XTClient.Common.Controls.EmployeeSelect();

            dlg.Show(VMTools.Default.EmployeeList);
            return dlg.SelectedEmployee;
        }

        /// <summary>
        /// Extended selection also passes back the dialog's BequeathEmployees choice through
        /// doBequeath, alongside the selected employees.
        /// </summary>
        public static IEnumerable<UIEmployee> SelectEmployeesExt(out bool doBequeath)
        {
            var dlg = new XTClient.Common.Controls.EmployeeSelect();

            dlg.ShowExtended(VMTools.Default.EmployeeList);
            doBequeath = dlg.BequeathEmployees;
            return dlg.SelectedEmployees;
        }

        public static IEnumerable<UIGroup> SelectGroupsExt(out bool doBequeath)
        {
            var dlg = new XTClient.Common.Controls.GroupSelect();

            dlg.ShowExtended(VMTools.Default.Groups);
            doBequeath = dlg.BequeathGroups;
            return dlg.SelectedGroups;
        }

        public static IEnumerable<UIGroup> SelectGroups()
        {
            var dlg = new XTClient.Common.Controls.GroupSelect();

            dlg.ShowMulti(VMTools.Default.Groups);
            return dlg.SelectedGroups;
        }

        /// <summary>
        /// Null until ClientUpdateEnabled first runs; after that the cached answer is returned
        /// without touching the file system again.
        /// </summary>
        private static bool? _clientUpdateEnabled = null;
        public static bool ClientUpdateEnabled()
        {
            if (!_clientUpdateEnabled.HasValue)
            {
                // Set to true before the check so that any exception while locating the assembly
                // or probing the file leaves updates enabled; only an existing marker file beside
                // the executing assembly turns them off.
                _clientUpdateEnabled = true;
                try
                {
                    if (File.Exists(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "ProjektXTClientUpdateDisabled.set")))
                    {
                        _clientUpdateEnabled = false;
                    }
                }
                catch(Exception)
                {
                }
            }
            return _clientUpdateEnabled.Value;
        }

        public static IEnumerable<UIEmployee> SelectEmployees()
        {
            var dlg = new XTClient.Common.Controls.EmployeeSelect();

            dlg.ShowMulti(VMTools.Default.EmployeeList);
            return dlg.SelectedEmployees;
        }

        /// <summary>
        /// Unlike the other selectors, this one fills the dialog through AssignItemsSource and
        /// shows it modally with ShowDialog before reading SelectedCustomer.
        /// </summary>
        public static CustomerData SelectCustomer()
        {
            var dlg = new XTClient.Common.Controls.CustomerSelect();

            dlg.AssignItemsSource(VMTools.Default.Customers);
            dlg.ShowDialog();
            return dlg.SelectedCustomer;
        }

        public static bool CheckLoginDone()
        {
            // A negative UserID marks the state before login, and zero and above count as logged
            // in; a negative value shows an error box and returns false.
            if (VMTools.Default.UserID < 0)
            {
                MessageBox.Show(CommonStrings.Strings.Error_LoginRequired, CommonStrings.Strings.Error);
                return false;
            }
            return true;
        }

        public static IList<CostCategoryData> CostCategories
        {
            get
            {
                return VMTools.Default.CostCategories;
            }
        }

        #endregion employee/group selection

        public static System.Net.NetworkCredential RequestCredentials(string serverName)
        {
            CREDUI_INFO credui = new CREDUI_INFO();
            credui.pszCaptionText = "Please enter the credentails for " + serverName;
            credui.pszMessageText = "DisplayedMessage";
            // cbSize tells credui which structure it received; Marshal.SizeOf gives the native
            // marshalled size, not the managed one.
            credui.cbSize = Marshal.SizeOf(credui);
            uint authPackage = 0;
            IntPtr outCredBuffer = new IntPtr();
            uint outCredSize;
            bool save = false;
            // Flag 1 asks for the generic credential prompt, so the returned buffer holds a plain
            // user name and password; because authPackage starts at 0 and no input buffer is
            // passed, the dialog opens empty.
            int result = CredUIPromptForWindowsCredentials(
                ref credui,
                0,
                ref authPackage,
                IntPtr.Zero,
                0,
                out outCredBuffer,
                out outCredSize,
                ref save,
                1/*Generic*/);


            // Each buffer holds 100 characters, and the matching max counts are passed by
            // reference; a name or password longer than that makes the unpack call fail, and the
            // method then returns null.
            var usernameBuf = new StringBuilder(100);
            var passwordBuf = new StringBuilder(100);
            var domainBuf = new StringBuilder(100);

            int maxUserName = 100;
            int maxDomain = 100;
            int maxPassword = 100;
            // The && order matters: the buffer is unpacked only when the prompt returned 0, so a
            // cancelled or failed prompt goes straight to returning null.
            if (result == 0 && CredUnPackAuthenticationBuffer(0, outCredBuffer, outCredSize, usernameBuf, ref maxUserName,
                domainBuf, ref maxDomain, passwordBuf, ref maxPassword))
            {
                CoTaskMemFree(outCredBuffer);
                // The domain is unpacked but not copied into the credential; only the user name
                // and password are returned.
                return new System.Net.NetworkCredential()
                {
                    UserName = usernameBuf.ToString(),
                    Password = passwordBuf.ToString()
                };
            }
            else
            {
                return null;
            }
        }

        public static void DisplayValidationResults(IEnumerable<System.ComponentModel.DataAnnotations.ValidationResult> errors, Type objectType)
        {
            // Builds one text from the validation results for the given type through
            // InterfaceTools and shows it in a modal error box.
            MessageBox.Show(DalteRen.InterfaceTools.GetValidationText(errors, objectType), CommonStrings.Strings.Error);
        }

        public static string AppendExportDirectory(string fileName)
        {
            // GetDirectoryName yields an empty string only for a bare file name: "report.xml"
            // becomes the export path joined with "report.xml", while "C:\out\report.xml" is
            // returned unchanged. The export folder is created on demand.
            if (Path.GetDirectoryName(fileName) == string.Empty)
            {
                if (!Directory.Exists(AppSettings.Instance.ExportPath))
                {
                    Directory.CreateDirectory(AppSettings.Instance.ExportPath);
                }
                return Path.Combine(AppSettings.Instance.ExportPath, fileName);
            }
            else
            {
                return fileName;
            }
        }

        [Obsolete("Use method in ViewModel library instead")]
        public static void createXMLFile(string xmlFile, string xslFile, bool generateHtml, byte[] data)
        {
            try
            {
                // The byte array must hold a complete XML document; it is parsed and saved to
                // xmlFile before any transform, so the XML file exists even if the HTML step
                // fails.
                XDocument datSrc = XDocument.Load(new MemoryStream(data));

                datSrc.Save(xmlFile);
                //evtl. den Stylesheet anwenden
                if (generateHtml)
                {
                    XslCompiledTransform xslt = new XslCompiledTransform();
                    // The stylesheet name is resolved against the XslPath setting, and a missing
                    // file raises an ApplicationException carrying the localized not-found
                    // message.
                    string xslFilePath = Path.Combine(AppSettings.Instance.XslPath, xslFile);
                    if (!File.Exists(xslFilePath))
                    {
                        throw new ApplicationException(string.Format(CommonStrings.Strings.Error_FileNotFound, xslFilePath));
                    }
                    xslt.Load(xslFilePath);
                    XmlWriterSettings settings = new XmlWriterSettings();

                    settings.Encoding = Encoding.GetEncoding("utf-8");
                    // The HTML path comes from replacing every ".xml" in xmlFile with ".html",
                    // e.g. "C:\exp\list.xml" becomes "C:\exp\list.html".
                    var writer = XmlWriter.Create(xmlFile.Replace(".xml", ".html"), settings);

                    xslt.Transform(datSrc.CreateNavigator(), writer);
                    writer.Close();
                }

            }
            catch (Exception ex)
            {
                // Only IO and access errors reach the caller; anything else, including XML parse
                // errors and the missing-stylesheet exception above, ends the method silently.
                if (ex is IOException || ex is UnauthorizedAccessException || ex is DirectoryNotFoundException)
                {
                    throw ex;
                }
            }
        }

        /// <summary>
        /// Walks the visual tree lazily and depth first, yielding each match before descending into
        /// it, so matches nested inside other matches are also returned; a null root yields
        /// nothing.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Removes a command from the specified menu
        /// </summary>
        /// <param name="command"></param>
        /// <param name="parentMenu"></param>
        public static void ClearModuleCommand(ClientCommandHandler command, ItemsControl parentMenu)
        {
            RadMenuItem mnuCommand = null;
            string mnuCommandID = "mnuitmModuleCommand"+command.Cmd.GetCommandID();
            //is item already present?
            foreach (object item in parentMenu.Items)
            {
                // If several items share the name, the loop keeps the last one, and only that one
                // is removed.
                if (item is RadMenuItem && ((RadMenuItem)item).Name == mnuCommandID)
                {
                    mnuCommand = (RadMenuItem)item;
                }
            }

            if (mnuCommand != null)
            {
                parentMenu.Items.Remove(mnuCommand);
            }
        }

        public static void AddModuleCommand(ClientCommandHandler command, ItemsControl parentMenu, object parameter)
        {
            RadMenuItem mnuCommand = null;
            string mnuCommandID = "mnuitmModuleCommand" + command.Cmd.GetCommandID();
            //is item already present?
            foreach (object item in parentMenu.Items)
            {
                if (item is RadMenuItem && ((RadMenuItem)item).Name == mnuCommandID)
                {
                    mnuCommand = (RadMenuItem)item;
                }
            }
            // otherwise create new item
            if (mnuCommand == null)
            {
                // Reusing an existing item means that repeated calls with a new parameter refresh
                // the header, command and parameter without adding duplicate menu entries.
                mnuCommand = new RadMenuItem();
                parentMenu.Items.Add(mnuCommand);
                mnuCommand.Name = mnuCommandID;
            }

            // The title is requested from the module command for this parameter, so it can change
            // with the parameter on each call.
            mnuCommand.Header = command.Cmd.GetCommandTitle(parameter);
            mnuCommand.Command = command;
            mnuCommand.CommandParameter = parameter;

            // Shortcut text is set only when the command defines a non-blank input gesture;
            // otherwise InputGestureText keeps its current value.
            if (!string.IsNullOrWhiteSpace(command.Cmd.GetInputGesture()))
            {
                mnuCommand.InputGestureText = command.Cmd.GetInputGestureText();
            }
        }

        /// <summary>
        /// Finds the item by the same name that AddModuleCommand uses and removes it from the menu;
        /// nothing happens when no item matches.
        /// </summary>
        public static void RemoveModuleCommand(ClientCommandHandler command, ItemsControl parentMenu)
        {
            RadMenuItem mnuCommand = null;
            string mnuCommandID = "mnuitmModuleCommand" + command.Cmd.GetCommandID();
            //is item already present?
            foreach (object item in parentMenu.Items)
            {
                if (item is RadMenuItem && ((RadMenuItem)item).Name == mnuCommandID)
                {
                    mnuCommand = (RadMenuItem)item;
                }
            }
            if (mnuCommand != null)
            {
                parentMenu.Items.Remove(mnuCommand);
            }
        }

        public static void AddModuleIconToToolBar(ClientCommandHandler command, object parameter, RadToolBar toolbar, double? height = null)
        {
            RadButton btnCommand = null;
            string btnCommandID = "btnModuleCommand" + command.Cmd.GetCommandID();
            //is item already present?
            foreach (object item in toolbar.Items)
            {
                if (item is RadButton && ((RadButton)item).Name == btnCommandID)
                {
                    btnCommand = (RadButton)item;
                }
            }
            // otherwise create new item
            if (btnCommand == null)
            {
                btnCommand = new RadButton();
                toolbar.Items.Add(btnCommand);
                btnCommand.Name = btnCommandID;
                // The icon content and the optional height are applied only when the button is
                // created; later calls leave them as they are and refresh only the tooltip,
                // parameter and command.
                btnCommand.Content = command.Cmd.GetIcon();
                if (height.HasValue)
                {
                    btnCommand.Height = height.Value;
                }
            }
            var tooltip = new ToolTip();
            tooltip.Content = command.Cmd.GetCommandTitle(parameter);
            btnCommand.ToolTip = tooltip;
            btnCommand.CommandParameter = parameter;
            // Clearing Command before assigning it again makes the change visible even when the
            // same handler instance is set, so the button re-checks CanExecute with the new
            // CommandParameter; setting an identical value alone would not count as a change.
            btnCommand.Command = null;
            btnCommand.Command = command;
        }

        /// <summary>
        /// Removes the button carrying the command's name from the toolbar; the toolbar is left
        /// unchanged when no button matches.
        /// </summary>
        public static void RemoveModuleIconFromToolBar(ClientCommandHandler command, RadToolBar toolbar)
        {
            RadButton btnCommand = null;
            string btnCommandID = "btnModuleCommand" + command.Cmd.GetCommandID();
            //is item already present?
            foreach (object item in toolbar.Items)
            {
                if (item is RadButton && ((RadButton)item).Name == btnCommandID)
                {
                    btnCommand = (RadButton)item;
                }
            }
            if (btnCommand != null)
            {
                toolbar.Items.Remove(btnCommand);
            }
        }

        static Regex _DUR = new Regex(@"^((\d)(\d?))(([\.\,\:])?((\d)(\d?)))?$");

        /// <summary>
        /// Moves a window so it lies within the virtual screen that spans all monitors. Top and
        /// left are corrected first, then right and bottom, so for a window wider or taller than
        /// the virtual screen the later steps win and its right or bottom edge stays on screen.
        /// Example: with virtual screen left 0 and width 1920, a window at left 1800 with width 400
        /// gets left 1920 - 400 = 1520.
        /// </summary>
        public static void EnsureWindowVisible(Window window)
        {
            if(window.Top < SystemParameters.VirtualScreenTop)
            {
                window.Top = SystemParameters.VirtualScreenTop;
            }
            if (window.Left < SystemParameters.VirtualScreenLeft)
            {
                window.Left = SystemParameters.VirtualScreenLeft;
            }
            if (window.Left + window.Width > SystemParameters.VirtualScreenLeft + SystemParameters.VirtualScreenWidth)
            {
                window.Left = SystemParameters.VirtualScreenWidth + SystemParameters.VirtualScreenLeft - window.Width;
            }
            if (window.Top + window.Height > SystemParameters.VirtualScreenTop + SystemParameters.VirtualScreenHeight)
            {
                window.Top = SystemParameters.VirtualScreenHeight + SystemParameters.VirtualScreenTop - window.Height;
            }
        }
    }
}
