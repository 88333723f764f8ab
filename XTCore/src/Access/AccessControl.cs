/*
 * Holds who is logged in and the rights read for that employee from ZUGRIFFE rows. Every
 * successful login, whether by stored hash, LDAP bind or name alone, ends in HandleLoginSuccess,
 * which sets the user ID, builds the column lists and reads GlobalRights from the row whose
 * TABLEID, SPALTENID and FIELDID are all zero. GetRecords caches the employee's rows, Logout
 * clears all of this state, and the column-list properties throw until FillAccessList has run.
 * Static helpers manage MITARBEI password hashes and build a node's access list by recursing from
 * the node up to the root and merging local, table and global codes.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.DirectoryServices;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using XTCore.Employees;
using XTDatabase;
using DalteRen.DataContracts;
using XTModel;

namespace XTCore.Access
{
public class AccessControl
    {
        /// <summary>
        /// Zero means nobody is logged in; IsLoggedIn and GetRecords both test it, and Logout
        /// resets it to zero.
        /// </summary>
        protected long _userID;
        protected XTApplication _app;

        /// <summary>
        /// Cache of this employee's ZUGRIFFE rows; null means the next GetRecords call queries the
        /// database again.
        /// </summary>
        protected ICollection<ZUGRIFFE> EmployeeRecords;
        /// <summary>
        /// The five column lists stay null until FillAccessList runs and go back to null on Logout;
        /// their properties throw SecurityException while null.
        /// </summary>
        protected PPAccColumnList _packageColumns;
        protected StaffAccColumnList _staffColumns;
        protected SessionAccColumnList _sessionColumns;
        protected CustomerAccColumnList _customerColumns;
        protected CostAccColumnList _costColumns;
        /// <summary>
        /// Concatenated right codes from the employee's all-zero ZUGRIFFE row; empty when no such
        /// row exists and null after Logout.
        /// </summary>
        public string GlobalRights;

        public long UserID { get { return _userID; } }
        public AccessControl(XTApplication app)
        {
            _app = app;
        }
        public bool IsLoggedIn
        {
            get { return _userID != 0; }
        }
        /// <summary>
        /// Active employees only (ARCHIVE equal to "N"), ordered by NAME; each read runs a fresh
        /// query.
        /// </summary>
        public static List<string> LoginList
        {
            get
            {
                var names = new List<string>();
                foreach (string item in XTDatabase.XTDatabase.GetContext().MITARBEI.Where(e => e.ARCHIVE == "N").OrderBy(e => e.NAME).Select(e => e.NAME))
                    names.Add(item);
                return names;
            }
        }
        public PPAccColumnList PackageColumns
        {
            get
            {
                if (_packageColumns == null)
                    throw new SecurityException(CommonStrings.Strings.Error_LoginRequired);
                return _packageColumns;
            }
        }
        public StaffAccColumnList StaffColumns
        {
            get
            {
                if (_staffColumns == null)
                    throw new SecurityException(CommonStrings.Strings.Error_LoginRequired);
                return _staffColumns;
            }
        }
        public CustomerAccColumnList CustomerColumns
        {
            get
            {
                if (_customerColumns == null)
                    throw new SecurityException(CommonStrings.Strings.Error_LoginRequired);
                return _customerColumns;
            }
        }
        public SessionAccColumnList SessionColumns
        {
            get
            {
                if (_sessionColumns == null)
                    throw new SecurityException(CommonStrings.Strings.Error_LoginRequired);
                return _sessionColumns;
            }
        }
        public CostAccColumnList CostColumns
        {
            get
            {
                if (_costColumns == null)
                    throw new SecurityException(CommonStrings.Strings.Error_LoginRequired);
                return _costColumns;
            }
        }

        /// <summary>
        /// Needs a positive UserID, because GetRecords throws otherwise; the column lists receive
        /// this instance so they can read its records.
        /// </summary>
        public void FillAccessList()
        {
            _packageColumns = new PPAccColumnList(this);
            _staffColumns = new StaffAccColumnList(this);
            _customerColumns = new CustomerAccColumnList(this);
            _sessionColumns = new SessionAccColumnList(this);
            _costColumns = new CostAccColumnList(this);


            // Fill Global Access
            var globalAccess = GetRecords(false).Where(r => r.TABLEID == 0 && r.SPALTENID == 0 && r.FIELDID == 0).Select(r=> r.TYP);
            // Single throws if the employee has more than one all-zero row; with none,
            // GlobalRights becomes empty and every Contains check returns false.
            GlobalRights = globalAccess.Count() == 0 ? string.Empty : globalAccess.Single();

        }
        /// <summary>
        /// Leaves _userID at zero, so the instance counts as logged out until a login sets it.
        /// </summary>
        public AccessControl()
        {

        }
        /// <summary>
        /// Sets the ID without loading rights; FillAccessList must run before the column lists or
        /// GlobalRights are usable.
        /// </summary>
        public AccessControl(long UserID)
        {
            _userID = UserID;
        }

        /// <summary>
        /// Only drops the cache; the column lists and GlobalRights keep their values until
        /// FillAccessList runs again.
        /// </summary>
        public void RefreshRecords()
        {
            this.EmployeeRecords = null;
        }
        /// <summary>
        /// Returns the cached list unless it is null or reload is true; either condition triggers a
        /// new query for the rows matching UserID.
        /// </summary>
        public ICollection<ZUGRIFFE> GetRecords(bool reload = false)
        {
            Entities ctx;
            if (this.EmployeeRecords == null | reload)
            {
                if (this.UserID > 0)
                {
                    ctx = XTDatabase.XTDatabase.GetContext();
                    this.EmployeeRecords = ctx.ZUGRIFFE.Where(e => e.MITARBEITERID == this.UserID).ToList();
                }
                else
                {
                    // Reached for zero or negative IDs, so rights cannot be loaded before a login
                    // or a constructor has supplied an ID.
                    throw new ArgumentOutOfRangeException("User not logged in. Cannot request access records");
                }
            }
            return this.EmployeeRecords;

        }

        /// <summary>
        /// Order matters: the ID must be set before FillAccessList, because GetRecords reads it;
        /// the employee is reloaded afterwards.
        /// </summary>
        public void HandleLoginSuccess(int userID)
        {
            _userID = userID;
            FillAccessList();
            Employees.Employee.ReloadEmployee(userID);
        }
        /// <summary>
        /// Logs in by name alone, with no password, matching case-insensitively among active
        /// employees. Returns the employee ID, or -1 when no active employee or several active
        /// employees share the name.
        /// </summary>
        public int AutoLogin(string userName)
        {
            var result = -1;

            // Any previous session is cleared first, so a failed attempt leaves the instance
            // logged out.
            if (IsLoggedIn)
                this.Logout();

            // Get User from DB and check authentication 
            var mitarbeite = from d in XTDatabase.XTDatabase.GetContext().MITARBEI
                             where d.NAME.ToLower() == userName.ToLower()
                             where d.ARCHIVE == "N"
                             select new { d.MITARBEITERID };



            // Requiring exactly one match keeps Single below from throwing; each Single call runs
            // the query again.
            if (mitarbeite.Count() == 1)
            {
                HandleLoginSuccess(mitarbeite.Single().MITARBEITERID);
                result = mitarbeite.Single().MITARBEITERID;
            }
            return result;
        }

        /// <summary>
        /// Returns the employee ID on success, -1 when the name is unknown or the password does not
        /// match, and the LoginArchived status code for archived employees. Names match
        /// case-insensitively, and Single throws if several employees share a name.
        /// </summary>
        public int Login(string userName, string passWord, bool LDAPAuth)
        {
            var result = -1;

            if (IsLoggedIn)
                this.Logout();

            // Get User from DB and check authentication 
            var mitarbeite = from d in XTDatabase.XTDatabase.GetContext().MITARBEI
                             where d.NAME.ToLower() == userName.ToLower()
                             select new { d.MITARBEITERID, d.PASSWORT, d.ALWAYSUSEXTPASSWORD, d.ARCHIVE };

            if (mitarbeite.Any())
            {
                if (mitarbeite.Single().ARCHIVE != "N")
                    result = (int) Login_Status.LoginArchived;
                else
                {
                    bool pwCorrect = false;
                    // LDAP is used only when the caller asks for it and the employee's
                    // ALWAYSUSEXTPASSWORD flag is "N"; otherwise the stored hash is compared.
                    if (LDAPAuth && mitarbeite.Single().ALWAYSUSEXTPASSWORD == "N") 
                    {
                        // Authentication via LDAP to MS Active Directory
                        var ldaphost = ConfigurationManager.AppSettings["LDAPHost"];
                        var securepassword = new SecureString();
                        DirectoryEntry directoryEntry = null;
                        IntPtr unmanagedString = IntPtr.Zero;
                        foreach (char c in passWord)
                        {
                            securepassword.AppendChar(c);
                        }
                        securepassword.MakeReadOnly();

                        unmanagedString = Marshal.SecureStringToBSTR(securepassword);
                        try
                        {
                            directoryEntry = new DirectoryEntry("LDAP://" + ldaphost, userName, Marshal.PtrToStringBSTR(unmanagedString));

                                // Reading NativeObject forces the bind against the directory; a
                                // rejected name or password throws here and lands in the catch,
                                // leaving pwCorrect false.
                                object nativeObject = directoryEntry.NativeObject;
                            
                            // An empty password binds anonymously, which proves nothing.
                            pwCorrect = passWord.Length > 0;
                        }
                        catch (Exception)
                        {
                            pwCorrect = false;
                        }
                        finally
                        {
                            directoryEntry.Close();
                            directoryEntry.Dispose();
                        }

                    }
                    else
                    {
                        // Authentication with XT pw from DB field
                        var sha = new SHA256Managed();
                        // Encoding.Default is the system code page on .NET Framework, so hashes
                        // match only while that code page and the matching steps in CheckPassword
                        // and SetPasswordInDB stay the same.
                        var hc = Encoding.Default.GetBytes(passWord);
                        // Hex of the SHA-256 digest, without dashes and in uppercase: digest bytes
                        // 0xAB, 0x0C give "AB-0C" and then "AB0C", which makes 64 characters for
                        // the full hash.
                        var ausOrdner = BitConverter.ToString(sha.ComputeHash(hc)).Replace("-", "").ToUpper();
                        // Plain string comparison, so the stored value must be in the same
                        // uppercase form.
                        if (ausOrdner == mitarbeite.Single().PASSWORT)
                        {
                            pwCorrect = true;
                        }
                    }
                    if (pwCorrect)
                    {
                        HandleLoginSuccess(mitarbeite.Single().MITARBEITERID);
                        // HandleLoginSuccess has just set _userID, so this returns the same ID
                        // that was looked up.
                        result = (int)_userID;
                    }

                }

            }

            return result;
        }

        /// <summary>
        /// Checks against the stored hash of the current _userID only, whatever the
        /// ALWAYSUSEXTPASSWORD flag says; returns false when no employee has that ID.
        /// </summary>
        public bool CheckPassword(string password)
        {
            bool result;
            // Check if password is correct
            var mitarbeite = from d in XTDatabase.XTDatabase.GetContext().MITARBEI
                             where d.MITARBEITERID == this._userID
                             select new { d.MITARBEITERID, d.PASSWORT, d.ALWAYSUSEXTPASSWORD, d.ARCHIVE };

            if (!mitarbeite.Any())
                return false;

            result = false;
            var sha = new SHA256Managed();
            var hc = Encoding.Default.GetBytes(password);
            // Same hashing steps as Login, so a password accepted there is accepted here.
            var ausOrdner = BitConverter.ToString(sha.ComputeHash(hc)).Replace("-", "").ToUpper();
            if (ausOrdner == mitarbeite.Single().PASSWORT) 
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// False when no employee matches the name or the stored PASSWORT is null or empty; a name
        /// shared by several employees makes Single throw.
        /// </summary>
        public static bool HasPassword (string userName)
        {
            var result = true;
            var mitarbeite = from d in XTDatabase.XTDatabase.GetContext().MITARBEI
						  where d.NAME.ToLower() == userName.ToLower()
						  select new { d.PASSWORT};

            if (!mitarbeite.Any())
                return false;

            if (string.IsNullOrEmpty(mitarbeite.Single().PASSWORT))
                result = false;

            return result;
        }

        /// <summary>
        /// With onlyIfEmpty (the default), an existing password is kept and only a warning is
        /// traced; pass false to overwrite it.
        /// </summary>
        public static void SetPasswordInDB(string login, string newPw, bool onlyIfEmpty = true)
        {
            if (onlyIfEmpty && HasPassword(login))
            {
                Trace.TraceWarning("Password was not overwritten for " + login);
                return;
            }
            var ctx = XTDatabase.XTDatabase.GetContext();

            var emp = ctx.MITARBEI.Where(e => e.NAME.ToLower() == login.ToLower() ).FirstOrDefault();

            // An empty or null newPw stores an empty string, which HasPassword then reports as no
            // password.
            if (!string.IsNullOrEmpty(newPw))
            {
                var sha = new SHA256Managed();
                byte[] hc = Encoding.Default.GetBytes(newPw);
                // Builds step by step the same uppercase hex form that Login compares against.
                var hashed = BitConverter.ToString(sha.ComputeHash(hc));
                hashed = hashed.Replace("-", "");
                hashed = hashed.ToUpper();
                emp.PASSWORT = hashed;
            }
            else
            {
                emp.PASSWORT = string.Empty;
            }

            ctx.SaveChanges();
        }

        /// <summary>
        /// These are substring checks on GlobalRights; they throw while GlobalRights is null, that
        /// is, before FillAccessList or after Logout.
        /// </summary>
        public bool IsSupervisor
        {
            get
            {
                return GlobalRights.Contains(Constants.ACC_SUPERVISOR);
            }
        }
        public bool HasAccountancyAccess
        {
            get
            {
                return GlobalRights.Contains(Constants.ACC_ACCOUNTANCY);
            }
        }
        public bool HasWebAccess
        {
            get
            {
                return GlobalRights.Contains(Constants.ACC_WEB);
            }
        }
        public bool HasCostAccess
        {
            get
            {
                return GlobalRights.Contains(Constants.ACC_COSTS);
            }
        }

        /// <summary>
        /// Resets every piece of per-user state, so the column properties throw again and
        /// IsLoggedIn turns false.
        /// </summary>
        public void Logout()
        {
            _userID = 0;
            EmployeeRecords = null;
            _packageColumns = null;
            _staffColumns = null;
            _sessionColumns = null;
            _customerColumns = null;
            _costColumns = null;
            GlobalRights = null;
        }

        /// <summary>
        /// Snapshot of the four global flags for the data contract; it reads GlobalRights, so
        /// rights must already be loaded.
        /// </summary>
        public AccessGlobalData GetDataContract()
        {
            var acc = new AccessGlobalData();
            acc.HasAccountancyAccess = this.HasAccountancyAccess;
            acc.HasCostAccess = this.HasCostAccess;
            acc.HasSupervisorAccess = this.IsSupervisor;
            acc.HasWebAccess = this.HasWebAccess;
            return acc;
        }

        /// <summary>
        /// Writes the all-zero ZUGRIFFE row for this instance's UserID, creating it when missing,
        /// then reloads the cached rights so GlobalRights matches what was saved.
        /// </summary>
        public void ApplyGlobalChanges(AccessGlobalData globalAccess)
        {
            var recordNew = false;
            var ctx = XTDatabase.XTDatabase.GetContext();
            var rbxAcc = ctx.ZUGRIFFE.Where(e => e.MITARBEITERID == this.UserID && e.TABLEID == 0 && e.SPALTENID == 0 && e.FIELDID == 0).SingleOrDefault();
            if (rbxAcc == null)
            {
                rbxAcc = new ZUGRIFFE();
                rbxAcc.MITARBEITERID = Convert.ToInt32(this.UserID);
                rbxAcc.TABLEID = 0;
                rbxAcc.SPALTENID = 0;
                rbxAcc.FIELDID = 0;
                recordNew = true;
            }
            // Codes are appended in a fixed order: accountancy, costs, supervisor, web. With
            // accountancy and web set, TYP becomes ACC_ACCOUNTANCY followed by ACC_WEB; with no
            // flag set, it is empty and every Has property reads false.
            string newCode = string.Empty;
            if (globalAccess.HasAccountancyAccess)
                newCode += Constants.ACC_ACCOUNTANCY.ToString();
            if (globalAccess.HasCostAccess)
                newCode += Constants.ACC_COSTS.ToString();
            if (globalAccess.HasSupervisorAccess)
                newCode += Constants.ACC_SUPERVISOR.ToString();
            if (globalAccess.HasWebAccess)
                newCode += Constants.ACC_WEB.ToString();
            rbxAcc.TYP = newCode;
            if (recordNew)
                ctx.ZUGRIFFE.Add(rbxAcc);
            ctx.SaveChanges();

            // Clearing the cache is needed because FillAccessList reads through GetRecords, which
            // would otherwise return the rows loaded before the save.
            this.EmployeeRecords = null;
            this.FillAccessList();
        }

        /// <summary>
        /// Loads the employee's own AccessControl, then asks the node's package for that employee's
        /// descriptor.
        /// </summary>
        public static AccessEntityData GetEmployeeNodeAccess(int employeeID, int nodeID, XTApplication app)
        {
            
            var ac = Employees.Employee.GetEmployee(employeeID).GetEmployeeAccess();
            var astPackage = app.GetUserPackage(nodeID, null);
            return astPackage.GetAccDescriptor(ac).GetDataContract();
        }
        /// <summary>
        /// Builds one AccessPackage per employee with rights on the node. The root combines its
        /// local rows (TABLEID 3, FIELDID equal to the node's AutoID) with table rows (TABLEID 2)
        /// and global rows (TABLEID 0). Every other node first builds its parent's list by
        /// recursion, so the database is queried at each level up to the root.
        /// </summary>
        public static List<AccessPackage> GetNodeAccessList(Package node, XTApplication app)
        {
            Entities ctx = XTDatabase.XTDatabase.GetContext();
            List<AccessPackage> packages = new List<AccessPackage>();

            if (node.IsRoot)
            {
                var tableAccess = ctx.ZUGRIFFE.Where(dataset => dataset.TABLEID == 2 && dataset.SPALTENID == 0 && dataset.FIELDID == 0).ToList();

                var globalAccess = ctx.ZUGRIFFE.Where(dataset => dataset.TABLEID == 0 && dataset.SPALTENID == 0 && dataset.FIELDID == 0).ToList();

                // Each local row on the root becomes an entry carrying the same employee's table
                // and global codes, or empty strings when the employee has none.
                foreach (ZUGRIFFE dbAcc in ctx.ZUGRIFFE.Where(dataset => dataset.TABLEID == 3 && dataset.SPALTENID == 0 && dataset.FIELDID == node.AutoID))
                {
                    var tableCode = tableAccess.Any(ta => ta.MITARBEITERID == dbAcc.MITARBEITERID) ? tableAccess.Single(ta => ta.MITARBEITERID == dbAcc.MITARBEITERID).TYP : string.Empty;
                    var globalCode = globalAccess.Any(ga => ga.MITARBEITERID == dbAcc.MITARBEITERID) ? globalAccess.Single(ga => ga.MITARBEITERID == dbAcc.MITARBEITERID).TYP : string.Empty;
                    var localCode = dbAcc.TYP;
                    var currAcc = new AccessPackage(dbAcc.MITARBEITERID, localCode, tableCode, globalCode, node);
                    packages.Add(currAcc);
                }

                // tableAccess not in local entry --> add tableEntry AS IS
                foreach (ZUGRIFFE tableEntry in tableAccess)
                {
                    if (tableEntry.TYP != string.Empty) // Avoid adding recently removed authorizations that are still present in the table.
                    {
                        // Employees already added from a local row are skipped, so each employee
                        // appears only once.
                        if (!packages.Any(na => na.userID == tableEntry.MITARBEITERID))
                        {
                            var globalCode = globalAccess.Any(ga => ga.MITARBEITERID == tableEntry.MITARBEITERID) ? globalAccess.Single(ga => ga.MITARBEITERID == tableEntry.MITARBEITERID).TYP : string.Empty;
                            AccessPackage newAcc = new AccessPackage(tableEntry.MITARBEITERID, string.Empty, tableEntry.TYP, globalCode, node);

                            packages.Add(newAcc);
                        }
                    }
                }
                // Resolved employees who are still missing get an entry with local code "LA" and
                // no table code.
                foreach (Employee emp in node.ResolvedEmployees)
                {
                    if (!packages.Any(na => na.userID == emp.AutoID))
                    {
                        var globalCode = globalAccess.Any(ga => ga.MITARBEITERID == emp.AutoID) ? globalAccess.Single(ga => ga.MITARBEITERID == emp.AutoID).TYP : string.Empty;
                        AccessPackage newAcc = new AccessPackage(emp.AutoID, "LA", string.Empty, globalCode, node);
                        packages.Add(newAcc);
                    }
                }
            }
            else
            {
                // The recursion ends at the root; the returned parent list has already had
                // archived employees removed.
                List<AccessPackage> parentAccList = AccessControl.GetNodeAccessList(node.Parent, app);

                // Left as a query, so each SingleOrDefault below runs against the database once
                // per parent entry; more than one row for the same employee makes it throw.
                var localAccess = ctx.ZUGRIFFE.Where(dataset => dataset.TABLEID == 3 && dataset.SPALTENID == 0 && dataset.FIELDID == node.AutoID);

                foreach (AccessPackage parentAcc in parentAccList)
                {
                    ZUGRIFFE dbAcc = localAccess.SingleOrDefault(acc => acc.MITARBEITERID == parentAcc.userID);
                    if (dbAcc != null)
                    {
                        //Access: From DB
                        string localCode = dbAcc.TYP;
                        // A local row overrides inheritance: the entry takes this node's code and
                        // uses the parent entry as its base.
                        AccessPackage currAcc = new AccessPackage(dbAcc.MITARBEITERID, localCode, node, parentAcc);

                        packages.Add(currAcc);
                    }
                    else
                    {
                        //packageAccExplicit: From Inheritance
                        // Only insert access if it is new
                        if (parentAcc.HasTreeAccess() || parentAcc.tableCode != string.Empty)
                        {
                            // Without a local row, the entry is inherited only when the parent
                            // grants tree access or carries a table code; otherwise the employee
                            // drops out of this node and its descendants.
                            AccessPackage currAcc = new AccessPackage(parentAcc.userID, string.Empty, node, parentAcc);
                            packages.Add(currAcc);
                        }
                    }
                }
                foreach (Employee emp in node.ResolvedEmployees)
                {
                    if (!packages.Any(na => na.userID == emp.AutoID))
                    {
                        // Resolved employees are added only when the parent list has them, so an
                        // employee with no rights higher up gets none here.
                        AccessPackage parentPackage = parentAccList.SingleOrDefault(pa => pa.userID == emp.AutoID);
                        if (parentPackage != null)
                        {
                            AccessPackage newAcc = new AccessPackage(emp.AutoID, "LA", node, parentPackage);

                            packages.Add(newAcc);
                        }
                    }
                }
            }
            // Drops archived employees and IDs for which GetEmployee returns null; this runs at
            // every level of the recursion.
            packages.RemoveAll(acc => XTCore.Employees.Employee.GetEmployee(acc.userID)?.Archive ?? true);
            return packages;
        }
    }

}
