/*
 * Keeps, per handle, lazily loaded employee, group, customer and cost-category lists and the user
 * and global settings, all fetched from that handle's CurrentServer. Each list property fetches on
 * its first read and keeps the result until a Refresh method nulls its field, and the next read
 * then fetches again. The Refresh methods cascade: RefreshLists clears cost categories, then
 * customers, then groups, and RefreshGroups also clears the three employee lists. Static helpers
 * round times, parse and format durations, validate objects, build error text, walk node parents
 * and export XML with optional HTML. VMExtensions adds a group validation shortcut and a
 * dispatcher helper that runs an action inline when the caller is already on the dispatcher's
 * thread.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Xml.Xsl;
using CommonStrings;
using CurrentBackend;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;

namespace XTViewModel
{
    /// <summary>
    /// Per-session lists, settings and user of one handle, loaded from its backend on first read; Default is handle 0's.
    /// </summary>
    public class VMTools
    {
        /// <summary>
        /// The handle picks both the CurrentServer instance and the ColumnCache, so every list and
        /// setting here comes from the same backend.
        /// </summary>
        private readonly int _handle;
        /// <summary>
        /// A null field means not loaded yet or cleared by a Refresh method; the matching property
        /// refills it on its next read.
        /// </summary>
        private ObservableCollection<UIEmployee> _allEmployees, _activeEmployees, _employeeList;
        private ObservableCollection<UIGroup> _groups;
        private List<CustomerData> _customers;
        private List<CostCategoryData> _costCategories;
        private UserSettingsData _userSettings;
        private GlobalSettingsData _globalSettings;

        public VMTools(int handle)
        {
            _handle = handle;
            Columns = new ColumnCache(handle);
        }

        public static VMTools Default => LocalContext.Instance(0).Tools;

        private CurrentServer Server => CurrentServer.Instance(_handle);

        public ColumnCache Columns { get; }
        public int CurrentInstanceIndex => _handle;
        /// <summary>
        /// While UserID is -1 or matches no employee, LoginUser is null.
        /// </summary>
        public int UserID { get; set; } = -1;
        public string UserName { get; set; }
        public UISession UnstoredSession { get; set; }
        public DateTime LastSessionDate { get; set; } = DateTime.Today;

        /// <summary>
        /// The ?? assignment only runs when the field is null, so the backend is queried once per
        /// refresh; if the query throws, the field stays null and the next read tries again.
        /// </summary>
        public ObservableCollection<UIEmployee> AllEmployees => _allEmployees ?? (_allEmployees = Wrap(Server.EmployeeMethods.GetAllEmployess()));
        public ObservableCollection<UIEmployee> ActiveEmployees => _activeEmployees ?? (_activeEmployees = Wrap(Server.EmployeeMethods.GetActiveEmployees()));
        public ObservableCollection<UIEmployee> EmployeeList => _employeeList ?? (_employeeList = Wrap(Server.EmployeeMethods.GetEmployeeList()));
        public ObservableCollection<UIGroup> Groups => _groups ?? (_groups = new ObservableCollection<UIGroup>(Server.EmployeeMethods.GetGroups().Select(g => new UIGroup(g))));
        public List<CustomerData> Customers => _customers ?? (_customers = Server.CustomerMethods.GetCustomers().ToList());
        public List<CostCategoryData> CostCategories => _costCategories ?? (_costCategories = Server.PackageMethods.GetCostCategories().ToList());
        public UserSettingsData UserSettings => _userSettings ?? (_userSettings = Server.Server.GetUserSettings());
        public GlobalSettingsData GlobalSettings => _globalSettings ?? (_globalSettings = Server.Server.GetGlobalSettings());
        /// <summary>
        /// Reading LoginUser loads AllEmployees if needed and searches it by AutoID.
        /// </summary>
        public UIEmployee LoginUser => AllEmployees.FirstOrDefault(e => e.Employee.AutoID == UserID);

        private static ObservableCollection<UIEmployee> Wrap(IEnumerable<EmployeeData> employees)
        {
            return new ObservableCollection<UIEmployee>(employees.Select(e => new UIEmployee(e)));
        }

        public void RefreshEmployees()
        {
            // All three employee lists are cleared together so that none of them outlives a
            // refresh of the others.
            _allEmployees = _activeEmployees = _employeeList = null;
        }

        public void RefreshGroups()
        {
            _groups = null;
            // Groups and employees are cleared together, so after a group refresh the employee
            // lists are fetched again too.
            RefreshEmployees();
        }

        public void RefreshCustomers()
        {
            _customers = null;
        }

        public void RefreshLists()
        {
            _costCategories = null;
            RefreshCustomers();
            RefreshGroups();
        }

        public Task SaveUserSettingsAsync()
        {
            // UserSettings is read on the calling thread, which also loads it if needed, before
            // Task.Run; only the backend save runs on the pool thread.
            UserSettingsData settings = UserSettings;
            return Task.Run(() => Server.Server.SaveUserSettings(settings));
        }

        #region Static helpers

        /// <summary>
        /// Licence always asks the server instance returned by Instance() with no handle, and it
        /// queries the server again on every read instead of caching.
        /// </summary>
        public static LicenceData Licence => CurrentServer.Instance().Server.GetLicence();

        public static DateTime CurrentDateTime => DateTime.Now;

        public static string DecimalToCurr(decimal amount) => string.Format("{0:c}", amount);

        public static TimeSpan Round(TimeSpan time, int snapMinutes)
        {
            // A snapMinutes of zero or less returns the time unchanged. Otherwise it rounds to the
            // nearest multiple, with halves going away from zero. With 15: 7:08 is 428 minutes,
            // 428/15 = 28.53, which rounds to 29, giving 435 minutes = 7:15. 7:07:30 gives 28.5,
            // which also rounds up to 7:15.
            return snapMinutes <= 0 ? time : TimeSpan.FromMinutes(Math.Round(time.TotalMinutes / snapMinutes, MidpointRounding.AwayFromZero) * snapMinutes);
        }

        /// <summary>
        /// The date is kept and only the time of day is snapped, so the result can move to the next
        /// day. For example, 23:55 with 15 becomes 1440 minutes, which is midnight of the following
        /// date.
        /// </summary>
        public static DateTime Round(DateTime time, int snapMinutes) => time.Date + Round(time.TimeOfDay, snapMinutes);

        public static DateTime SnapDateTime(DateTime time, int snapMinutes) => Round(time, snapMinutes);

        public static bool TryValidate(object data, out ICollection<ValidationResult> results)
        {
            results = new List<ValidationResult>();
            // Passing true for the last argument checks every validation attribute on the
            // properties, not only Required; results is filled with each failure.
            return Validator.TryValidateObject(data, new ValidationContext(data), results, true);
        }

        public static string DurationToStr(decimal duration, bool allowNegative)
        {
            // The minus sign is added here only when allowNegative is set; otherwise a negative
            // duration goes to InterfaceTools.DurationToStr unchanged.
            return allowNegative && duration < 0 ? "-" + InterfaceTools.DurationToStr(-duration) : InterfaceTools.DurationToStr(duration);
        }

        /// <summary>
        /// Hours as "h", "h:mm" (minutes) or "h.f"/"h,f" (decimal hours); more than two hour digits only with supportLarge.
        /// </summary>
        public static decimal StrToDuration(string text, bool supportLarge, bool allowNegative)
        {
            // The groups are 1 = optional minus, 2 = hours, 3 = separator and 4 = up to two
            // trailing digits. Without supportLarge, the hours are one or two digits, so "130"
            // splits greedily into 13 and 0.
            Match m = Regex.Match((text ?? string.Empty).Trim(), (allowNegative ? "^(-?)" : "^()") + (supportLarge ? @"(\d+)" : @"(\d{1,2})") + @"(?:([\.,:]?)(\d{1,2}))?$");
            // Trailing digits after ':' or after no separator are minutes; after '.' or ',' they
            // are a decimal fraction of an hour.
            bool minutes = m.Groups[4].Success && (m.Groups[3].Value == ":" || m.Groups[3].Value == string.Empty);
            if (!m.Success || (minutes && int.Parse(m.Groups[4].Value) > 59))
            {
                // Null, empty and non-matching text all end here, as do minutes above 59; for
                // example, "1:75" throws.
                throw new ApplicationException(Strings.Error_Conversion);
            }
            decimal hours = int.Parse(m.Groups[2].Value);
            if (m.Groups[4].Success)
            {
                // Tracing examples: "1:30" gives 1 + 30/60 = 1.5, and "1,25" gives 1 + 0.25 =
                // 1.25. "1.5" is read as "0.5", so it gives 1.5, not one hour and five minutes.
                hours += minutes ? int.Parse(m.Groups[4].Value) / 60m : decimal.Parse("0." + m.Groups[4].Value, CultureInfo.InvariantCulture);
            }
            return m.Groups[1].Value == "-" ? -hours : hours;
        }

        public static string GetExceptionDisplay(Exception ex)
        {
            var messages = new List<string>();
            // For an AggregateException, only the first inner exception of the flattened aggregate
            // and its InnerException chain are shown. Distinct then drops repeated messages while
            // keeping their first order.
            for (Exception e = ex is AggregateException agg ? agg.Flatten().InnerException : ex; e != null; e = e.InnerException)
            {
                messages.Add(e.Message);
            }
            return string.Join(Environment.NewLine, messages.Distinct());
        }

        /// <summary>
        /// This drops the first two characters of the enum member's name; a name shorter than two
        /// characters would throw.
        /// </summary>
        public static string GetNodeStateText(NodeState state) => state.ToString().Substring(2);

        public static UINode GetResponsibleNode(UINode node)
        {
            // Walks up parents to the first node whose package has a ResponsibleID set; it returns
            // null if no ancestor has one or if node itself is null.
            while (node != null && node.Package.ResponsibleID == null)
            {
                node = node.Parent;
            }
            return node;
        }

        public static UINode GetRestrictingNode(UINode node, int packageID)
        {
            // Walks up parents until a node's package has the given AutoID, returning that node or
            // null when none of the ancestors matches.
            while (node != null && node.Package.AutoID != packageID)
            {
                node = node.Parent;
            }
            return node;
        }

        public static int IntSaveParse(string text)
        {
            // Only the empty string maps to 0; null and whitespace-only text fail TryParse and
            // throw below.
            if (text == string.Empty)
            {
                return 0;
            }
            if (!int.TryParse(text, out int ret))
            {
                throw new ApplicationException(Strings.Error_Conversion);
            }
            return ret;
        }

        /// <summary>
        /// Writes the export data as XML file and, if asked, the HTML made with the stylesheet xslFile from xslDir beside it.
        /// Only file system errors reach the caller.
        /// </summary>
        public static void createXMLFile(string xmlFile, string xslFile, string xslDir, bool generateHtml, byte[] data)
        {
            // The filter lets IOException and UnauthorizedAccessException reach the caller; any
            // other exception, such as an XML parse error, an XSLT error or the missing-stylesheet
            // ApplicationException, is swallowed without a trace.
            try
            {
                // The bytes must hold one complete XML document; the XML file is saved before any
                // HTML work, so it stays written even if the transform fails.
                XDocument datSrc = XDocument.Load(new MemoryStream(data));
                datSrc.Save(xmlFile);
                if (generateHtml)
                {
                    XslCompiledTransform xslt = new XslCompiledTransform();
                    // A null xslDir leaves xslFile as given, so a relative name resolves against
                    // the current directory.
                    string xslFilePath = Path.Combine(xslDir ?? string.Empty, xslFile);
                    if (!File.Exists(xslFilePath))
                    {
                        throw new ApplicationException(string.Format(Strings.Error_FileNotFound, xslFilePath));
                    }
                    xslt.Load(xslFilePath);
                    XmlWriterSettings settings = new XmlWriterSettings();
                    settings.Encoding = Encoding.GetEncoding("utf-8");
                    // Every ".xml" in the path is replaced, so "out.xml" becomes "out.html". A
                    // path without ".xml" stays the same, and the HTML then goes to the XML file's
                    // own path.
                    using (var writer = XmlWriter.Create(xmlFile.Replace(".xml", ".html"), settings))
                    {
                        xslt.Transform(datSrc.CreateNavigator(), writer);
                    }
                }
            }
            catch (Exception ex) when (!(ex is IOException || ex is UnauthorizedAccessException))
            {
            }
        }

        #endregion
    }

    public static class VMExtensions
    {
        /// <summary>
        /// Forwards to VMTools.TryValidate, which checks every attribute on the group's properties.
        /// </summary>
        public static bool TryValidate(this GroupData group, out ICollection<ValidationResult> results) => VMTools.TryValidate(group, out results);

        /// <summary>
        /// Runs the action at once on the dispatcher's own thread (Mono cannot Invoke there), else hands it over.
        /// </summary>
        public static void RunOrInvoke(this Dispatcher dispatcher, Action action)
        {
            // With no dispatcher, or when already on its thread, the action runs synchronously on
            // the caller.
            if (dispatcher == null || dispatcher.CheckAccess())
            {
                action();
            }
            else
            {
                // Invoke blocks the caller until the dispatcher thread has run the action, and
                // exceptions from the action come back to the caller.
                dispatcher.Invoke(DispatcherPriority.Normal, action);
            }
        }
    }
}
