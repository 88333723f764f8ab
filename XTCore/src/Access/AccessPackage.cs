/*
 * Works out one user's permissions on a package node as strings of one-character flags.
 * Constructors load the node's own codes from AccessControl records or from AccessCache entries
 * and add table or tree codes. For child nodes they also add the parent's codes when the parent
 * carries the tree flag, then drop repeated characters. The Has* methods test these strings, and
 * GetDataContract reports each flag and whether it may change. ApplyDataContract edits only
 * nodeCode, and SaveChanges or WriteChangesToContext must follow to store it as a ZUGRIFFE record,
 * update the cache and rebuild typ.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XTCore.Employees;
using DalteRen.DataContracts;
using XTModel;
namespace XTCore.Access
{
    public class AccessPackage
    {
        private AccessPackage parent;
        public Package package { get; set; }

        /// <summary>
        /// The combined code that every Has* check reads: node codes plus inherited codes, and
        /// possibly the read and add-session flags.
        /// </summary>
        public string typ;
        /// <summary>
        /// Codes stored on this node's own ZUGRIFFE record; it is the only part that
        /// ApplyDataContract edits and WriteChangesToContext writes back.
        /// </summary>
        public string nodeCode;
        /// <summary>
        /// Inherited codes (table level and, with the tree flag, the parent's typ); a flag found
        /// here counts as not changeable.
        /// </summary>
        public string treeCode;
        public string globalCode;
        /// <summary>
        /// Set only by the two string-based constructors, so child packages built by the last
        /// constructor can inherit it.
        /// </summary>
        public string tableCode;
        /// <summary>
        /// typ as it was before the read and add-session flags were appended.
        /// </summary>
        public string UnAddedTyp;
        public int userID;

        /// <summary>
        /// Reads this node's own record from accControl: TABLEID 3, a non-null SPALTENID of 0,
        /// FIELDID equal to the package AutoID; Single throws if more than one matches.
        /// </summary>
        protected void LoadNodeAccess(AccessControl accControl)
        {
            typ = "";
            nodeCode = "";
            IEnumerable<string> typeEnumerable = accControl.GetRecords().Where(delegate (ZUGRIFFE dataset)
            {
                short? sPALTENID;
                if (dataset.TABLEID == 3)
                {
                    sPALTENID = dataset.SPALTENID;
                    int? nullable = sPALTENID.HasValue ? new int?((int)sPALTENID.GetValueOrDefault()) : null;
                    return nullable.GetValueOrDefault() == 0 && nullable.HasValue && dataset.FIELDID == this.package.AutoID;
                }
                return false;
            }).Select<ZUGRIFFE, string>((ZUGRIFFE dataset) => dataset.TYP);
            if (typeEnumerable.Count<string>() > 0)
            {
                typ = typeEnumerable.Single<string>();
                nodeCode = typeEnumerable.Single<string>();
            }

            // The order matters: typ must be fully built before HasAddSessionAccess reads it
            // below.
            typ += accControl.PackageColumns.tableAccess;
            treeCode = accControl.PackageColumns.tableAccess;
            globalCode = accControl.GlobalRights;
            UnAddedTyp = typ;
            if (this.HasAddSessionAccess())
            {
                typ += string.Concat(Constants.ACC_READ, Constants.ACC_ADDSESSION);
            }
        }

        /// <summary>
        /// Runs three filters over the same cached entries for userID: the node record, the TABLEID
        /// 2 record and the TABLEID 0 record, both with FIELDID 0. For example, node code "ab" and
        /// TABLEID 2 code "c" give typ "abc" and treeCode "c", and globalCode comes from the
        /// TABLEID 0 record.
        /// </summary>
        protected void LoadNodeAccess(int userID, XTModel.Entities context = null)
        {
            typ = "";
            nodeCode = "";
            var cachedZugriff = AccessCache.Instance.GetEmpEntries(userID);

            // The query is deferred, so Count and Single each run the filter again over
            // cachedZugriff.
            IEnumerable<string> typeEnumerable = cachedZugriff.Where(delegate(ZUGRIFFE dataset)
            {
                short? sPALTENID;
                if (dataset.TABLEID == 3)
                {
                    sPALTENID = dataset.SPALTENID;
                    int? nullable = sPALTENID.HasValue ? new int?((int)sPALTENID.GetValueOrDefault()) : null;
                    return (nullable.GetValueOrDefault() == 0) && (nullable.HasValue) && (dataset.FIELDID == package.AutoID) && (dataset.MITARBEITERID == userID);
                }
                return false;
            }).Select<ZUGRIFFE, string>((ZUGRIFFE dataset) => dataset.TYP);
            if (typeEnumerable.Count<string>() > 0)
            {
                if (typeEnumerable.Count<string>() > 1)
                {
                    // Duplicate node records get this descriptive exception; duplicates in the
                    // other two queries make Single throw instead.
                    throw new DataMisalignedException("Too many ZUGRIFFE records for node " + package.AutoID + ", emp " + userID);
                }
                typ = typeEnumerable.Single<string>();
                nodeCode = typeEnumerable.Single<string>();
            }

            typeEnumerable = cachedZugriff.Where(delegate(ZUGRIFFE dataset)
            {
                short? sPALTENID;
                if (dataset.TABLEID == 2)
                {
                    sPALTENID = dataset.SPALTENID;
                    int? nullable = sPALTENID.HasValue ? new int?((int)sPALTENID.GetValueOrDefault()) : null;
                    return (nullable.GetValueOrDefault() == 0) && (nullable.HasValue) && (dataset.FIELDID == 0) && (dataset.MITARBEITERID == userID);
                }
                return false;
            }).Select<ZUGRIFFE, string>((ZUGRIFFE dataset) => dataset.TYP);
            string item = string.Empty;
            if (typeEnumerable.Count<string>() > 0)
            {
                item = typeEnumerable.Single<string>();
            }

            typeEnumerable = cachedZugriff.Where(delegate(ZUGRIFFE dataset)
            {
                short? sPALTENID;
                if (dataset.TABLEID == 0)
                {
                    sPALTENID = dataset.SPALTENID;
                    int? nullable = sPALTENID.HasValue ? new int?((int)sPALTENID.GetValueOrDefault()) : null;
                    return (nullable.GetValueOrDefault() == 0) && (nullable.HasValue) && (dataset.FIELDID == 0) && (dataset.MITARBEITERID == userID);
                }
                return false;
            }).Select<ZUGRIFFE, string>((ZUGRIFFE dataset) => dataset.TYP);
            globalCode = string.Empty;
            if (typeEnumerable.Count<string>() > 0)
            {
                globalCode = typeEnumerable.Single<string>();
            }

            typ += item;
            treeCode = item;
            // UnAddedTyp is taken before the add-session extras; HasAddSessionAccess also returns
            // true when the user is among the package's resolved employees.
            UnAddedTyp = typ;
            if (this.HasAddSessionAccess(context))
            {
                typ += string.Concat(Constants.ACC_READ, Constants.ACC_ADDSESSION);
            }
        }

        /// <summary>
        /// Deletes all doubled permission characters. E.g. "rr" is reduced to "r".
        /// </summary>
        protected void DeleteDoubleChars()
        {
            // UnAddedTyp and tableCode are left as they are.
            Tools.DeleteDoubleChars(ref typ);
            Tools.DeleteDoubleChars(ref this.treeCode);
            Tools.DeleteDoubleChars(ref this.nodeCode);
            Tools.DeleteDoubleChars(ref this.globalCode);
        }

        /// <summary>
        /// Works only for root packages; any other package throws, so child nodes need a
        /// constructor that takes a parent.
        /// </summary>
        public AccessPackage(AccessControl accControl, Package package)
        {
            userID = (int)accControl.UserID;
            this.package = package;
            if (package.IsRoot)
            {
                LoadNodeAccess(accControl);
                DeleteDoubleChars();
            }
            else
            {
                throw (new NotImplementedException("Not yet implemented!"));
            }
        }

        public AccessPackage(int employeeID, Package package, XTModel.Entities context = null)
        {
            this.userID = employeeID;
            this.package = package;
            if (package.IsRoot)
            {
                LoadNodeAccess(employeeID, context);
                DeleteDoubleChars();
            }
            else
            {
                throw (new NotImplementedException("Not yet implemented!"));
            }
        }

        /// <summary>
        /// Does not check IsRoot. It takes the parent's whole typ, including its appended extras,
        /// only when that typ has the tree flag. Adding it to treeCode as well makes those flags
        /// not changeable here; for example, a parent typ "tx" with tree flag "t" locks both "t"
        /// and "x" on this node.
        /// </summary>
        public AccessPackage(int employeeID, Package package, AccessPackage parent, XTModel.Entities context = null)
        {
            this.parent = parent;
            this.package = package;
            this.userID = employeeID;
            LoadNodeAccess(employeeID, context);
            if (parent.typ.Contains(Constants.ACC_TREE))
            {
                this.typ += parent.typ;
                this.UnAddedTyp += parent.typ;
                this.treeCode += parent.typ;
            }

            DeleteDoubleChars();
        }

        public AccessPackage(AccessControl accControl, Package package, AccessPackage parent)
        {
            this.parent = parent;
            this.package = package;
            this.userID = (int)accControl.UserID;
            LoadNodeAccess(accControl);
            if (parent.typ.Contains(Constants.ACC_TREE))
            {
                this.typ += parent.typ;
                this.UnAddedTyp += parent.typ;
                this.treeCode += parent.typ;
            }
            DeleteDoubleChars();
        }

        /// <summary>
        /// Builds the codes from the given strings without any lookup: typ = typ_p + tableAccess,
        /// and tableCode keeps tableAccess for children.
        /// </summary>
        public AccessPackage(int userID, string typ_p, string tableAccess, string global, Package package)
        {
            nodeCode = "";
            this.package = package;
            parent = null;
            this.userID = userID;
            typ = typ_p;
            nodeCode = typ_p;
            globalCode = global;

            typ += tableAccess;
            this.treeCode = tableAccess;
            this.tableCode = tableAccess;

            this.UnAddedTyp = typ;
            if (this.HasAddSessionAccess())
            {
                this.typ += string.Concat(Constants.ACC_READ, Constants.ACC_ADDSESSION);
            }
            this.DeleteDoubleChars();
        }

        /// <summary>
        /// Does not set the parent field. It builds typ = typ_p + parent.treeCode +
        /// parent.tableCode, plus parent.typ when that carries the tree flag, and treeCode gets the
        /// same inherited parts.
        /// </summary>
        public AccessPackage(int userID, string typ_p, Package package, AccessPackage parent)
        {
            this.package = package;
            this.userID = userID;
            nodeCode = typ_p;


            typ = typ_p;
            treeCode = parent.treeCode;
            globalCode = parent.globalCode;
            typ += parent.treeCode;
            typ += parent.tableCode;
            tableCode = parent.tableCode;
            treeCode += parent.tableCode;
            if (parent.typ.Contains(Constants.ACC_TREE))
            {
                typ += parent.typ;
                treeCode += parent.typ;
            }

            UnAddedTyp = typ;
            if (HasAddSessionAccess())
            {
                typ += string.Concat(Constants.ACC_READ, Constants.ACC_ADDSESSION);
            }

            DeleteDoubleChars();
        }

        /// <summary>
        /// Users among the package's resolved employees can always read, whatever their flags say.
        /// </summary>
        public bool HasReadAccess(XTModel.Entities context = null)
        {
            if (package.GetResolvedEmployees(context).Any(em => em.AutoID == userID))
            {
                return true;
            }

            return (
                typ.Contains(Constants.ACC_FULL) ||
                typ.Contains(Constants.ACC_READ) ||
                typ.Contains(Constants.ACC_LOCALADMIN)
                );
        }

        public bool HasAddSessionAccess(XTModel.Entities context = null)
        {
            if (package.GetResolvedEmployees(context).Any(em => em.AutoID == userID))
            {
                return true;
            }

            return (
                typ.Contains(Constants.ACC_FULL) ||
                typ.Contains(Constants.ACC_ADDSESSION)
                );
        }

        /// <summary>
        /// An edit flag alone is not enough; read access is also required, checked without a
        /// context.
        /// </summary>
        public bool HasEditAccess()
        {
            return (
                (
                typ.Contains(Constants.ACC_EDIT) ||
                typ.Contains(Constants.ACC_FULL) ||
                typ.Contains(Constants.ACC_LOCALADMIN)
                ) &&
                this.HasReadAccess()
                );
        }

        public bool HasLocalAdminAccess()
        {
            if (globalCode.Contains(Constants.ACC_SUPERVISOR)) // if user is supervisor, local admin access is always true
            {
                return true;
            }

            return (
                typ.Contains(Constants.ACC_LOCALADMIN)
                );
        }

        /// <summary>
        /// The expand-tree flag stands for add access here, as in GetDataContract and
        /// ApplyDataContract.
        /// </summary>
        public bool HasAddAccess()
        {
            return (
                (
                typ.Contains(Constants.ACC_EXPANDTREE) ||
                typ.Contains(Constants.ACC_FULL) ||
                typ.Contains(Constants.ACC_LOCALADMIN)
                ) &&
                this.HasReadAccess()
                );
        }

        public bool HasDeleteAccess()
        {
            return (
                (
                typ.Contains(Constants.ACC_DELETE) ||
                typ.Contains(Constants.ACC_FULL) ||
                typ.Contains(Constants.ACC_LOCALADMIN)
                ) &&
                this.HasReadAccess()
                );
        }

        public bool HasTreeAccess()
        {
            return (
                typ.Contains(Constants.ACC_TREE)
                );
        }

        public bool HasExpandTreeAccess()
        {
            return (
                typ.Contains(Constants.ACC_EXPANDTREE) ||
                typ.Contains(Constants.ACC_FULL)
                );
        }

        public bool HasFullAccess()
        {
            return (
                typ.Contains(Constants.ACC_FULL) ||
                typ.Contains(Constants.ACC_LOCALADMIN)
                );
        }

        /// <summary>
        /// A flag can be switched only when it is not inherited through treeCode, since only
        /// nodeCode is ever edited and saved.
        /// </summary>
        private bool GetChangeable(char code)
        {
            return (
                !this.treeCode.Contains(code)
                );
        }

        public AccessEntityData GetDataContract()
        {
            AccessEntityData data = new AccessEntityData();
            data.HasFullAccess = this.HasFullAccess();
            data.IsFullChangeable = this.GetChangeable(Constants.ACC_FULL);

            data.HasAddAccess = this.HasAddAccess();
            data.IsAddChangeable = this.GetChangeable(Constants.ACC_EXPANDTREE);

            data.HasAddSessionAccess = this.HasAddSessionAccess();
            // Not changeable for direct package employees (Employees, not resolved employees) or
            // with full access, because both grant add-session anyway.
            data.IsAddSessionChangeable = this.GetChangeable(Constants.ACC_ADDSESSION) && this.package.Employees.All(em => em.AutoID != userID) && !data.HasFullAccess;

            data.HasDeleteAccess = this.HasDeleteAccess();
            data.IsDeleteChangeable = this.GetChangeable(Constants.ACC_DELETE);

            data.HasEditAccess = this.HasEditAccess();
            data.IsEditChangeable = this.GetChangeable(Constants.ACC_EDIT);

            data.HasLocalAdminAccess = this.HasLocalAdminAccess();
            // A supervisor in globalCode always has local admin access, so the flag cannot be
            // changed for them.
            data.IsLocalAdminChangeable = this.GetChangeable(Constants.ACC_LOCALADMIN) && !globalCode.Contains(Constants.ACC_SUPERVISOR);

            data.HasTreeAccess = this.HasTreeAccess();
            data.IsTreeChangeable = this.GetChangeable(Constants.ACC_TREE);

            data.HasReadAccess = this.HasReadAccess();
            data.IsReadChangeable = this.GetChangeable(Constants.ACC_READ) && this.package.Employees.All(em => em.AutoID != userID);

            data.UserID = userID;
            return data;
        }

        /// <summary>
        /// Looks up this user's own record for the node. An empty nodeCode means the stored record
        /// is removed; otherwise the record is created or its TYP updated. The cache is updated so
        /// that loads based on the cache see the change.
        /// </summary>
        public void WriteChangesToContext(XTModel.Entities ent)
        {
            var query = (from acc in ent.ZUGRIFFE
                         where acc.MITARBEITERID == userID && acc.TABLEID == 3 &&
                         acc.FIELDID == package.AutoID && acc.SPALTENID == 0
                         select acc).FirstOrDefault(r => r.SPALTENID == 0);

            if (nodeCode == string.Empty)
            {
                if (query != null)
                {
                    ent.ZUGRIFFE.Remove(query);
                }

                else
                {
                    query = new ZUGRIFFE();
                    query.MITARBEITERID = this.userID;
                    query.TABLEID = 3;
                    query.FIELDID = package.AutoID;
                    query.SPALTENID = 0;
                }

                query.TYP = nodeCode;
                AccessCache.Instance.UpdateEntry(query);
            }
            else
            {
                if (query == null)
                {
                    query = new ZUGRIFFE();
                    query.MITARBEITERID = this.userID;
                    query.TABLEID = 3;
                    query.FIELDID = package.AutoID;
                    query.SPALTENID = 0;
                    query.TYP = nodeCode;
                    ent.ZUGRIFFE.Add(query);
                }
                else
                {
                    query.TYP = nodeCode;
                }

                AccessCache.Instance.UpdateEntry(query);
            }

            // typ is rebuilt without the read or add-session extras and without removing repeated
            // characters.
            this.typ = this.nodeCode;
            this.typ += this.treeCode;
            this.typ += this.tableCode;
        }

        /// <summary>
        /// Uses its own context and commits at once.
        /// </summary>
        public void SaveChanges()
        {
            var ent = XTDatabase.XTDatabase.GetContext();
            this.WriteChangesToContext(ent);
            ent.SaveChanges();
        }

        /// <summary>
        /// Only stages the changes; the caller must call SaveChanges on ent.
        /// </summary>
        public void SaveChanges(XTModel.Entities ent)
        {
            this.WriteChangesToContext(ent);
        }

        /// <summary>
        /// Inherited flags are skipped without notice. Replace removes every copy of the flag, and
        /// adding it puts in just one.
        /// </summary>
        private void SetEntryAccIfPossible(char code, bool access)
        {
            if (this.GetChangeable(code))
            {
                if (this.nodeCode.Contains(code) && !access) this.nodeCode = this.nodeCode.Replace(code.ToString(), string.Empty);
                if (!this.nodeCode.Contains(code) && access) this.nodeCode += code.ToString();
            }
        }

        /// <summary>
        /// Only nodeCode changes; typ stays out of date until WriteChangesToContext rebuilds it.
        /// </summary>
        public void ApplyDataContract(AccessEntityData data)
        {
            // DeleteAccess wins over every other field, and the empty nodeCode makes the next save
            // remove the record.
            if (data.DeleteAccess)
            {
                this.typ = this.nodeCode = string.Empty;
                return;
            }
            this.SetEntryAccIfPossible(Constants.ACC_EXPANDTREE, data.HasAddAccess);
            this.SetEntryAccIfPossible(Constants.ACC_ADDSESSION, data.HasAddSessionAccess);
            this.SetEntryAccIfPossible(Constants.ACC_DELETE, data.HasDeleteAccess);
            this.SetEntryAccIfPossible(Constants.ACC_EDIT, data.HasEditAccess);
            this.SetEntryAccIfPossible(Constants.ACC_LOCALADMIN, data.HasLocalAdminAccess);
            this.SetEntryAccIfPossible(Constants.ACC_READ, data.HasReadAccess);
            this.SetEntryAccIfPossible(Constants.ACC_FULL, data.HasFullAccess);
            this.SetEntryAccIfPossible(Constants.ACC_TREE, data.HasTreeAccess);
        }

        /// <summary>
        /// Stages removal of this node's record in ent without committing.
        /// </summary>
        internal void ClearNodeCode(XTModel.Entities ent)
        {
            this.nodeCode = string.Empty;
            SaveChanges(ent);
        }
    }
}
