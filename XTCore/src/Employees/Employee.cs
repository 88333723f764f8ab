/*
 * Maps an employee database row to an in-memory object and keeps one process-wide cache of all
 * employees, active and archived, keyed by ID. Reads go through LoadCache, which rebuilds the
 * whole dictionary when it is empty or older than ten minutes. Update, insert and delete save
 * through an Entities context and then either replace the one cached entry or drop the whole
 * cache. Each instance keeps the row it was built from, and per-user settings live as XML text in
 * that row. LoadUserSettings parses that XML, prefetches the packages it names in one bulk call
 * and then resolves their paths, while StoreEmployeeSettings rewrites the lists and flags and
 * saves the text back.
 */
using CommonStrings;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using XTCore.Access;
using XTDatabase;
using DalteRen;
using DalteRen.DataContracts;
using XTModel;
using XTCore.Settings;
using FirebirdSql.Data.FirebirdClient;
using System.Data;

namespace XTCore.Employees
{
    public class Employee : EmployeeData, ICloneable
    {
        /// <summary>
        /// Stopwatch tick counts written by LoadUserSettings, each the total time since that method
        /// started, not the time of one step. They are static, so every instance and thread shares
        /// them, and the last settings load overwrites them. TraceTicks reads them.
        /// </summary>
        public static long ticks1 = 0;
        public static long ticks2 = 0;
        public static long ticks3 = 0;
        public static long ticks4 = 0;
        public static long ticks5 = 0;
        /// <summary>
        /// Null means not loaded. LoadCache replaces the whole dictionary instead of filling it in
        /// place, and ReloadEmployee swaps single entries, both under cacheLock.
        /// </summary>
        protected static Dictionary<long, Employee> employeesCache = null;
        /// <summary>
        /// Time of the last full rebuild, in UTC. LoadCache compares it against a ten-minute
        /// window.
        /// </summary>
        private static DateTime cacheTime = DateTime.UtcNow;
        private static Object cacheLock = new Object();

        /// <summary>
        /// Row this instance was filled from. The settings methods read and update its XMLSETTINGS
        /// text, so an instance made with the parameterless constructor has no row for them to use.
        /// </summary>
        private MITARBEI _entity;
        /// <summary>
        /// Two-character prefix put before package IDs in the settings XML. Readers strip it with
        /// Substring(2), for example "PK1234" gives 1234.
        /// </summary>
        private const string PACKSTR = "PK";

        /// <summary>
        /// Built on first use by GetEmployeeSettings and then reused for the life of this instance.
        /// </summary>
        private UserSettings userSettings;

        /// <summary>
        /// Null until LoadGroups runs. The Groups property uses the null to load on demand.
        /// </summary>
        private List<Group> _groups;

        public static double TicksToMilliseconds(long ticks)
        {
            // Converts raw Stopwatch ticks to milliseconds. For example, with a Frequency of
            // 10,000,000 ticks per second, 25,000 ticks gives 25,000 / 10,000,000 * 1000 = 2.5 ms.
            return (double)ticks / Stopwatch.Frequency * 1000;
        }

        public static void TraceTicks(string Tag = "")
        {
            Trace.TraceInformation(Tag + " - Ticks1: " + TicksToMilliseconds(ticks1) + " ms\r\n" +
                "Ticks2: " + TicksToMilliseconds(ticks2) + " ms\r\n" +
                "Ticks3: " + TicksToMilliseconds(ticks3) + " ms\r\n" +
                "Ticks4: " + TicksToMilliseconds(ticks4) + " ms\r\n" +
                "Ticks5: " + TicksToMilliseconds(ticks5) + " ms\r\n");
        }

        /// <summary>
        /// SetDataFromDB must run first, because LoadGroups queries the groups by the AutoID that
        /// SetDataFromDB sets.
        /// </summary>
        public Employee(MITARBEI data, Entities context)
        {
            SetDataFromDB(data);
            LoadGroups(context);
        }


        public Employee()
        {
            // An AutoID of -1 marks an employee that is not stored yet. InsertIntoDB replaces it
            // with the generated key.
            AutoID = -1;
            // Both contact objects are created here because InternalDBUpdate and Clone dereference
            // them without null checks.
            ContactPrivate = new ContactInfo();
            ContactBusiness = new ContactInfo();
        }


        /// <summary>
        /// Builds or refreshes the static cache under cacheLock and returns it; callers read the
        /// returned dictionary, not employeesCache.
        /// </summary>
        protected static Dictionary<long, Employee> LoadCache()
        {
            lock (cacheLock)
            {
                // Entries older than ten minutes are rebuilt from the database, so edits made by
                // other processes show up within that time. The new dictionary replaces the old
                // one only once it is full.
                if (employeesCache == null || cacheTime + new TimeSpan(0, 10, 0) < DateTime.UtcNow)
                {
                    var cache = new Dictionary<long, Employee>();

                    // The cache holds active and archived employees alike, so GetEmployee also
                    // finds archived ones.
                    foreach (var empl in GetEmployees(true, true))
                    {
                        cache.Add(empl.AutoID, empl);
                    }

                    employeesCache = cache;
                    cacheTime = DateTime.UtcNow;
                }
                return employeesCache;
            }
        }


        /// <summary>
        /// Returns the shared cached instance, not a copy, so changes a caller makes to it are
        /// visible to every other reader until the entry is replaced. Returns null for an ID the
        /// cache does not contain.
        /// </summary>
        public static Employee GetEmployee(long employeeID)
        {
            var cache = LoadCache();

            if (!cache.ContainsKey(employeeID))
            {
                return null;
            }

            return cache[employeeID];
        }

        /// <summary>
        /// Does nothing when the cache is not loaded, since the next LoadCache will read fresh data
        /// anyway.
        /// </summary>
        public static void ReloadEmployee(long employeeID)
        {
            if (employeesCache != null)
            {
                Entities context = XTDatabase.XTDatabase.GetContext();
                ReloadEmployee(employeeID, context);
            }
        }

        /// <summary>
        /// Builds a new Employee from the current row and replaces the cache entry with it. Callers
        /// still holding the old instance keep the old values. A row that no longer exists raises
        /// InvalidDataException. When the cache is not loaded, nothing happens.
        /// </summary>
        public static void ReloadEmployee(long employeeID, Entities context)
        {
            lock (cacheLock)
            {
                if (employeesCache != null)
                {
                    MITARBEI dBemp = context.MITARBEI.Where(e => e.MITARBEITERID == employeeID).FirstOrDefault();
                    if (dBemp == null)
                    {
                        throw new InvalidDataException("Employee with ID " + employeeID.ToString() + " cannot be found in database!");
                    }
                    Employee emp = new Employee(dBemp, context);
                    employeesCache[employeeID] = emp;
                }
            }
        }

        public static void RefreshCache()
        {
            lock (cacheLock)
            {
                // Clearing the reference is enough: the next LoadCache sees null and rebuilds from
                // the database.
                employeesCache = null;
            }
        }


        /// <summary>
        /// Reads the database directly with both flags set, so it bypasses the cache and returns
        /// active and archived employees.
        /// </summary>
        public static ICollection<Employee> GetAllEmployees()
        {
            return GetEmployees(true, true);
        }

        /// <summary>
        /// The two flags choose the rows. Both true reads every row, only bActive reads ARCHIVE
        /// "N", only bArchived reads ARCHIVE "Y", and both false matches no branch and returns an
        /// empty array.
        /// </summary>
        public static ICollection<Employee> GetEmployees(bool bActive = true, bool bArchived = false)
        {
            IQueryable<MITARBEI> dbEmployees = null;

            Entities context = XTDatabase.XTDatabase.GetContext();

            if (bActive & bArchived)
            {
                dbEmployees = context.MITARBEI.Select(e => e);
            }
            else
            {
                if (bActive)
                {
                    dbEmployees = context.MITARBEI.Where(e => e.ARCHIVE == "N");
                }

                if (bArchived)
                {
                    dbEmployees = context.MITARBEI.Where(e => e.ARCHIVE == "Y");
                }
            }

            if (dbEmployees == null)
            {
                // Both flags false leaves no query, so the result is empty.
                return new Employee[0];
            }

            // Count() runs its own query before the loop runs the main one, and the array is sized
            // from it.
            Employee[] employees = new Employee[dbEmployees.Count()];
            int i = 0;

            foreach (MITARBEI dbemp in dbEmployees)
            {
                Employee ne = new Employee(dbemp, context);
                employees[i++] = ne;
                ne.LoadGroups(context);
            }

            // The result is sorted by Login with the default string comparer.
            return employees.OrderBy(em => em.Login).ToList();
        }

        /// <summary>
        /// Projects the active, non-archived employees to plain EmployeeData carrying only the
        /// listed fields; every other field keeps its default value.
        /// </summary>
        public static ICollection<EmployeeData> GetEmployeeList()
        {
            ICollection<Employee> employees = GetEmployees(true, false);
            List<EmployeeData> empData = new List<EmployeeData>();

            foreach (Employee emp in employees)
            {
                EmployeeData data = new EmployeeData
                {
                    AutoID = emp.AutoID,
                    Login = emp.Login,
                    Initial = emp.Initial,
                    SurName = emp.SurName,
                    FirstName = emp.FirstName,
                    Department = emp.Department,
                    VacationDaysLeft = emp.VacationDaysLeft,
                    VacationDaysPA = emp.VacationDaysPA
                };
                empData.Add(data);
            }

            return empData;
        }

        /// <summary>
        /// Calls the action once for each child of the named element. A missing list element or an
        /// empty list calls nothing.
        /// </summary>
        private static void HandleListElements(XElement root, string listName, Action<XElement> actionToRun)
        {
            if (root.Element(listName) != null)
            {
                var list = root.Element(listName).Elements();
                if (list.Any())
                {
                    foreach (var entry in list)
                    {
                        actionToRun(entry);
                    }
                }
            }
        }

        /// <summary>
        /// Creates an "NE" element with an ID attribute. The attribute stays empty without an id,
        /// and id 42 gives "PK42".
        /// </summary>
        private static System.Xml.XmlNode createPackageIDNode(XmlDocument xml, long? id = null)
        {
            System.Xml.XmlNode node = xml.CreateElement("NE");
            node.Attributes.Append(xml.CreateAttribute("ID"));
            if (id != null)
            {
                node.Attributes["ID"].Value = PACKSTR + id.ToString();
            }
            return node;
        }

        internal void LoadGroups(Entities context)
        {
            _groups = new List<Group>();
            // Reads only the group keys of this employee's row. If no row matches AutoID, groupIDs
            // is null.
            var groupIDs = context.MITARBEI.Where(em => em.MITARBEITERID == AutoID).Select(em => em.GROUPS.Select(gr => gr.AUTOID)).FirstOrDefault()?.ToList();
            // Each ID is resolved through Group.GetGroup. A null ID list leaves _groups empty,
            // while GroupIDs below is set to null.
            _groups.AddRange(groupIDs?.Select(groupID => Group.GetGroup(groupID)) ?? Enumerable.Empty<Group>());
            GroupIDs = groupIDs;
        }

        /// <summary>
        /// Loads groups on first access with a fresh context. Later calls return the same list
        /// until LoadGroups runs again.
        /// </summary>
        public List<Group> Groups
        {
            get
            {
                if (_groups == null)
                {
                    var context = XTDatabase.XTDatabase.GetContext();
                    LoadGroups(context);
                }

                return _groups;
            }
        }

        /// <summary>
        /// When DenyBookingBeforeAccountDate is set, a booking on or before the overtime account
        /// date is refused. A null account date becomes DateTime.MinValue, so only a booking on
        /// that minimum day is refused.
        /// </summary>
        public bool IsOvertimeChangeAllowed(XTSettings settings, DateTime bookingDate)
        {
            if (settings.DenyBookingBeforeAccountDate)
            {
                if (bookingDate.Date <= OvertimeDate.GetValueOrDefault().Date)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Adjusts the overtime balance for a session that ends before midnight after the account
        /// date. The row is re-read first, so the increment goes onto the stored balance and not
        /// onto possibly stale in-memory values. With invert set, 2.5 session hours becomes -2.5. A
        /// null account date becomes DateTime.MinValue plus one day, so a later session changes
        /// nothing.
        /// </summary>
        public void HandleOvertime(DateTime utcStart, DateTime utcEnd, decimal sessionHours, Entities ent, XTApplication app, bool invert = false)
        {
            RefreshData(ent);

            if ((OvertimeDate.GetValueOrDefault().Date).AddDays(1) > utcEnd)
            {
                decimal hrs = sessionHours;
                if (invert)
                {
                    hrs *= -1;
                }

                OvertimeAccount += hrs;
                // UpdateInDB saves the new balance and also replaces this employee's entry in the
                // cache.
                UpdateInDB(ent);
                app.GetLog().AddLog(SharedConst.ACTION_CHANGEACCOUNTDATA, "Add " + hrs + " hours to overtime account due to session change. New value: " + OvertimeAccount, Constants.DATATYPE_EMPLOYEE, AutoID);
            }
        }

        public void HandleOvertime(DateTime Date, decimal compensationHours, XTApplication app)
        {
            // The context is only opened when the date falls before the day after the account
            // date, so an out-of-range date causes no database access.
            if ((OvertimeDate.GetValueOrDefault().Date).AddDays(1) > Date)
            {
                Entities ent = XTDatabase.XTDatabase.GetContext();
                // Like the session overload, the increment goes onto the stored balance.
                RefreshData(ent);
                OvertimeAccount += compensationHours;
                UpdateInDB(ent);
                app.GetLog().AddLog(SharedConst.ACTION_CHANGEACCOUNTDATA, "Add " + compensationHours + " hours to overtime account due compensation (prob. WorkCalendar). New value: " + OvertimeAccount, Constants.DATATYPE_EMPLOYEE, AutoID);
            }
        }

        /// <summary>
        /// Overwrites every in-memory field and the group list with the current row, and makes that
        /// row the new _entity.
        /// </summary>
        private void RefreshData(Entities ent)
        {
            var data = GetDBObj(ent);
            SetDataFromDB(data);
            LoadGroups(ent);
        }

        /// <summary>
        /// Looks the row up by primary key through Find. Find can return an entity the context
        /// already tracks without querying the database again.
        /// </summary>
        internal MITARBEI GetDBObj(Entities ent = null)
        {
            if (ent == null)
            {
                ent = XTDatabase.XTDatabase.GetContext();
            }

            return ent.MITARBEI.Find(AutoID);
        }

        /// <summary>
        /// Copies every mapped field onto the stored row, saves it, and then rebuilds this
        /// employee's cache entry so later GetEmployee calls see the saved values. A missing row
        /// raises ApplicationException before anything is written.
        /// </summary>
        public void UpdateInDB(Entities ent = null)
        {
            if (ent == null)
            {
                ent = XTDatabase.XTDatabase.GetContext();
            }

            MITARBEI dBemp = ent.MITARBEI.Where(emp => emp.MITARBEITERID == AutoID).FirstOrDefault();

            if (dBemp == null)
            {
                throw new ApplicationException(Strings.Error_DataNotFound + " EmployeeID: " + AutoID);
            }

            InternalDBUpdate(dBemp);
            ent.SaveChanges();
            ReloadEmployee(AutoID, ent);
        }

        public void InsertIntoDB(Entities ent = null)
        {
            if (ent == null)
            {
                ent = XTDatabase.XTDatabase.GetContext();
            }

            // The new row's key is only known after SaveChanges, which is why AutoID is read back
            // afterwards.
            MITARBEI dBemp = new MITARBEI();
            InternalDBUpdate(dBemp);
            ent.MITARBEI.Add(dBemp);
            ent.SaveChanges();
            
            AutoID = dBemp.MITARBEITERID;
            // Dropping the cache makes the next read include the new employee.
            employeesCache = null;
        }

        /// <summary>
        /// The cache is cleared only when the delete succeeds. A failed save leaves the cache as it
        /// was.
        /// </summary>
        public void DeleteInDB(Entities ent = null)
        {
            if (ent == null)
            {
                ent = XTDatabase.XTDatabase.GetContext();
            }

            var dBEmp = GetDBObj(ent);

            ent.MITARBEI.Remove(dBEmp);

            try
            {
                ent.SaveChanges();
                employeesCache = null;
            }
            catch (System.Data.Entity.Infrastructure.DbUpdateException ex)
            {
                // The provider's exception sits two levels down inside the DbUpdateException, so
                // both levels are unwrapped before checking.
                FbException innerEx = ex.InnerException?.InnerException as FbException;
                if (innerEx != null && innerEx.SQLSTATE == "23000")
                {
                    // Only a constraint error that names FK_ARBSIT_MITARBEI becomes the readable
                    // message about existing sessions. Any other failure is rethrown unchanged,
                    // with its stack trace.
                    if (innerEx.Errors.Any(e => e.Number == 335544466 && e.Message?.Contains("FK_ARBSIT_MITARBEI") == true))
                    {
                        throw new ApplicationException(Strings.Error_EmployeeHasSessionsOnDelete, ex);
                    }
                }

                throw;
            }
        }

        /// <summary>
        /// Keeps the row as _entity and copies its columns into the object. Text columns passed
        /// through ConvertNullToEmpty are never null afterwards, while contact fields and dates are
        /// copied as they are.
        /// </summary>
        private void SetDataFromDB(MITARBEI data)
        {
            _entity = data;
            AutoID = data.MITARBEITERID;
            Login = data.NAME;
            Initial = XTDatabase.XTDatabase.ConvertNullToEmpty(data.INITIAL);
            SurName = XTDatabase.XTDatabase.ConvertNullToEmpty(data.NACHNAME);
            FirstName = XTDatabase.XTDatabase.ConvertNullToEmpty(data.VORNAME);
            BirthDate = data.GEBURTSDATUM;
            Department = XTDatabase.XTDatabase.ConvertNullToEmpty(data.DEPARTMENT);

            ContactPrivate = new DalteRen.DataContracts.ContactInfo();
            ContactPrivate.Street = data.STRASSE;
            ContactPrivate.PostalCode = data.PLZ;
            ContactPrivate.Place = data.ORT;
            ContactPrivate.Phone = data.TELEFONPRIVAT;
            ContactPrivate.Fax = data.FAXPRIVAT;
            ContactPrivate.Mobile = data.HANDY;
            ContactPrivate.MailAdr = data.E_MAIL;

            ContactBusiness = new DalteRen.DataContracts.ContactInfo();
            ContactBusiness.Phone = data.TELEFON;
            ContactBusiness.Fax = data.FAX;
            ContactBusiness.MailAdr = data.E_MAIL_BUSINESS;

            WageIntern = data.STUNDENSATZINTERN ?? 0;
            HoursPerDay = data.ARBEITSZEIT ?? 0;
            VacationDaysPA = data.URLAUBSTAGE_PA ?? 0;
            VacationDaysLeft = data.URLAUBSKONTO ?? 0;
            OvertimeAccount = data.STUNDENKONTO ?? 0;
            OvertimeDate = data.KONTODATUM;
            LastLogin = data.LOGINTAG;
            // A null BOOKINGDAYS becomes 3 days, while the other numeric columns fall back to 0.
            BookingDays = data.BOOKINGDAYS ?? 3;

            // Only "Y" counts as archived. Null or any other value means active.
            if (data.ARCHIVE == "Y")
            {
                Archive = true;
            }
            else
            {
                Archive = false;
            }

            Remark = XTDatabase.XTDatabase.ConvertNullToEmpty(data.REMARK);
            SupplierNumber = XTDatabase.XTDatabase.ConvertNullToEmpty(data.SUPPLIERNUMBER);
            // Any value other than "N", null included, turns this flag on.
            AlwaysUseXTPassword = data.ALWAYSUSEXTPASSWORD != "N";
        }

        /// <summary>
        /// Writes the object back onto a row, mirroring SetDataFromDB. XMLSETTINGS and group
        /// membership are not written, so an update keeps the stored settings text and groups.
        /// Booleans are stored as "Y" or "N".
        /// </summary>
        private void InternalDBUpdate(MITARBEI data)
        {
            data.NAME = Login;
            data.INITIAL = Initial;
            data.NACHNAME = SurName;
            data.VORNAME = FirstName;
            data.GEBURTSDATUM = BirthDate;
            data.DEPARTMENT = Department;

            data.STRASSE = ContactPrivate.Street;
            data.PLZ = ContactPrivate.PostalCode;
            data.ORT = ContactPrivate.Place;
            data.TELEFONPRIVAT = ContactPrivate.Phone;
            data.FAXPRIVAT = ContactPrivate.Fax;
            data.HANDY = ContactPrivate.Mobile;
            data.E_MAIL = ContactPrivate.MailAdr;
            data.TELEFON = ContactBusiness.Phone;
            data.FAX = ContactBusiness.Fax;
            data.E_MAIL_BUSINESS = ContactBusiness.MailAdr;

            data.STUNDENSATZINTERN = WageIntern;
            data.ARBEITSZEIT = HoursPerDay;
            data.URLAUBSTAGE_PA = VacationDaysPA;
            data.URLAUBSKONTO = VacationDaysLeft;
            data.STUNDENKONTO = OvertimeAccount;
            data.KONTODATUM = OvertimeDate;
            data.LOGINTAG = LastLogin;
            data.BOOKINGDAYS = BookingDays;


            if (Archive)
            {
                data.ARCHIVE = "Y";
            }
            else
            {
                data.ARCHIVE = "N";
            }

            data.REMARK = Remark;
            data.SUPPLIERNUMBER = SupplierNumber;
            data.ALWAYSUSEXTPASSWORD = AlwaysUseXTPassword ? "Y" : "N";
        }

        /// <summary>
        /// Copies every instance field that reflection returns for EmployeeData, public and
        /// non-public, from baseObj onto this object. Because auto-property backing fields are
        /// private fields, property values are copied too. Fields that exist only on Employee, such
        /// as _entity and _groups, stay as they are.
        /// </summary>
        public void AssignBaseValues(EmployeeData baseObj)
        {
            FieldInfo[] fields = typeof(EmployeeData).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            foreach (FieldInfo finfo in fields)
            {
                finfo.SetValue(this, finfo.GetValue(baseObj));
            }
        }

        [SuppressMessage("Design", "CA1062:Validate arguments of public methods", Justification = "Known method not to return null")]
        public object Clone()
        {
            // MemberwiseClone is shallow, so only the two contact objects are duplicated. The
            // clone shares _entity, _groups and userSettings with the original.
            Employee emp = (Employee)this.MemberwiseClone();
            emp.ContactBusiness = ContactBusiness.Clone();
            emp.ContactPrivate = ContactPrivate.Clone();
            return emp;
        }

        public void ValidateForInsert()
        {
            // Checks the login against the cache, which covers archived employees and may be up to
            // ten minutes old. The comparison is exact and case-sensitive.
            if (LoadCache().Values.Count(e => e.Login == Login) > 0)
            {
                throw new ValidationException(Strings.Error_DuplicateLogin);
            }

            // At least one of the two names must contain non-whitespace text.
            if (String.IsNullOrWhiteSpace(FirstName) && String.IsNullOrWhiteSpace(SurName))
            {
                throw new ValidationException(Strings.Error_NameRequired);
            }
        }

        /// <summary>
        /// Returns a new, filled AccessControl on each call. Nothing is cached.
        /// </summary>
        public AccessControl GetEmployeeAccess()
        {
            AccessControl control = new AccessControl(AutoID);
            control.FillAccessList();
            return control;
        }

        /// <summary>
        /// Returns the empty template when there are no stored settings, null when they cannot be
        /// parsed, and logs the reason.
        /// </summary>
        public XDocument GetEmployeeXMLSettings()
        {
            XDocument doc = null;
            if(_entity.XMLSETTINGS == null)
            {
                Trace.TraceInformation("No XML settings found for employee " + _entity.NAME);
                return GetEmptySettingsXML();
            }

            try
            {
                doc = XDocument.Parse(_entity.XMLSETTINGS);
            }
            catch (Exception ex)
            {
                Trace.TraceWarning("Exception Loading User Settings for employee " + _entity.NAME + ": " + ex);
                // Parsing failed, so doc is still null here and the caller gets null.
                return doc;
            }
            return doc;
        }

        /// <summary>
        /// Runs in two passes. The first collects every package ID named in the XML so
        /// BulkLoadUserPackages can fetch them in one call. The second resolves each ID through
        /// GetUserPackage to rebuild the saved paths.
        /// </summary>
        private void LoadUserSettings(XTApplication handle)
        {
            var watch = new System.Diagnostics.Stopwatch();
            watch.Start();

            userSettings = new UserSettings();
            // These defaults apply even when no XML is stored, because the early return below
            // comes after them.
            userSettings.SharedSettings.ShowActualWork = true;
            userSettings.SharedSettings.snapMinutes = 15;
            userSettings.SharedSettings.BookingWithoutTime = false;

            XDocument doc = GetEmployeeXMLSettings();

            // Without stored XML, or with XML that fails to parse, the method stops here. Neither
            // the template nor the application settings below are applied.
            if (doc == null || _entity.XMLSETTINGS == null)
            {
                return;
            }

            var settings = doc.Element("EmployeeSettings");
            List<long> IDsToPrefetch = new List<long>();
          
            if (settings.Element("HistoryNodeList") != null)
            {
                var elements = settings.Element("HistoryNodeList").Elements();
                if (elements.Any())
                {
                    // Only the last history entry is used. StoreEmployeeSettings writes the whole
                    // path there, so the last entry is the package the path ends at.
                    string firstpackage = elements.Last().Attribute("ID").Value;
                    if (!firstpackage.Equals(string.Empty))
                    {
                        long ID = long.Parse(firstpackage.Substring(2));
                        IDsToPrefetch.Add(ID);
                    }
                }
            }

            HandleListElements(settings, "ExpandedNodeList", el =>
           {
               long ID = long.Parse(el.Attribute("ID").Value.Substring(2));
               IDsToPrefetch.Add(ID);
           });

            HandleListElements(settings, "FavouriteNodeList", el =>
           {
               long ID = long.Parse(el.Attribute("ID").Value.Substring(2));
               IDsToPrefetch.Add(ID);
           });

            HandleListElements(settings, "ExpandedFavouriteNodeList", el =>
           {
               long ID = long.Parse(el.Attribute("ID").Value.Substring(2));
               IDsToPrefetch.Add(ID);
           });

            HandleListElements(settings, "FavouriteNodeList", el =>
           {
               long ID = long.Parse(el.Attribute("ID").Value.Substring(2));
               IDsToPrefetch.Add(ID);
           });

            // Read before the bulk load because BulkLoadRootNodes takes it as an argument.
            userSettings.SharedSettings.ShowFinishedWork = Tools.ParseXMLBoolElement(settings, "ShowFinishedNodes", false);

            handle.BulkLoadRootNodes(userSettings.SharedSettings.ShowFinishedWork);
            handle.BulkLoadUserPackages(IDsToPrefetch, null);

            // Stopwatch ticks since the method started, including both bulk loads.
            ticks1 = watch.ElapsedTicks;

            if (settings.Element("HistoryNodeList") != null)
            {
                var elements = settings.Element("HistoryNodeList").Elements();
                if (elements.Any())
                {
                    string firstpackage = elements.Last().Attribute("ID").Value;

                    if (!firstpackage.Equals(string.Empty))
                    {
                        long ID = long.Parse(firstpackage.Substring(2));
                        UserPackage package = handle.GetUserPackage(ID);
                        if (package != null)
                        {
                            // Whole path from the root to the last package. For stored entries
                            // PK3, PK17 and PK42, package 42 is resolved and its path list is
                            // kept.
                            userSettings.SharedSettings.LastPackagePathIDs = package.Path.ToIDList();
                        }
                    }
                }
            }

            ticks2 = watch.ElapsedTicks;

            HandleListElements(settings, "ExpandedNodeList", el =>
            {
                long ID = long.Parse(el.Attribute("ID").Value.Substring(2));
                UserPackage package = handle.GetUserPackage(ID);
                // Packages that no longer resolve, or are not Actual, are left out, so their paths
                // are not restored.
                if (package != null && package.Actual)
                {
                    userSettings.SharedSettings.LastOpenPackagesPathIDs.Add(package.Path.ToIDList());
                }
            }
            );

            HandleListElements(settings, "ExpandedFavouriteNodeList", el =>
            {
                long ID = long.Parse(el.Attribute("ID").Value.Substring(2));
                UserPackage package = handle.GetUserPackage(ID);
                if (package != null && package.Actual)
                {
                    userSettings.SharedSettings.LastOpenFavouritePathIDs.Add(package.Path.ToIDList());
                }
            });

            ticks3 = watch.ElapsedTicks;

            HandleListElements(settings, "FavouriteNodeList", el =>
            {
                long ID = long.Parse(el.Attribute("ID").Value.Substring(2));
                UserPackage package = handle.GetUserPackage(ID);
                if (package != null && package.Actual)
                {
                    userSettings.FavouriteIDs.Add(package.Path.ToIDList());
                }
            });

            ticks4 = watch.ElapsedTicks;

            userSettings.SharedSettings.OnlyShowOwnSessionsUser = Tools.ParseXMLBoolElement(settings, "OnlyShowOwnSessions", false);

            if (handle.Settings != null)
            {
                // Application-wide settings override the defaults above when present.
                // OnlyShowOwnSessions is on if either the global setting or the user's own setting
                // asks for it.
                userSettings.SharedSettings.snapMinutes = (int)handle.Settings.SnapValue;
                userSettings.SharedSettings.AllowSessionOverlap = handle.Settings.AllowSessionOverlap;
                userSettings.SharedSettings.BookingWithoutTime = handle.Settings.BookingWithoutTime;
                userSettings.SharedSettings.OnlyShowOwnSessions = handle.Settings.GlobalSettings.OnlyShowOwnSessions || userSettings.SharedSettings.OnlyShowOwnSessionsUser;
            }
            userSettings.SharedSettings.SuppressUpdateHint = Tools.ParseXMLBoolElement(settings, "SuppressUpdateHint", false);

            if (settings.Element("UserValues") != null)
            {
                var elements = settings.Element("UserValues").Elements();

                foreach (var element in elements)
                {
                    // Each child of UserValues becomes one entry, with the element name as key and
                    // its text as value.
                    userSettings.SharedSettings.UserValues.Add(element.Name.ToString(), element.Value);
                }
            }

            userSettings.SharedSettings.ShowActualWork = Tools.ParseXMLBoolElement(settings, "ShowActualNodes", true);
            userSettings.SharedSettings.JustUserAP = Tools.ParseXMLBoolElement(settings, "JustUserAP", false);
            userSettings.SharedSettings.ShowHoursInNode = Tools.ParseXMLBoolElement(settings, "ShowHoursInNode", false);
            userSettings.SharedSettings.NoRequestAtEditNodeChange = Tools.ParseXMLBoolElement(settings, "NoRequestAtEditNodeChange", false);

            Trace.TraceInformation("Packages Loaded: " + XTApplication.packageLoadCount);
        }

        /// <summary>
        /// Loads the settings once per instance. Later calls return the same object, even if the
        /// stored XML has changed.
        /// </summary>
        public UserSettings GetEmployeeSettings(XTApplication handle)
        {
            if (userSettings == null)
            {
                LoadUserSettings(handle);
            }
            return userSettings;
        }

        /// <summary>
        /// Template with the five list elements that LoadUserSettings and StoreEmployeeSettings
        /// look up by name. It has no scalar flag elements.
        /// </summary>
        private XDocument GetEmptySettingsXML()
        {
            XDocument doc = new XDocument();
            XElement settings = new XElement("EmployeeSettings");
            doc.Add(settings);
            settings.Add(new XElement("HistoryNodeList"));
            settings.Add(new XElement("ExpandedNodeList"));
            settings.Add(new XElement("ExpandedFavouriteNodeList"));
            settings.Add(new XElement("FavouriteNodeList"));
            settings.Add(new XElement("UserValues"));
            return doc;
        }

        /// <summary>
        /// Starts from the stored XML so that elements this method does not touch are kept. Text
        /// that fails to parse is replaced by the empty template. Each list is then cleared and
        /// rewritten, and the flags are set.
        /// </summary>
        public void StoreEmployeeSettings(UserSettings settings, Entities ent = null)
        {
            XDocument doc;

            if (_entity.XMLSETTINGS != null)
            {
                try
                {
                    doc = XDocument.Parse(_entity.XMLSETTINGS);
                }
                catch(Exception ex)
                {
                    Trace.TraceError("Error loading User Settings: " + ex);
                    doc = GetEmptySettingsXML();
                }
            }
            else
            {
                doc = GetEmptySettingsXML();
            }

            var root = doc.Element("EmployeeSettings");

            //Save HistoryNodeList
            var history = root.Element("HistoryNodeList");

            history.RemoveAll();
            // The whole path is written, one entry per ID. LoadUserSettings later reads only the
            // last entry.
            foreach (var ID in settings.SharedSettings.LastPackagePathIDs)
            {
                XElement entry = new XElement("NE");
                entry.Add(new XAttribute("ID", PACKSTR + ID.ToString()));
                history.Add(entry);
            }

            //Save ExpandedNodeList
            var expanded = root.Element("ExpandedNodeList");

            expanded.RemoveAll();
            foreach (var path in settings.SharedSettings.LastOpenPackagesPathIDs)
            {
                XElement entry = new XElement("NE");
                // Only the final ID of each path is stored, for example path [3, 17, 42] is
                // written as PK42. The path is rebuilt from that package on load.
                entry.Add(new XAttribute("ID", PACKSTR + path.Last().ToString()));
                expanded.Add(entry);
            }

            //Save FavouriteExpandedNodeList
            var expandedFavourite = root.Element("ExpandedFavouriteNodeList");

            // A parsed document may lack this element, so it is created when missing instead of
            // cleared.
            if (expandedFavourite == null)
            {
                expandedFavourite = new XElement("ExpandedFavouriteNodeList");
                root.Add(expandedFavourite);
            }
            else
            {
                expandedFavourite.RemoveAll();
            }

            foreach (var path in settings.SharedSettings.LastOpenFavouritePathIDs)
            {
                XElement entry = new XElement("NE");
                entry.Add(new XAttribute("ID", PACKSTR + path.Last().ToString()));
                expandedFavourite.Add(entry);
            }

            //Save FavouriteNodeList
            var favouritespath = root.Element("FavouriteNodeList");
            favouritespath.RemoveAll();
            foreach (var path in settings.FavouriteIDs)
            {
                XElement entry = new XElement("NE");
                entry.Add(new XAttribute("ID", PACKSTR + path.Last().ToString()));
                favouritespath.Add(entry);
            }

            //Save user defined values
            var userValues = root.Element("UserValues");
            // Created when missing, like the favourite expansion list, before its children are
            // replaced.
            if (userValues == null)
            {
                userValues = new XElement("UserValues");
                root.Add(userValues);
            }
            userValues.RemoveAll();
            foreach (var entry in settings.SharedSettings.UserValues)
            {
                // Each key becomes an element name, so a key must be a valid XML name or the
                // XElement constructor throws.
                XElement el = new XElement(entry.Key, entry.Value);
                userValues.Add(el);
            }

            //Scalar Values
            Tools.SetXMLBoolElement(root, "ShowActualNodes", settings.SharedSettings.ShowActualWork);
            Tools.SetXMLBoolElement(root, "ShowFinishedNodes", settings.SharedSettings.ShowFinishedWork);
            Tools.SetXMLBoolElement(root, "JustUserAP", settings.SharedSettings.JustUserAP);
            Tools.SetXMLBoolElement(root, "ShowHoursInNode", settings.SharedSettings.ShowHoursInNode);
            Tools.SetXMLBoolElement(root, "NoRequestAtEditNodeChange", settings.SharedSettings.NoRequestAtEditNodeChange);
            Tools.SetXMLBoolElement(root, "OnlyShowOwnSessions", settings.SharedSettings.OnlyShowOwnSessionsUser);
            Tools.SetXMLBoolElement(root, "SuppressUpdateHint", settings.SharedSettings.SuppressUpdateHint);

            //write to stream and save
            StoreEmployeeXmlSetting(doc, ent);
        }

        /// <summary>
        /// Serializes the document with tab indentation and an XML declaration. Because a
        /// StringWriter reports UTF-16, the declaration names that encoding. The text is saved into
        /// the row and also copied into _entity, so later reads through this instance see it
        /// without reloading. A missing row raises ApplicationException and nothing is saved.
        /// </summary>
        public void StoreEmployeeXmlSetting(XDocument document, Entities ent = null)
        {
            StringWriter sw = new StringWriter();
            XmlWriterSettings xws = new XmlWriterSettings();
            xws.Indent = true;
            xws.IndentChars = "\t"; // to wanted Indent
            xws.ConformanceLevel = ConformanceLevel.Auto;
            xws.OmitXmlDeclaration = false;
            
            XmlWriter w = XmlWriter.Create(sw, xws);
            document.WriteTo(w);
            w.Flush();
            if (ent == null)
            {
                ent = XTDatabase.XTDatabase.GetContext();
            }

            var dBemp = ent.MITARBEI.Where(emp => emp.MITARBEITERID == AutoID).FirstOrDefault();

            if (dBemp == null)
            {
                throw new ApplicationException(Strings.Error_DataNotFound + " EmployeeID: " + AutoID);
            }
            var xmlString = sw.GetStringBuilder().ToString();
            dBemp.XMLSETTINGS = xmlString;

            ent.SaveChanges();

            // Updated only after SaveChanges succeeds, so a failed save leaves the in-memory text
            // unchanged.
            _entity.XMLSETTINGS = xmlString;
        }

        /// <summary>
        /// Collects the employee's wage rows that have no source ID and the listed source table,
        /// each wrapped as a PackageWage. If none exist, one default wage is returned instead, so
        /// the list is never empty.
        /// </summary>
        public ICollection<WageData> GetWages()
        {
            var ret = new List<WageData>();

            var ent = XTDatabase.XTDatabase.GetContext();
            var employee = GetDBObj(ent);

            if (employee != null)
            {
                ent.Entry(employee).Collection(d => d.SAETZE).Load();
                foreach (var dbWage in employee.SAETZE.Where(s => s.SOURCEID == null && s.SOURCETABLE == 5)) //SOURCE_SAETZE
                {
                    ret.Add(new PackageWage(dbWage));
                }
            }

            if (!ret.Any())
            {
                ret.Add(new PackageWage(InterfaceTools.GetNewDefaultWage()));
            }

            return ret;
        }

        public WageData GetWage(DateTime date)
        {
            // ValidFrom is inclusive and ValidUntil is exclusive. A date that falls in no period
            // returns null.
            return GetWages().FirstOrDefault(s => s.ValidFrom <= date && s.ValidUntil > date);
        }

        /// <summary>
        /// Reads the package IDs linked to this employee's row and resolves each through the
        /// application. Every result GetUserPackage returns is added, null included. A missing row
        /// gives an empty list.
        /// </summary>
        public IEnumerable<UserPackage> GetConnectedNodes(XTApplication app)
        {
            List<UserPackage> connectedNodes = new List<UserPackage>();

            Entities ent = XTDatabase.XTDatabase.GetContext();

            MITARBEI employee = GetDBObj(ent);

            if (employee != null)
            {
                var packages = ent.Entry(employee).Collection(d => d.ARBPAK).Query().Select(dbNode => dbNode.ARBEITSPAKETID);
                foreach (var packageID in packages)
                {
                    connectedNodes.Add(app.GetUserPackage(packageID));
                }
            }

            return connectedNodes;
        }
    }
}
