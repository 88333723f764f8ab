/*
 * Central object of an application that books work sessions and costs against a tree of packages.
 * Static setup builds the provider connection string from configuration, initialises the database
 * layer and loads the licence. Each instance owns an access and login session, lazily loaded
 * settings, an undo history of commands and a cache of UserPackage nodes keyed by ID. The tree
 * loaders query ARBPAK rows, where a null VATERID marks a root, reuse cached nodes before
 * constructing new ones, and attach children through SetChilds. BasicInit is meant to run before
 * anything opens a database context, and Login or AutoLogin before members that depend on the
 * logged-in user. TRACE is defined so the conditional Trace calls in this file are always compiled
 * in.
 */
#define TRACE

using CommonStrings;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Data.Entity;
using System.Data.Entity.Core.EntityClient;
using System.Diagnostics;
using System.DirectoryServices.ActiveDirectory;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using XTBaseData;
using XTCore.Access;
using XTCore.Commands;
using XTCore.Costs;
using XTCore.Employees;
using XTCore.Encryption;
using XTCore.Settings;
using XTDatabase;
using DalteRen;
using DalteRen.DataContracts;
using XTModel;

namespace XTCore
{
    public class XTApplication : INotifyPropertyChanged
    {
        #region Properties

        /// <summary>
        /// Static guard shared by all instances; it is set at the end of BasicInit so later calls
        /// return immediately.
        /// </summary>
        private static bool _initDone = false;
        /// <summary>
        /// Accumulated Stopwatch tick totals that TraceTicks and TraceTicksTimeSpan convert to
        /// milliseconds for reporting.
        /// </summary>
        public static long ticks1 = 0;
        public static long ticks2 = 0;
        public static long ticks3 = 0;
        public static long ticks4 = 0;
        public static long ticks5 = 0;
        public static int number1 = 0;
        public static int number2 = 0;
        public static int number3 = 0;
        /// <summary>
        /// Counts both cache misses in GetUserPackage and calls to AddToPackageStore, so it is a
        /// combined figure rather than a count of distinct nodes.
        /// </summary>
        public static int packageLoadCount = 0;

        /// <summary>
        /// Oldest command at index 0, newest at the end; StoreAndExecute caps it at 30 entries.
        /// </summary>
        protected List<ICommand> commandHistory = new List<ICommand>();
        /// <summary>
        /// Cache of nodes keyed by AutoID; GetUserPackage and the bulk loaders return entries from
        /// here instead of building a second node for the same ID.
        /// </summary>
        protected Dictionary<long, UserPackage> _packageStore = new Dictionary<long, UserPackage>();

        private AccessControl _accControl;
        protected XTLog _log;
        /// <summary>
        /// Null means the root list is not loaded yet, which GetProjects and the add and remove
        /// helpers use as their signal.
        /// </summary>
        protected List<UserPackage> _projects;

        //PerformanceCheck
        public static Stopwatch stopwatch1;
        public static Stopwatch stopwatch2;
        public static Stopwatch stopwatch3;

        #endregion Properties

        /// <summary>
        /// Convert Stopwatch ticks to milliseconds.
        /// </summary>
        public static double TicksToMilliseconds(long ticks)
        {
            // Stopwatch.Frequency is ticks per second, so the division gives seconds and the
            // factor 1000 gives milliseconds; at a frequency of 10,000,000, 25,000,000 ticks give
            // 2.5 s, i.e. 2500 ms.
            return (double)ticks / (double)Stopwatch.Frequency * 1000;
        }

        public static void TraceTicks(string Tag = "")
        {
            // Writes all five counters into one trace entry, prefixed by the tag, without
            // resetting them.
            Trace.TraceInformation(Tag + " - Ticks1: " + TicksToMilliseconds(ticks1) + " ms" + Environment.NewLine +
                                   "Ticks2: " + TicksToMilliseconds(ticks2) + " ms" + Environment.NewLine +
                                   "Ticks3: " + TicksToMilliseconds(ticks3) + " ms" + Environment.NewLine +
                                   "Ticks4: " + TicksToMilliseconds(ticks4) + " ms" + Environment.NewLine +
                                   "Ticks5: " + TicksToMilliseconds(ticks5) + " ms" + Environment.NewLine);
        }

        public static void TraceTicksTimeSpan(string Tag = "")
        {
            // Same five counters, formatted as TimeSpan values through the millisecond conversion.
            Trace.TraceInformation(Tag + " - Ticks1: " + TimeSpan.FromMilliseconds(TicksToMilliseconds(ticks1)) + Environment.NewLine +
                                   "Ticks2: " + TimeSpan.FromMilliseconds(TicksToMilliseconds(ticks2)) + " ms" + Environment.NewLine +
                                   "Ticks3: " + TimeSpan.FromMilliseconds(TicksToMilliseconds(ticks3)) + " ms" + Environment.NewLine +
                                   "Ticks4: " + TimeSpan.FromMilliseconds(TicksToMilliseconds(ticks4)) + " ms" + Environment.NewLine +
                                   "Ticks5: " + TimeSpan.FromMilliseconds(TicksToMilliseconds(ticks5)) + " ms" + Environment.NewLine);
        }

        #region global pools of object

        /// <summary>
        /// Static, so every XTApplication instance in the process gets the same lock object for a
        /// given project ID.
        /// </summary>
        protected static ConcurrentDictionary<int, object> _dictCreditHourLocks = new ConcurrentDictionary<int, object>();
        protected static ConcurrentDictionary<int, object> _dictNetCostLocks = new ConcurrentDictionary<int, object>();

        public static object GetCreditHourLock(int projectID)
        {
            // GetOrAdd returns the existing object when the ID is present, so all callers lock on
            // one instance per project; the newly allocated object is discarded in that case.
            return _dictCreditHourLocks.GetOrAdd(projectID, new object());
        }

        public static object GetNetCostLock(int projectID)
        {
            return _dictNetCostLocks.GetOrAdd(projectID, new object());
        }

        #endregion global pools of object

        #region Basic Methods

        public static void InitLog()
        {
            // Only a listener registered as LogListener that is a FileLogTraceListener is
            // adjusted; otherwise nothing changes.
            Microsoft.VisualBasic.Logging.FileLogTraceListener fileListener = Trace.Listeners["LogListener"]
                                                        as Microsoft.VisualBasic.Logging.FileLogTraceListener;

            if (fileListener != null)
            {
                // The log folder is resolved relative to the executing assembly's directory, not
                // the working directory.
                string logPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), Constants.LOGSUBPATH);
                if (Directory.Exists(logPath))
                {
                    fileListener.CustomLocation = logPath;
                }
                else
                {
                    // A missing folder is not created; the file listener is removed instead, so
                    // tracing goes only to the remaining listeners.
                    Trace.Listeners.Remove("LogListener");
                }
            }
        }

        public static void BasicInit()
        {
            // Once any instance has completed BasicInit, repeated calls do nothing.
            if (_initDone == true)
            {
                return;
            }

            // Read outside the try block, so a missing Entities connection string throws to the
            // caller before logging is set up or the licence is loaded.
            EntityConnectionStringBuilder entityConnection = new EntityConnectionStringBuilder(ConfigurationManager.ConnectionStrings["Entities"].ConnectionString);

            InitLog();

            try
            {
                bool embedded = false;
                // An absent or unparsable DBEmbedded setting leaves the embedded flag false.
                if (!Boolean.TryParse(System.Configuration.ConfigurationManager.AppSettings["DBEmbedded"], out embedded))
                {
                    embedded = false;
                }

                // Default database user, replaced only by a non-blank DBUser setting.
                string user = "PROJEKTXT";

                if (!string.IsNullOrWhiteSpace(System.Configuration.ConfigurationManager.AppSettings["DBUser"]))
                {
                    user = System.Configuration.ConfigurationManager.AppSettings["DBUser"];
                }

                string passWord = XTSettings.GetDbPassword();
                string connStr = "character set=UTF8;Database=" + XTSettings.DBPath + ";user id=" + user + ";password=" + passWord;
                // A 10-second connection timeout is always appended.
                connStr += ";Connection Timeout=10";

                if (embedded)
                {
                    // Embedded mode is selected through the ServerType=1 option of the provider
                    // string.
                    connStr += ";ServerType=1";
                }

                string disablepool = System.Configuration.ConfigurationManager.AppSettings["DisableConnectionPooling"];
                // Pooling is turned off only when the setting equals "true" in any letter case;
                // every other value keeps the provider default.
                if (!string.IsNullOrWhiteSpace(disablepool) && disablepool.ToLower() == "true")
                {
                    connStr += ";Pooling=false";
                }

                entityConnection.ProviderConnectionString = connStr;
                // The same provider string is kept on XTDatabase as well as being embedded in the
                // entity connection string.
                XTDatabase.XTDatabase.ProviderConnStr = connStr;

                // The password is masked before tracing; an empty password is skipped because
                // String.Replace throws on an empty search string.
                string hidePwdConnStr = string.IsNullOrEmpty(passWord) ? connStr : connStr.Replace(passWord, "*****");

                Trace.TraceInformation("Perform basic init with connectionstring: " + hidePwdConnStr);
                // The entity connection string wraps the provider string together with the model
                // metadata from the Entities entry.
                XTDatabase.XTDatabase.Init(entityConnection.ConnectionString);
            }
            catch (Exception e)
            {
                // Database errors are only traced; execution continues to the licence load and the
                // flag is still set, so a later BasicInit call will not retry.
                Trace.TraceError("Exception performing DB Init: " + e);
            }

            Trace.TraceInformation("Load Licence");
            // The licence load sits outside the try, so its exceptions propagate and leave
            // _initDone false.
            XTCore.Encryption.XTLicence.Instance.Load();

            _initDone = true;
        }

        public void StoreAndExecute(ICommand command)
        {
            try
            {
                // A command is recorded only after Execute succeeds, so a failed command never
                // becomes undoable.
                command.Execute();
                commandHistory.Add(command);

                //Limit rememberd actios to 30
                if (commandHistory.Count > 30)
                {
                    // Example: storing the 31st command makes the count 31, so index 0, the
                    // oldest, is dropped to return to 30.
                    commandHistory.RemoveAt(0);
                }
            }
            catch (Exception e)
            {
                // Failures are logged and rethrown; the history stays unchanged and no change
                // notification is raised.
                GetLog().AddLog(SharedConst.ACTION_ERROR, e.ToString());
                throw;
            }
            NotifyPropertyChanged("LastCommandHeader");
        }

        public string LastCommandHeader
        {
            get
            {
                // Empty string when no command has been stored.
                string header = "";
                if (commandHistory.Count > 0)
                {
                    header = commandHistory.Last().Header;
                }

                return header;
            }
        }

        public void UndoLastCommand(short actionID)
        {
            ICommand command = commandHistory.LastOrDefault();
            if (command == null)
            {
                return;
            }

            // Only the newest command can be undone, and only when the caller names its action ID,
            // so a stale request cannot undo a different action.
            if (command.GetActionID() != actionID)
            {
                throw new ApplicationException("Cannot undo. ActionIDs do not match");
            }

            Trace.TraceInformation("Undo Action with ID " + actionID);
            // The command leaves the history before Undo runs, so it is gone from the history even
            // if Undo throws.
            commandHistory.Remove(command);
            command.Undo();
            NotifyPropertyChanged("LastCommandHeader");
        }

        /// <summary>
        /// Access control object, created on first use.
        /// </summary>
        /// <value>The access.</value>
        public AccessControl Access
        {
            get
            {
                // Created on first access and reused; the AccessControl receives this instance.
                if (_accControl == null)
                {
                    _accControl = new AccessControl(this);
                }
                return _accControl;
            }
        }

        private XTSettings _settings;

        public XTSettings Settings
        {
            get
            {
                // The first Settings access creates the object and loads it with this instance as
                // context.
                if (_settings == null)
                {
                    _settings = new XTSettings();
                    _settings.LoadSettings(this);
                }

                return _settings;
            }
        }

        public Employee LoginUser
        {
            get
            {
                // Looked up on every access rather than cached; null whenever nobody is logged in.
                if (this.Access.IsLoggedIn)
                    return Employee.GetEmployee(Access.UserID);
                else
                    return null;
            }
        }

        public int Init()
        {
            return 0;
        }

        public int Login(string userName, string passWord)
        {
            // The LDAP flag from settings selects the authentication path; a non-negative result
            // counts as success.
            int result = Access.Login(userName, passWord, Settings.UseLDAPAuthentication);

            if (result >= 0)
            {
                // User settings are loaded only after success, because LoginUser is null before a
                // login.
                this.Settings.LoadUserSettings(LoginUser);
            }

            return result;
        }

        public void Logout()
        {
            this.Access.Logout();
        }

        public XTLog GetLog()
        {
            // Created on first request and kept for the lifetime of this instance.
            if (_log == null)
                _log = new XTLog(this);

            return _log;
        }

        public List<UserPackage> GetProjects()
        {
            // Loaded once; later calls return the same list until RefreshProjects or
            // BulkLoadRootNodes replaces it.
            if (_projects == null)
            {
                Entities context = XTDatabase.XTDatabase.GetContext();
                // Selects all roots, archived ones included, ordered by AKTUELL descending then by
                // name; no children are attached here.
                var collection = from p in context.ARBPAK
                                 where p.VATERID.HasValue == false
                                 orderby p.AKTUELL descending, p.NAME
                                 select p;

                _projects = new List<UserPackage>();

                foreach (ARBPAK p in collection)
                {
                    _projects.Add(new UserPackage(p, this));
                }
            }
            return _projects;
        }

        internal void RemoveFromProjects(UserPackage node)
        {
            // No-op while the root list is unloaded, since the next GetProjects call reads the
            // roots from the database anyway.
            if (_projects != null)
            {
                // Matches by AutoID, so every entry with that ID is removed, not only the same
                // object reference.
                _projects.RemoveAll(n => n.AutoID == node.AutoID);
            }
        }

        internal void AddToProjects(UserPackage node)
        {
            if (_projects != null)
            {
                _projects.Add(node);
            }
        }

        public void AddToPackageStore(UserPackage node)
        {
            // Indexer assignment replaces an existing entry with the same AutoID instead of
            // throwing on duplicates.
            _packageStore[node.AutoID] = node;
            packageLoadCount++;
        }

        public bool HasUserPackage(long autoID)
        {
            return _packageStore.ContainsKey(autoID);
        }

        protected void InternalHandleChilds(ICollection<ARBPAK> dbChilds, UserPackage parent, Entities ent)
        {
            // Deferred projection of the direct child IDs; its use in Contains below becomes a
            // single query for all grandchildren.
            IEnumerable<int> childIDList = dbChilds.Select(c => c.ARBEITSPAKETID);

            var allChilds = from p in ent.ARBPAK
                            where childIDList.Contains(p.VATERID.Value)
                            orderby p.AKTUELL descending, p.NAME
                            select p;

            // One database round trip fetches every grandchild; grouping by parent ID lets each
            // child take its own list without a query per child.
            var lookupChilds = allChilds.ToLookup(p => p.VATERID.Value);

            List<Package> newChildList = new List<Package>();

            foreach (ARBPAK child in dbChilds)
            {
                UserPackage tmpParent = null;
                // A cached node is reused for the child so the tree keeps one instance per ID.
                if (HasUserPackage(child.ARBEITSPAKETID))
                {
                    tmpParent = GetUserPackage(child.ARBEITSPAKETID);
                }
                else
                {
                    tmpParent = new UserPackage(child, parent, this);
                }

                //increase performance by reusing
                IEnumerable<ARBPAK> newChilds = lookupChilds[tmpParent.AutoID];

                List<Package> newChildChildList = new List<Package>();

                // A lookup yields an empty sequence for an absent key, so a child without children
                // simply gets an empty list.
                foreach (ARBPAK dbUpKid in newChilds)
                {
                    UserPackage newPackage = null;
                    if (HasUserPackage(dbUpKid.ARBEITSPAKETID))
                    {
                        newPackage = GetUserPackage(dbUpKid.ARBEITSPAKETID);
                    }
                    else
                    {
                        newPackage = new UserPackage(dbUpKid, tmpParent, this);
                    }

                    newChildChildList.Add(newPackage);

                    //Child childs will be loaded on demand
                }

                // Only two levels are attached here, the children and their children; deeper
                // levels are not loaded by this method.
                tmpParent.SetChilds(newChildChildList);
                newChildList.Add(tmpParent);
            }

            // The parent's children are replaced by this list, in the order of dbChilds.
            parent.SetChilds(newChildList);
        }

        public void BulkLoadRootNodes(bool withArchived)
        {
            Entities ent = XTDatabase.XTDatabase.GetContext();

            List<ARBPAK> dbRoots;

            if (withArchived)
            {
                // Include eagerly loads one level of children with the roots, so iterating
                // p.Childs below needs no extra query per root.
                dbRoots = (from p in ent.ARBPAK.Include(n => n.Childs)
                           where p.VATERID.HasValue == false
                           orderby p.AKTUELL descending, p.NAME
                           select p).ToList();
            }
            else
            {
                // Archived roots, flagged N in any letter case, are excluded.
                dbRoots = (from p in ent.ARBPAK.Include(n => n.Childs)
                           where p.VATERID.HasValue == false && p.AKTUELL.ToUpper() != "N"
                           orderby p.AKTUELL descending, p.NAME
                           select p).ToList();
            }

            // Replaces the root list without consulting the cache; roots and their children here
            // are always newly constructed.
            _projects = new List<UserPackage>(); ;

            foreach (ARBPAK p in dbRoots)
            {
                UserPackage root = new UserPackage(p, this);
                _projects.Add(root);

                //collection includes childs
                List<Package> childList = new List<Package>();
                foreach (ARBPAK child in p.Childs)
                {
                    // Each child is created with the root as parent; grandchildren are not
                    // attached.
                    childList.Add(new UserPackage(child, root, this));
                }
                root.SetChilds(childList);
            }
        }

        public void BulkLoadUserPackages(ICollection<long> IDs, Entities ent = null)
        {
            if (ent == null)
            {
                ent = XTDatabase.XTDatabase.GetContext();
            }

            // Archived packages, AKTUELL N in any case, are not returned even when their IDs are
            // requested.
            List<ARBPAK> newDBPackages = (from p in ent.ARBPAK.Include(n => n.Childs)
                                          where IDs.Contains(p.ARBEITSPAKETID) && p.AKTUELL.ToUpper() != "N"
                                          select p).ToList();

            List<long> parentIDs = new List<long>();

            foreach (ARBPAK np in newDBPackages)
            {
                // -1 stands for no parent, i.e. a root package.
                long parentID = np.VATERID ?? -1;
                if (parentID != -1 && !HasUserPackage(parentID))
                {
                    parentIDs.Add(parentID);
                }
            }

            if (parentIDs.Any())
            {
                // Uncached parents are loaded first, recursing up the tree, so parents are handled
                // before their children; a parent skipped as archived is instead loaded
                // individually by GetUserPackage below.
                BulkLoadUserPackages(parentIDs, ent);
            }

            foreach (ARBPAK uk in newDBPackages)
            {
                long parentID = uk.VATERID ?? -1;
                if (parentID != -1)
                {
                    // Resolved from the cache or, on a miss, from the database through Find.
                    UserPackage parent = GetUserPackage(parentID);
                    UserPackage thisNode = null;
                    if (!HasUserPackage(uk.ARBEITSPAKETID))
                    {
                        //Can only be  childnode
                        thisNode = new UserPackage(uk, parent, this);
                    }
                    else
                    {
                        thisNode = GetUserPackage(uk.ARBEITSPAKETID);
                    }

                    // Attaches this node's children and grandchildren with one extra query.
                    InternalHandleChilds(uk.Childs, thisNode, ent);
                }
                else
                {
                    UserPackage thisNode = null;
                    if (!HasUserPackage(uk.ARBEITSPAKETID))
                    {
                        // Root package: built without a parent.
                        thisNode = new UserPackage(uk, this);
                    }
                    else
                    {
                        thisNode = GetUserPackage(uk.ARBEITSPAKETID);
                    }
                    InternalHandleChilds(uk.Childs, thisNode, ent);
                }
            }
        }

        public UserPackage GetUserPackage(long autoID, Entities context = null)
        {
            // Stays null when no row with this ID exists.
            UserPackage returnValue = null;
            if (_packageStore.ContainsKey(autoID))
            {
                // A cache hit returns at once and is not counted as a load.
                return _packageStore[autoID];
            }
            packageLoadCount++;

            if (context == null)
            {
                context = XTDatabase.XTDatabase.GetContext();
            }

            // DbSet.Find checks entities already tracked by the context before querying the
            // database.
            ARBPAK dbpackage = context.ARBPAK.Find(autoID);
            if (dbpackage == null)
            {
                Trace.TraceInformation("Package " + autoID + " not found.");
                return returnValue;
            }

            long vaterID = dbpackage.VATERID ?? -1;
            if (vaterID != -1)
            {
                // Recurses up the parent chain until a cached node or a root is reached; example:
                // for package 7 under root 3 with neither cached, Find(7) runs, GetUserPackage(3)
                // builds root 3, then 7 is built with 3 as parent.
                UserPackage parent = GetUserPackage(vaterID, context);

                returnValue = new UserPackage(dbpackage, parent, this);
            }
            else
            {
                returnValue = new UserPackage(dbpackage, this);
            }

            return returnValue;
        }

        public void RefreshUserPackage(long autoID)
        {
            if (_packageStore.ContainsKey(autoID))
            {
                // A non-root node makes its parent reload its children before eviction; roots have
                // no parent to refresh.
                if (!_packageStore[autoID].IsRoot)
                {
                    _packageStore[autoID].Parent.RefreshChilds();
                }
                // After eviction the next GetUserPackage for this ID rebuilds the node from the
                // database.
                _packageStore.Remove(autoID);
            }
        }

        public void RemoveUserPackage(long autoID, bool withChilds = false)
        {
            if (_packageStore.ContainsKey(autoID))
            {
                if (withChilds)
                {
                    // Children are evicted first, depth-first, before the node itself.
                    foreach (UserPackage child in _packageStore[autoID].Childs)
                    {
                        RemoveUserPackage(child.AutoID, withChilds);
                    }
                }
                RefreshUserPackage(autoID);
            }
        }

        #endregion Basic Methods

        #region Core Methods

        public ICollection<Session> GetDailySessions(DateTime userDate, int employeeID = -1)
        {
            //Convert time of day 00:00:00 to 12:00:00 to avoid time change problems
            if (userDate.TimeOfDay.TotalHours == 0)
            {
                // Example: a date at 00:00 becomes 12:00 the same day, so converting from a zone
                // at UTC+2 gives 10:00 UTC on that day instead of 22:00 on the previous day.
                userDate = userDate.AddHours(12);
            }

            //Make unspecified. Times will be converted to UTC timespsamps
            userDate = DateTime.SpecifyKind(userDate, DateTimeKind.Unspecified);
            // The unspecified time is read as a time in the user's zone from settings and
            // converted to UTC for the session query.
            DateTime sessionDate = TimeZoneInfo.ConvertTime(userDate, Settings.UserTimeZone, TimeZoneInfo.Utc);

            // employeeID -1 is passed through unchanged; Session.GetDailySessions decides what it
            // means.
            return Session.GetDailySessions(this, sessionDate, employeeID);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(String info)
        {
            // Nothing is raised when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #endregion Core Methods

        #region ContractAPI

        public ICollection<Employee> GetVisibleEmployees()
        {
            List<Employee> resultCollection = new List<Employee>();

            // Read access on staff columns yields every employee; otherwise only the logged-in
            // user is returned.
            if (Access.StaffColumns.HasReadAccess)
            {
                resultCollection.AddRange(Employee.GetAllEmployees());
            }
            else
            {
                resultCollection.Add(Employee.GetEmployee(Access.UserID));
            }

            return resultCollection;
        }

        public Session CreateSessionByID(int sessionID)
        {
            // The package is resolved through the cache so the session shares its node instance
            // with the tree.
            ARBSIT dbSession = XTDatabase.XTDatabase.GetContext().ARBSIT.Where(s => s.ARBEITSSITZUNGSID == sessionID).FirstOrDefault();
            UserPackage pack = GetUserPackage(dbSession.ARBEITSPAKETID);
            return new Session(dbSession, pack);
        }

        public Cost CreateCostByID(int costID)
        {
            COSTS dbCost = XTDatabase.XTDatabase.GetContext().COSTS.Where(c => c.AUTOID == costID).FirstOrDefault();
            UserPackage pack = GetUserPackage(dbCost.NODEID);
            return new Cost(dbCost, pack);
        }

        public void RefreshProjects(bool clearStore = false)
        {
            if (clearStore)
            {
                // Clearing the cache forces every node to be rebuilt; the root reload then honours
                // the ShowFinishedWork setting.
                _packageStore.Clear();
                BulkLoadRootNodes(Settings.ShowFinishedWork);
            }
            else
            {
                // Without clearing, only the root list is re-read, archived roots included, and
                // cached nodes stay as they are.
                _projects = null;
                GetProjects();
            }
        }

        public ICollection<PackageLists> Search(SearchNodesData searchCond)
        {
            List<PackageLists> results = new List<PackageLists>();

            Entities ent = XTDatabase.XTDatabase.GetContext();

            IQueryable<ARBPAK> qPackages = from node in ent.ARBPAK select node;

            // When finished work is hidden, only nodes whose AKTUELL is exactly "Y" are searched.
            if (Settings.ShowFinishedWork == false)
            {
                qPackages = from node in qPackages
                            where node.AKTUELL == "Y"
                            select node;
            }

            string[] searchStrings;
            if (!searchCond.ExplicitSearch)
            {
                // Example: "alpha, beta" splits on spaces and commas into "alpha" and "beta";
                // ExplicitSearch keeps the whole text as a single term.
                searchStrings = searchCond.SearchText.Split(new string[] { " ", ",", }, StringSplitOptions.RemoveEmptyEntries);
            }
            else
            {
                searchStrings = new string[] { searchCond.SearchText };
            }

            List<ARBPAK> foundPackages = new List<ARBPAK>();
            bool firstTerm = true;
            foreach (string searchStr in searchStrings)
            {
                List<ARBPAK> dbPackages = new List<ARBPAK>();

                if (searchCond.CaseSensitive)
                {
                    dbPackages = qPackages.Where(node => node.NAME.Contains(searchStr)).ToList();
                }
                else
                {
                    // Case-insensitive matching upper-cases both the name and the term.
                    dbPackages = qPackages.Where(node => node.NAME.ToUpper().Contains(searchStr.ToUpper())).ToList();
                }

                // The first term always seeds the result; later terms either add their matches
                // (OR) or intersect with it (AND), so with AND the terms a and b keep only
                // packages matched by both.
                if (searchCond.ConnectOr || firstTerm)
                {
                    foundPackages.AddRange(dbPackages);
                    firstTerm = false;
                }
                else
                {
                    // Intersection compares ARBEITSPAKETID, so rows from separate queries count as
                    // the same package.
                    foundPackages = foundPackages
                            .Intersect(dbPackages, new EqualityComparer<ARBPAK>((p1, p2) => p1.ARBEITSPAKETID == p2.ARBEITSPAKETID))
                            .ToList();
                }
            }

            //make unique
            foundPackages = foundPackages.GroupBy(data => data.ARBEITSPAKETID).Select(gr => gr.First()).ToList();

            // Highest package IDs come first in the result.
            foundPackages = foundPackages.OrderByDescending(data => data.ARBEITSPAKETID).ToList();

            foreach (ARBPAK dbpackage in foundPackages)
            {
                Trace.TraceInformation("Adding found node: " + dbpackage.NAME);
                // Each hit is resolved through the cache, building missing parents on the way,
                // before the access check.
                UserPackage testnode = GetUserPackage(dbpackage.ARBEITSPAKETID, ent);

                // Only nodes the current user may read are returned.
                if (testnode.AccDescriptor.HasReadAccess())
                {
                    //transform to dc and add to list
                    PackageLists datacontract = new PackageLists();
                    // HasChilds and the path text are taken from the live node and set on the
                    // contract after cloning.
                    datacontract.Node = testnode.Clone();
                    datacontract.Node.HasChilds = testnode.HasChildren;

                    datacontract.PackagePath = testnode.Path.ToString();

                    if (searchCond.ParentID != null)
                    {
                        // With a ParentID, a hit is kept only if that ID lies on its path, i.e.
                        // the hit is inside that subtree.
                        if (testnode.PathIDs.Contains((int)searchCond.ParentID))
                        {
                            results.Add(datacontract);
                        }
                    }
                    else
                    {
                        results.Add(datacontract);
                    }
                }
            }

            return results;
        }

        public int AutoLogin(string windowsUserName, string domain)
        {
            string compDomain = string.Empty;
            try
            {
                // The machine's domain; when it has no Active Directory domain, the user domain
                // from the environment is used instead.
                compDomain = Domain.GetComputerDomain().Name;
            }
            catch (ActiveDirectoryObjectNotFoundException)
            {
                compDomain = Environment.UserDomainName;
            }
            catch (ActiveDirectoryOperationException)
            {
                compDomain = Environment.UserDomainName;
            }
            catch (Exception e)
            {
                Trace.TraceInformation(e.ToString());
                // Any other failure while reading the domain refuses auto login.
                return -1;
            }

            Trace.TraceInformation("Check Auto login for " + domain + "/" + windowsUserName + " against domain " + compDomain);

            // Exact, case-sensitive comparison; a mismatch refuses auto login.
            if (compDomain != domain)
            {
                return -1;
            }

            // Fast logon must be enabled in the global settings; otherwise the result is -1.
            if (Settings.GlobalSettings.AllowFastLogon)
            {
                int autologonResult = Access.AutoLogin(windowsUserName);
                if (autologonResult >= 0)
                {
                    // As in Login, user settings load only after a successful logon.
                    Settings.LoadUserSettings(LoginUser);
                    Trace.TraceInformation("Auto login for " + domain + "/" + windowsUserName + "successful");
                }
                return autologonResult;
            }
            else
            {
                Trace.TraceInformation("Auto login for " + domain + "/" + windowsUserName + " not allowed");
            }

            return -1;
        }

        public ICollection<PackageData> GetFavourites()
        {
            // Each favourite is stored as a path of node IDs whose last ID is the favourite node
            // itself.
            ICollection<ICollection<int>> dbcol = this.Settings.UserSettings.FavouriteIDs;
            List<PackageData> favsCollection = new List<PackageData>();

            foreach (ICollection<int> path in dbcol)
            {
                PackageData newdata = new PackageData();
                // Fills a new PackageData from the node for the last ID of the path.
                InterfaceTools.CloneForType<PackageData>(GetUserPackage(path.Last()), newdata);
                favsCollection.Add(newdata);
            }

            return favsCollection;
        }

        public bool SendExceededReport2(int responsibleID, SessionData session, string additionalInfo, int restrictingNodeID)
        {
            try
            {
                string mailSubject = "Debit hours exceeded report from {0} in <{1}>";
                string mailGreeting = "Dear {0},";
                string mailBody = "User {0} was not able to perform booking in node <{1}> due to debit hour restrictions in node <{2}>";
                string hours = "Debit hours in node: {0:F2}\r\nCredit hours in node: {1:F2} \r\nAvailable hours: {2:F2}\r\nRequested hours: {3:F2}\r\nDiff: {4:F2}";
                string additional = "The user requests your assistance as project responsible for node <{0}>";
                string projMess = "ProjektXT URL for path: {0}";
                string themessage = "Session description: {0}";
                string message = "Additional message from user:";

                Employee responsible = Employee.GetEmployee(responsibleID);
                Employee user = Employee.GetEmployee(session.EmployeeID);
                UserPackage restrNode = GetUserPackage(restrictingNodeID);
                UserPackage packageNode = GetUserPackage(session.PackageID);

                // The parameterless constructor takes host and delivery settings from the
                // application's mail configuration.
                SmtpClient smtp = new SmtpClient();

                // The responsible's address is checked before any message is built; a failure
                // lands in the catch and returns false.
                if (!InterfaceTools.IsValidEmail(responsible.ContactBusiness.MailAdr))
                {
                    throw new ApplicationException(String.Format(CommonStrings.Strings.Error_InvalidMailAddress,responsible.ContactBusiness.MailAdr));
                }

                // The mail is sent in the name of the user who hit the limit.
                MailAddress fromAddress = new MailAddress(user.ContactBusiness.MailAdr, user.DisplayName);
                MailAddress toAddress = new MailAddress(responsible.ContactBusiness.MailAdr, responsible.DisplayName);
                MailMessage msg = new MailMessage(fromAddress, toAddress);
                msg.Subject = string.Format(mailSubject, user.DisplayName, packageNode.Path.ToString());
                msg.Body = string.Format(mailGreeting, responsible.DisplayName) + Environment.NewLine;
                msg.Body = msg.Body + string.Format(mailBody, user.DisplayName, packageNode.Path.ToString(), restrNode.Path.ToString()) + Environment.NewLine + Environment.NewLine;
                // Available hours are debit minus credit of the restricting node; example: debit
                // 40 and credit 38.5 leave 1.5, so a 3-hour request shows a diff of 1.5.
                decimal avail = restrNode.DebitHours - restrNode.CreditHours;
                msg.Body = msg.Body + String.Format(hours, restrNode.DebitHours, restrNode.CreditHours, avail, session.Hours, session.Hours - avail)
                           + Environment.NewLine + Environment.NewLine;
                // The assistance request and path link name the responsible node derived from the
                // booked node, which may differ from the restricting node.
                UserPackage responsNode = Tools.GetResponsibleNode(packageNode);
                msg.Body = msg.Body + String.Format(additional, responsNode.Path.ToString()) + Environment.NewLine;
                msg.Body = msg.Body + string.Format(projMess, "projektxt:" + WebUtility.UrlEncode(responsNode.Path.ToString())) + Environment.NewLine;
                msg.Body = msg.Body + String.Format(themessage, session.Description) + Environment.NewLine + Environment.NewLine;

                msg.Body = msg.Body + message + Environment.NewLine + additionalInfo + Environment.NewLine;

                smtp.Send(msg);

            }
            catch (Exception e)
            {
                // Every failure, from validation to sending, is traced, logged and reported as
                // false instead of being thrown.
                string error = "Error sending exceeded report mail to responsible. " + e.ToString();
                Trace.TraceError(error);
                GetLog().AddLog(SharedConst.ACTION_ERROR, error);
                return false;
            }

            return true;
        }

        public void SendExceededReport(int responsibleID, SessionData session, string additionalInfo, int restrictingNodeID)
        {
            // The success flag from SendExceededReport2 is discarded.
            SendExceededReport2(responsibleID, session, additionalInfo, restrictingNodeID);
        }

        public List<AccessEntityData> GetNodeAccessList(int nodeID)
        {
            UserPackage package = GetUserPackage(nodeID);
            // Only local admins of the node may read its access list; everyone else gets a
            // SecurityException.
            if (package.AccDescriptor.HasLocalAdminAccess() == true)
            {
                return AccessControl.GetNodeAccessList(package, this).Select(ac => ac.GetDataContract()).ToList();
            }
            else
            {
                throw new SecurityException(Strings.Error_Access);
            }
        }

        public List<PackageLists> GetLastBooked(int count)
        {
            // Each node from UserPackage.GetLastBooked is turned into list data with the flag
            // true.
            return UserPackage.GetLastBooked(this, count).ToList().Select(node => node.GetListData(true)).ToList();
        }

        #endregion ContractAPI
    }
}
