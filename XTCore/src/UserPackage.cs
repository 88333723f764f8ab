using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Diagnostics;
using System.Linq;
using CommonStrings;
using XTCore.Access;
using XTCore.Costs;
using XTCore.Employees;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using DalteRen.Shared;
using XTModel;
using static XTDatabase.XTDatabase;

/// <summary>
/// This file contains the UserPackage base class
/// </summary>
namespace XTCore
{
    /// <summary>User Package class</summary>
    public class UserPackage : Package
    {
        /// <summary/>
        private Stopwatch stopwatch;

        #region Fields

        /// <summary/>
        private bool _hasChildren;

        /// <summary/>
        protected XTCore.Access.AccessPackage _accessPackage;

        /// <summary/>
        protected XTApplication _application;

        /// <summary/>
        protected int _parentID = -1;

        #endregion Fields

        #region Constructor

        /// <summary>
        /// Creates a new incomplete package
        /// </summary>
        internal UserPackage()
        {
            DataState = DBState.New;
        }

        /// <summary>
        /// Create new a root package
        /// </summary>
        /// <param name="application">Client application object</param>
        internal UserPackage(XTApplication application)
        {
            _application = application;
        }

        internal UserPackage(ARBPAK data, XTApplication application)
            : base(data)
        {
            _application = application;
            SetPathIds();
            // The package is registered in the application store only after SetPathIds has run.
            application.AddToPackageStore(this);
        }

        public PackagePath Path
        {
            get
            {
                return new PackagePath(this);
            }
        }

        /// <summary>
        /// Create Child
        /// </summary>
        /// <param name="data">Corresponding database object</param>
        /// <param name="parent">Parent</param>
        /// <param name="application">Client application object</param>
        internal UserPackage(ARBPAK data, UserPackage parent, XTApplication application)
            : base(data, parent)
        {
            _application = application;
            // This constructor registers the package before SetPathIds, the reverse of the root
            // constructor above.
            application.AddToPackageStore(this);
            SetPathIds();
            // Assigning Parent here sets _parentID to the parent's AutoID, so GetParent afterwards
            // resolves through the application store and not through the base field.
            Parent = parent;
        }

        /// <summary>
        /// Sets the childs of the package according to the given list
        /// </summary>
        /// <param name="childs">List of childs</param>
        internal void SetChilds(List<Package> childs)
        {
            _childs = childs;
            // HasChilds is refreshed on every assignment, so an empty list marks the package as a
            // leaf.
            HasChilds = childs.Any();
        }

        /// <summary>
        /// Gets the parent of this entity
        /// </summary>
        protected override Package GetParent()
        {
            // _parentID of -1 means the parent was never reassigned, so the object passed in at
            // construction is still valid and no lookup is needed.
            if (_parentID == -1)
            {
                // If the id of the parent hasnt been modified, we can use the local parent object
                return (UserPackage)_parent;
            }

            // A parent ID of 0 is written by the Parent setter when it is given null and marks
            // this package as a root.
            if (_parentID == 0)
            {
                // If the parent id is zero, this package is a root package!
                return null;
            }

            // If we have changed the parentid, load the real parent object
            UserPackage ret = _application.GetUserPackage(_parentID);
            // The loaded parent replaces the cached reference, but _parentID keeps its value, so
            // every later call repeats the application lookup.
            _parent = ret;

            return ret;
        }

        /// <summary>
        /// Gets or sets the parent node (throws exception if parent is not UserPackage)
        /// </summary>
        public new UserPackage Parent
        {
            get => (UserPackage)GetParent();

            set
            {
                _parent = value;
                if (_parent != null)
                {
                    // Reading value.AutoID is safe only inside this branch, because the branch is
                    // taken only when a non-null package was assigned.
                    _parentID = value.AutoID;
                }
                else
                {
                    _parentID = 0;
                }
            }
        }

        #endregion Constructor

        #region Properties

        #region Parents

        /// <summary>
        /// Planung berechnen!
        /// </summary>
        /// <param name="ent"></param>
        public override void CalculateProgress(Entities ent = null)
        {
            // A structure change is checked before a data change so that the loop below averages
            // over an up-to-date child list.
            if (CheckStrucTimeStamp(ent) == TimeStampResult.ParentOutDated)
            {
                RefreshChilds(ent);
            }

            if (CheckDataTimeStamp(ent) != TimeStampResult.NoUpdate)
            {
                RefreshData(ent);
            }

            string before = InterfaceTools.LogThis(this, typeof(PackageData));

            // [SUM(Debit1*Child1.progress + Debit2*Child2.progress..]/SUM(Debit1+Debit2)
            decimal debit = Childs.Sum(c => c.DebitHours);
            // Worked example: children with debit 10 at 50 percent and debit 30 at 100 percent
            // give (500 + 3000) / 40 = 87.5, which Math.Round turns into 88 under banker's
            // rounding.
            decimal planned = Childs.Sum(c => c.DebitHours * c.progress);

            if (debit > 0)
            {
                // Dividing by the summed debit weights each child's progress by its debit hours.
                progress = (short)Math.Round(planned / debit);
            }

            // If there is no debit, use childs % value
            else if (Childs.Count > 0)
            {
                // If every child has zero debit, the plain mean of the child percentages is used
                // instead. With no children the progress is left unchanged.
                progress = (short)Math.Round(Childs.Sum(c => (decimal)c.Progress) / Childs.Count);
            }

            // The result is saved before the parent is recalculated, because the parent reads this
            // node's progress from its Childs list.
            SaveData(ent);

            // If we are not the root node, calculate also parents
            if (!IsRoot)
            {
                // The recursion walks up to the root, so one call on a leaf recalculates every
                // ancestor.
                Parent.CalculateProgress(ent);
            }

            string after = InterfaceTools.LogThis(this, typeof(PackageData));
            _application.GetLog().AddLog(SharedConst.ACTION_SETNODEPROGRESS,
                "calculate Progress of node " + AutoID, Constants.DATATYPE_PACKAGE, AutoID, before, after);
        }

        /// <summary>
        /// Calculates debit values from childs recursively
        /// </summary>
        /// <param name="setToZero">Value of debit hours and costs is zero after calculation</param>
        public override void CalculateDebitValues(Entities ent, bool setToZero)
        {
            if (CheckDataTimeStamp(ent) != TimeStampResult.NoUpdate)
            {
                RefreshData(ent);
            }

            if (HasChildren)
            {
                decimal debit = 0;
                decimal debitCost = 0;

                string before = InterfaceTools.LogThis(this, typeof(PackageData));
                foreach (UserPackage child in Childs)
                {
                    // Children are calculated first, depth first, so their DebitHours and
                    // DebitCost already hold the rolled-up values when they are added up here.
                    child.CalculateDebitValues(ent, setToZero);
                    debit += child.DebitHours;
                    debitCost += child.DebitCost;
                }
                // The before and after snapshots are both taken before DebitHours changes, so this
                // log entry does not record the new sums.
                string after = InterfaceTools.LogThis(this, typeof(PackageData));
                _application.GetLog().AddLog(SharedConst.ACTION_CALCDEBITHOURS,
                    "Calc Debit Values", Constants.DATATYPE_PACKAGE, AutoID, before, after);

                // With setToZero every node in the subtree ends at zero, yet the children are
                // still visited so that each one saves its own zero.
                if (setToZero)
                {
                    DebitHours = 0;
                    DebitCost = 0;
                }
                else
                {
                    DebitHours = debit;
                    DebitCost = debitCost;
                }

                Trace.TraceInformation("Save Data for ID " + AutoID);
                SaveData(ent);
            }
            else // Set Childs debit values to 0 (for checkin after a cut)
            {
                // A leaf keeps its own debit values unless it is being zeroed.
                if (setToZero)
                {
                    DebitHours = 0;
                    DebitCost = 0;
                    SaveData(ent);
                }
            }
        }

        /// <summary>
        /// Loads the childs of the package from database and adds them to the application cache
        /// </summary>
        /// <param name="ent">Database entities</param>
        protected override void LoadChilds(Entities ent = null)
        {
            // Children are loaded only once. Later calls reuse _childs until something clears it.
            if (_childs == null)
            {
                if (ent == null)
                {
                    ent = GetContext();
                }

                // Active packages sort ahead of finished ones, and packages with the same state
                // are ordered by name. VATERID.Value is evaluated in the database query, so rows
                // with a null parent simply do not match.
                var childs = ent.ARBPAK
                    .Where(p => p.VATERID.Value == AutoID)
                    .OrderByDescending(p => p.AKTUELL)
                    .ThenBy(p => p.NAME);

                _childs = new List<Package>();
                foreach (ARBPAK d in childs)
                {
                    // Reusing the cached instance keeps a single object per package ID across the
                    // tree, and its data is overwritten with the freshly loaded row.
                    if (Application.HasUserPackage(d.ARBEITSPAKETID))
                    {
                        UserPackage cachedVersion = Application.GetUserPackage(d.ARBEITSPAKETID);
                        cachedVersion.AssignData(d);
                        _childs.Add(cachedVersion);
                    }
                    else
                    {
                        // Creating a new child adds it to the application store through the
                        // constructor, so the next load finds it in the cache.
                        _childs.Add(new UserPackage(d, this, _application));
                    }
                }
            }

            // just for performance reason ...
            if (_childs != null)
            {
                HasChilds = _childs.Any();
            }
        }

        /// <summary>
        /// Gets a list of linked childs
        /// </summary>
        /// <returns></returns>
        protected override List<Package> GetChilds()
        {
            return _childs;
        }

        #endregion Parents

        #region Assigned Collections and Lists

        /// <summary>
        /// Retrieves the childs of the given package. Creates a new collection each time called
        /// </summary>
        public List<UserPackage> Childs
        {
            get
            {
                LoadChilds();
                // ConvertAll builds a new list on every access. Adding to or removing from this
                // list does not change the tree, and each call to Childs also triggers LoadChilds.
                return GetChilds().ConvertAll(p => (UserPackage)p);
            }
        }

        /// <summary>
        /// Package sessions
        /// </summary>
        public List<Session> Sessions
        {
            get
            {
                // The sessions are cached after the first load. A new context is opened for the
                // query instead of using any caller's context.
                if (_sessions == null)
                {
                    IQueryable<ICollection<ARBSIT>> es = from p in GetContext().ARBPAK
                                                         where p.ARBEITSPAKETID == AutoID
                                                         select p.ARBSIT;

                    _sessions = new List<Session>();

                    // SingleOrDefault yields null when no package row has this ID, and the list
                    // then stays empty. Sessions are ordered by date and then by start time.
                    var sorted = es.SingleOrDefault()?.OrderBy(s => s.DATUM + s.STARTZEIT);
                    if (sorted != null)
                    {
                        foreach (ARBSIT d in sorted)
                        {
                            _sessions.Add(new Session(d, this));
                        }
                    }
                }

                return _sessions;
            }
        }

        /// <summary>
        /// Costs
        /// </summary>
        public List<Cost> Costs
        {
            get
            {
                if (_costs == null)
                {
                    var es = from p in GetContext().ARBPAK
                             where p.ARBEITSPAKETID == AutoID
                             select p.COSTS;

                    _costs = new List<Cost>();

                    // Costs are ordered by booking date. A missing package row leaves an empty
                    // list.
                    var sorted = es.SingleOrDefault()?.OrderBy(c => c.BOOKDATE);
                    if (sorted != null)
                    {
                        foreach (var c in sorted)
                        {
                            _costs.Add(new Cost(c, this));
                        }
                    }
                }

                return _costs;
            }
        }

        /// <summary>
        /// Gets the access descriptor for this package
        /// </summary>
        public AccessPackage AccDescriptor
        {
            get
            {
                if (_accessPackage == null)
                {
                    // Access is inherited: a child's descriptor wraps its parent's, which builds
                    // the descriptor chain up to the root. Refreshing a parent therefore needs
                    // RefreshChildAcc to clear the descriptors below it.
                    if (IsRoot)
                    {
                        _accessPackage = new AccessPackage(_application.Access, this);
                    }
                    else
                    {
                        _accessPackage = new AccessPackage(_application.Access, this, Parent.AccDescriptor);
                    }
                }

                return _accessPackage;
            }
        }

        /// <summary>
        /// Gets the app
        /// </summary>
        public XTApplication Application { get => _application; }

        /// <summary>
        /// Does this package have childs?
        /// </summary>
        public override bool HasChildren
        {
            get
            {
                LoadChilds();
                // The value written through the setter is overwritten on the next read, because
                // the getter always recomputes it from the loaded children.
                _hasChildren = HasChilds;

                return _hasChildren;
            }

            set
            {
                _hasChildren = value;
            }
        } // HasChildren

        #endregion Assigned Collections and Lists

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Determine whether package can be added
        /// Takes node state and access rights into account
        /// </summary>
        /// <param name="reason"></param>
        /// <param name="maxHours"></param>
        /// <returns></returns>
        public bool CanAddSession(out string Reason, out decimal maxHours)
        {
            // The checks run in a fixed order: leaf, then access, then active state. Reason
            // reports only the first check that fails.
            bool res = true;
            maxHours = 0;
            Reason = "";

            // Können nur an Blattknoten gebucht werden
            if (Childs.Count > 0)
            {
                Reason = Strings.Error_NodeNotLeaf;
                return false;
            }

            // Hat Employee access?
            if (!AccDescriptor.HasAddSessionAccess())
            {
                Reason = Strings.Error_Access;
                return false;
            }

            // Is it a finished node?
            if (!Actual)
            {
                Reason = Strings.Error_NodeNotActual;
                return false;
            }

            // Compute free hours
            maxHours = InterfaceTools.SnapDuration(GetFreeCreditHours(), (int)Application.Settings.SnapValue);

            return res;
        }

        /// <summary>
        /// Can cost setting for that package
        /// </summary>
        /// <param name="Reason"></param>
        /// <param name="maxCost"></param>
        /// <returns></returns>
        public bool CanAddCost(out string Reason, out decimal maxCost)
        {
            bool res = true;
            maxCost = 0;
            Reason = "";

            // Können nur an Blattknoten gebucht werden
            if (Childs.Count > 0)
            {
                Reason = Strings.Error_NodeNotLeaf;
                return false;
            }

            // Hat Employee access?
            if (!AccDescriptor.HasAddSessionAccess() || !_application.Access.HasCostAccess)
            {
                Reason = Strings.Error_Access;
                return false;
            }

            // Is it a finished node?
            if (!Actual)
            {
                Reason = Strings.Error_NodeNotActual;
                return false;
            }

            // Compute free hours
            maxCost = GetFreeNetCost();

            // A free cost of zero makes the result false while Reason stays empty, which differs
            // from the other failure paths.
            if (maxCost == 0)
            {
                res = false;
            }

            return res;
        }

        /// <summary>
        /// Adds/removes hours to CreditHours in a package tree
        /// </summary>
        /// <param name="hours">Hours to add(can be negative)</param>
        public void AddCreditHours(decimal hours, Entities ent = null)
        {
            // Only a context created here is saved here. When a caller passes one in, the caller
            // is responsible for SaveChanges, which keeps the whole chain up to the root in one
            // save.
            bool ownEnt = ent == null;
            string before = "Add " + hours + " credit hours to " + Path.ToString() + Environment.NewLine;
            string beforedata = InterfaceTools.LogThis(this, typeof(PackageData));

            if (ent == null)
            {
                ent = GetContext();
            }

            ARBPAK node = GetDBObj(ent);

            if (node == null)
            {
                throw new ApplicationException(Strings.Error_DataNotFound + " NodeID: " + AutoID);
            }

            before += "Old hours: " + node.ISTSTUNDEN + Environment.NewLine;
            // The node's new total is snapped to the step. The unsnapped delta is what goes to the
            // parent, and each ancestor snaps its own total. Negative hours subtract.
            decimal newHours = InterfaceTools.SnapDuration(node.ISTSTUNDEN.GetValueOrDefault() + hours, (int)_application.Settings.SnapValue);
            node.ISTSTUNDEN = newHours;
            AssignData(node);
            // _parentID is reloaded from the database row, so the Parent call below resolves the
            // parent as it is stored in the database.
            _parentID = node.VATERID.GetValueOrDefault();

            before += "New hours: " + CreditHours + Environment.NewLine;

            // Add Package Cost to parent
            if (!IsRoot)
            {
                // The delta travels up to the root inside the same context, and every ancestor is
                // updated before the save.
                Parent.AddCreditHours(hours, ent);
            }

            if (ownEnt)
            {
                ent.SaveChanges();
            }

            string afterdata = InterfaceTools.LogThis(this, typeof(PackageData));
            _application.GetLog().AddLog(SharedConst.ACTION_ADDCREDITHOURS,
                before, Constants.DATATYPE_PACKAGE, AutoID, beforedata, afterdata);
        }

        /// <summary>
        /// Adds net and gross costs to the credit accumulation
        /// </summary>
        /// <param name="netCost"></param>
        /// <param name="grossCost"></param>
        /// <param name="ent"></param>
        public void AddCost(decimal netCost, decimal grossCost, Entities ent = null)
        {
            bool ownEnt = ent == null;
            string before = "Add " + netCost + " netcost and " + grossCost + " grosscost to " + Path.ToString() + Environment.NewLine;
            string beforedata = InterfaceTools.LogThis(this, typeof(PackageData));

            if (ent == null)
            {
                ent = GetContext();
            }

            ARBPAK node = GetDBObj(ent);

            if (node == null)
            {
                throw new ApplicationException(Strings.Error_DataNotFound + " NodeID: " + AutoID);
            }

            before += "Old netCost: " + node.NETCOST + " Old grosscost: " + node.GROSSCOST + Environment.NewLine;
            // Each level rounds its own sum to two decimals, while the unrounded delta is passed
            // on upward.
            node.NETCOST = Math.Round(node.NETCOST.GetValueOrDefault() + netCost, 2);
            node.GROSSCOST = Math.Round(node.GROSSCOST.GetValueOrDefault() + grossCost, 2);
            NetCost = (decimal)node.NETCOST;
            GrossCost = (decimal)node.GROSSCOST;
            // As in AddCreditHours, the parent is taken from the stored VATERID.
            _parentID = node.VATERID.GetValueOrDefault();

            before += "New netCost: " + node.NETCOST + " New grosscost: " + node.GROSSCOST + Environment.NewLine;

            // Add Package Cost to parent
            if (!IsRoot)
            {
                Parent.AddCost(netCost, grossCost, ent);
            }

            if (ownEnt)
            {
                ent.SaveChanges();
            }

            string afterdata = InterfaceTools.LogThis(this, typeof(PackageData));
            _application.GetLog().AddLog(SharedConst.ACTION_ADDCOST,
                before, Constants.DATATYPE_PACKAGE, AutoID, beforedata, afterdata);
        }

        /// <summary>
        /// Check nodestate against child nodestates
        /// </summary>
        /// <returns></returns>
        public bool CheckNodeState()
        {
            // Ignore old state
            var _ = NodeState;
            NodeState newState = NodeState.Unchanged;

            // Check
            foreach (UserPackage package in Childs)
            {
                // The package takes the highest state of its children, based on the enum's numeric
                // order. With no children the result is Unchanged.
                if (package.NodeState > newState)
                {
                    newState = package.NodeState;
                }
            }

            // Have we changed?
            if (newState != NodeState)
            {
                NodeState = newState;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Save the data of the package to the database
        /// </summary>
        /// <param name="ent">actual database context or null to create a new one</param>
        /// <param name="withChilds">also save the childs</param>
        /// <param name="isUndoMode">is the method called from an undo call or not</param>
        public void SaveChanges(Entities ent, bool withChilds = false, bool isUndoMode = false)
        {
            // Outside undo, a newer database timestamp aborts the save instead of overwriting
            // another client's change.
            if (!isUndoMode && CheckDataTimeStamp(ent) != TimeStampResult.NoUpdate)
            {
                throw new ApplicationException(Strings.Error_DataOutdated + ": " + Path.ToString());
            }

            ARBPAK node = GetDBObj(ent);
            FillDataObject(node, ent);

            // Write employees and groups if we havent done yet
            SetNodeEmployeesInternal(ent, Employees.Select(em => em.AutoID));
            SetNodeGroupsInternal(ent, Groups.Select(gr => gr.AutoID));

            // Update wages if neccessary
            List<PackageWage> originalWages = new List<PackageWage>();
            ent.Entry(node).Collection(d => d.SAETZE).Load();
            // Only wages with no employee (MITARBEITERID null) take part in the comparison.
            node.SAETZE.Where(s => s.MITARBEITERID == null).ToList().ForEach(dbentry => originalWages.Add(new PackageWage(dbentry)));
            WageList origList = new WageList(originalWages);
            if (!origList.ListIsEqualTo(Wages))
            {
                // Delete old ones ...
                foreach (SAETZE s in node.SAETZE.Where(s => s.MITARBEITERID == null).ToList())
                {
                    ent.SAETZE.Remove(s);
                }

                // Write new ones ...
                foreach (PackageWage pw in Wages)
                {
                    pw.InsertIntoDB(ent, node.ARBEITSPAKETID, -1, 3);
                }
            }

            // The timestamp is set after all writes, so the next CheckDataTimeStamp compares
            // against this save.
            SetDataTimeStamp(node);

            // Update childs ...
            if (withChilds)
            {
                foreach (UserPackage package in Childs)
                {
                    package.SaveChanges(ent, withChilds, false);
                }
            }

            // Refresh the package struct ...
            if (Application.HasUserPackage(AutoID) && this != Application.GetUserPackage(AutoID))
            {
                Application.RefreshUserPackage(AutoID);
            }
        }

        /// <summary>
        /// Save the data of the package as new and get the id
        /// </summary>
        /// <param name="ent">database context object</param>
        public void InsertIntoDB(Entities ent)
        {
            ARBPAK node = new ARBPAK();
            ent.ARBPAK.Add(node);

            // The placeholder for a memo that was never loaded must not reach the database as
            // text.
            if (Memo == Constants.MEMO_UNLOADED)
            {
                Memo = string.Empty;
            }

            FillDataObject(node, ent, true);

            node.VATERID = null;

            // A _parentID of -1 or 0 stores a null parent, which makes the new package a root.
            if (_parentID > 0)
            {
                node.VATERID = _parentID;
            }

            // The insert has to be saved first to obtain the generated ARBEITSPAKETID, because the
            // wage rows are keyed on it.
            ent.SaveChanges();
            AutoID = node.ARBEITSPAKETID;

            // Write wages ...
            LoadWages(ent);
            foreach (PackageWage pw in Wages)
            {
                pw.InsertIntoDB(ent, AutoID, -1, 3);
            }
        }

        /// <summary>
        /// Removes hours from debit
        /// </summary>
        /// <param name="hours">number of hours</param>
        /// <param name="cost">debit cost</param>
        /// <param name="ent">entity context</param>
        internal void ReduceDebit(decimal hours, decimal cost, Entities ent = null)
        {
            bool ownEnt = ent == null;
            string beforedata = InterfaceTools.LogThis(this, typeof(PackageData));
            string before = "Remove " + hours + " debit hours and " + cost + " debit cost from " + Path.ToString();

            if (ent == null)
            {
                ent = GetContext();
            }

            // Reductions are capped at the current value, so debit never falls below zero. For
            // example, debit 5 reduced by 8 gives 0.
            if (hours > DebitHours)
            {
                hours = DebitHours;
            }

            if (cost > DebitCost)
            {
                cost = DebitCost;
            }

            DebitHours = DebitHours - hours;
            DebitCost = DebitCost - cost;
            ARBPAK node = GetDBObj(ent);
            node.SOLLSTUNDEN = DebitHours;
            node.DEBITCOST = DebitCost;

            if (ownEnt)
            {
                ent.SaveChanges();
            }

            string afterdata = InterfaceTools.LogThis(this, typeof(PackageData));
            _application.GetLog().AddLog(SharedConst.ACTION_CHANGEDEBITHOUR,
                before, Constants.DATATYPE_PACKAGE, AutoID, beforedata, afterdata);
        }

        /// <summary>
        /// Moves the package and updates database (no internal check nether database access check !!!)
        /// </summary>
        /// <param name="newParent">the package you want to be the parent</param>
        internal void MoveTo(UserPackage newParent, Entities ent = null)
        {
            bool ownEnt = ent == null;

            if (ent == null)
            {
                ent = GetContext();
            }

            ARBPAK node = GetDBObj(ent);
            // The database row and the in-memory tree are changed together: the package is
            // detached from its old parent, or from the project list if it was a root, before it
            // is attached to the new parent.
            node.VATERID = newParent.AutoID;
            if (!IsRoot)
            {
                Parent.RemoveChild(this);
            }
            else
            {
                _application.RemoveFromProjects(this);
            }

            // Parent must be set only after the old parent has removed this child, because the
            // lines above look up the old parent through Parent.
            Parent = newParent;
            newParent.AddChild(this);

            if (ownEnt)
            {
                ent.SaveChanges();
            }
        }

        /// <summary>
        /// Copy all data fields of the package to a new one
        /// </summary>
        /// <param name="Copy">the new package</param>
        /// <param name="newParent">new package parent</param>
        internal void CopyFieldsTo(UserPackage Copy, UserPackage newParent)
        {
            // AutoID 0 marks the copy as not yet inserted. The copy is always active, and credit,
            // billed and prepared values are not copied, so they start fresh.
            Copy.AutoID = 0;
            Copy.Caption = Caption;
            Copy._parent = newParent;
            Copy._application = _application;
            Copy.OfferedHours = OfferedHours;
            Copy.OfferedCost = OfferedCost;
            Copy.CalculatedHours = CalculatedHours;
            Copy.CalculatedCost = CalculatedCost;
            Copy.DebitHours = DebitHours;
            Copy.DebitCost = DebitCost;
            Copy._customerID = _customerID;
            Copy.StartDate = StartDate;
            Copy.TargetDate = TargetDate;
            Copy.Description = Description;
            Copy.Memo = Memo;
            Copy.Priority = Priority;
            Copy.ProjectNo = ProjectNo;
            Copy.Visibility = Visibility;
            Copy.billType = billType;
            Copy.CostBilltype = CostBilltype;
            Copy.DebitLock = DebitLock;
            Copy.CostDebitLock = CostDebitLock;
            Copy.CostCreditLock = CostCreditLock;
            Copy.CreditLock = CreditLock;
            Copy.Actual = true;
            Copy.UserText1 = UserText1;
            Copy.UserText2 = UserText2;
            Copy.UserText3 = UserText3;
            Copy.UserText4 = UserText4;
            Copy.UserText5 = UserText5;
        }

        /// <summary>
        /// Moves the package and updates database (with internal check but no database access check!!!)
        /// </summary>
        /// <param name="ent">entity context</param>
        internal void MoveToRoot(Entities ent)
        {
            ARBPAK node = GetDBObj(ent);
            node.VATERID = null;

            // _parentID is still the old value here, so the hierarchy lookup finds the old parent
            // before Parent is cleared.
            if (!IsRoot)    // This situation isnt very likely, but ensures robustness
            {
                Parent.RemoveChild(this);
            }
            else
            {
                _application.RemoveFromProjects(this);
            }

            Parent = null;
            _application.AddToProjects(this);
        }

        /// <summary>
        /// Ensures that Package billstates arent mixed
        /// </summary>
        private void CheckMixedBillState(Entities context)
        {
            // Mixed is only meaningful for parents, which aggregate their children. A package that
            // becomes a leaf falls back to NotQuote.
            if (Childs.Count == 0)
            {
                BillType newBillType = Billtype;
                BillType newCostBilltype = CostBilltype;

                if (Billtype == BillType.Mixed)
                {
                    newBillType = BillType.NotQuote;
                }

                if (CostBilltype == BillType.Mixed)
                {
                    newCostBilltype = BillType.NotQuote;
                }

                if (Billtype != newBillType)
                {
                    Billtype = newBillType;
                    GetDBObj(context).BILLTYPE = (short)Billtype;
                }

                if (CostBilltype != newCostBilltype)
                {
                    CostBilltype = newCostBilltype;
                    GetDBObj(context).COSTBILLTYPE = (short)CostBilltype;
                }
            }
        }

        /// <summary>
        /// Sets the billed state of the package
        /// </summary>
        /// <param name="ent">Datbase entities object</param>
        /// <param name="inRecursion">Is method called from parent?</param>
        public void SetBilled(Entities ent, bool inRecursion = false)
        {
            bool isBilled = false;

            // Is it a leaf?
            if (Childs.Count == 0)
            {
                CheckMixedBillState(ent);

                // Ok, let's check the states
                bool hoursBilled = false;
                bool costsBilled = false;

                // Hours
                if (Billtype == BillType.HK1)
                {
                    // HK1 counts as billed when the billed hours equal the offered hours, and HK2
                    // when they equal the credit hours, both within 0.001.
                    if (InterfaceTools.CompareFloat(OfferedHours.GetValueOrDefault(), BilledHours, 0.001m) == 0)
                    {
                        hoursBilled = true;
                    }
                }

                // Default
                if (Billtype == BillType.HK2 && InterfaceTools.CompareFloat(CreditHours, BilledHours, 0.001m) == 0)
                {
                    hoursBilled = true;
                }

                // Not quoted
                if (Billtype == BillType.NotQuote)
                {
                    hoursBilled = false;
                }

                // Costs
                if (CostBilltype == BillType.HK1)
                {
                    if (InterfaceTools.CompareFloat(OfferedCost.GetValueOrDefault(), BilledCost, 0.001m) == 0)
                    {
                        costsBilled = true;
                    }
                }

                // Default
                if (CostBilltype == BillType.HK2 && InterfaceTools.CompareFloat(NetCost, BilledCost, 0.001m) == 0)
                {
                    costsBilled = true;
                }

                // Not quoted
                if (CostBilltype == BillType.NotQuote)
                {
                    costsBilled = false;
                }

                // Now compare
                isBilled = (costsBilled || CostBilltype == BillType.NotQuote) && (hoursBilled || Billtype == BillType.NotQuote);

                // inf. packages
                if ((InterfaceTools.CompareFloat(BilledCost, 0, 0.001m) == 0 && InterfaceTools.CompareFloat(BilledHours, 0, 0.001m) == 0) || !this.IsNodeBillable())
                {
                    isBilled = false;
                }
            }
            else     // its a parent
            {
                // A parent starts as billed and turns unbilled when any billable child is
                // unbilled. Children are told they are inside the recursion so that each one does
                // not walk up the tree itself.
                isBilled = true;
                foreach (UserPackage child in Childs)
                {
                    child.SetBilled(ent, true);
                    if (!child.IsBilled && child.IsNodeBillable())
                    {
                        isBilled = false;
                    }
                }
            }

            // Must we write to database?
            if (IsBilled != isBilled)
            {
                IsBilled = isBilled;

                // Get the database object and save changes
                GetDBObj(ent).BILLED = IsBilled ? "Y" : "N";
            }

            // Update our parents if we weren't called from our parent - avoids ageing load
            if (!IsRoot && !inRecursion)
            {
                // Only the outermost call walks up the tree, so the ancestors are updated once and
                // not once per descendant.
                Parent.CheckBilled(ent);
            }
        }

        /// <summary>
        /// Checks the children billables and assigns this the value
        /// </summary>
        internal void CheckBilled(Entities ent)
        {
            bool oldBill = IsBilled;

            // Do we have to load childs?
            LoadChilds(ent);

            // Set my state to billed - then change it if we find any unbilled below
            if (Childs.Count > 0)
            {
                // A package without children counts as unbilled. Otherwise it starts as billed and
                // is cleared by any unbilled child that is quoted on either side.
                IsBilled = true;
            }
            else
            {
                IsBilled = false;
            }

            // Iterate thru our children
            foreach (UserPackage package in Childs)
            {
                if (!package.IsBilled)
                {
                    if (package.Billtype != BillType.NotQuote || package.CostBilltype != BillType.NotQuote)
                    {
                        IsBilled = false;
                    }
                }
            }

            CheckMixedBillState(ent);

            // Must we write to database?
            if (IsBilled != oldBill)
            {
                // Get the database object and save changes
                GetDBObj(ent).BILLED = IsBilled ? "Y" : "N";
            }

            // Step up to the parent
            if (!IsRoot)
            {
                Parent.CheckBilled(ent);
            }
        }

        /// <summary>
        /// Removes the package and all of its childs, sessions, bookings, etc.
        /// </summary>
        internal void DoDelete(Entities ent)
        {
            // Child nodes first
            foreach (UserPackage child in Childs)
            {
                child.DoDelete(ent);
            }

            // Remove from Database
            DeleteInDB(ent);
            // The snapshot is taken after the deletion from the database but still reflects the
            // in-memory state.
            string beforedata = InterfaceTools.LogThis(this, typeof(PackageData));
            string afterdata = string.Empty;
            _application.GetLog().AddLog(SharedConst.ACTION_DELETENODE,
                "Delete Package " + Path.ToString(), Constants.DATATYPE_PACKAGE, AutoID, beforedata, afterdata);

            // Remove from hierarchy
            if (!IsRoot)
            {
                Parent.RemoveChild(this);
            }
            else
            {
                Application.RemoveFromProjects(this);
            }
        }

        /// <summary>
        /// Checks whether the package can be deleted based on purchases & childs
        /// </summary>
        /// <param name="reason">Contains the reason additions, if any, or "" if succeeded</param>
        /// <returns>Success</returns>
        internal bool CanDelete(out string reason)
        {
            // Default value is true. If a subpackage check fails, this fails too
            bool res = true;
            reason = string.Empty;

            // Childs?
            if (Childs.Count > 0)
            {
                foreach (UserPackage child in Childs)
                {
                    if (!child.CanDelete(out reason))
                    {
                        // The first child that cannot be deleted aborts the check, and its reason
                        // is returned without this node's own reasons.
                        return false;
                    }
                }
            }

            // Sessions?
            if (Sessions.Count > 0)
            {
                reason += Strings.Error_NodeContainsSessions + Environment.NewLine;
                res = false;
            }

            // Costs?
            if (Costs.Count > 0)
            {
                reason += Strings.Error_NodeContainsCosts + Environment.NewLine;
                res = false;
            }

            return res;
        }

        /// <summary>
        /// Sets the employees linked to that node
        /// </summary>
        /// <param name="employees">List of employees</param>
        internal void SetEmployees(IEnumerable<Employee> employees)
        {
            _employees = new List<Employee>(employees);
        }

        /// <summary>
        /// Sets the groups linked to that node
        /// </summary>
        /// <param name="groups">List of groups</param>
        internal void SetGroups(IEnumerable<Group> groups)
        {
            _groups = new List<Group>(groups);
        }

        /// <summary>
        /// Sets the wages linked to that node
        /// </summary>
        /// <param name="wages">List of wages</param>
        internal void SetWages(IEnumerable<PackageWage> wages)
        {
            _wages = new List<PackageWage>(wages);
        }

        /// <summary>
        /// Adds session access for the given employee to this node.
        /// Uses its own database entity
        /// </summary>
        /// <param name="employee">the given employee</param>
        private void InternalAddSessionAccess(Employee employee, Entities context)
        {
            AccessPackage acc = GetAccDescriptor(employee.AutoID, context);
            AccessEntityData data = acc.GetDataContract();

            // Access is granted whenever either right is still set on the descriptor. Both flags
            // are changed together.
            if (!acc.UnAddedTyp.Contains(Constants.ACC_ADDSESSION)
                || !AccDescriptor.UnAddedTyp.Contains(Constants.ACC_READ))
            {
                data.HasAddSessionAccess = true;
                data.HasReadAccess = true;
                acc.ApplyDataContract(data);
                acc.SaveChanges(context);
            }
        }

        /// <summary>
        /// Removes session access rights for the employee on this package
        /// Uses own entity
        /// </summary>
        private void InternalRemoveSessionAccess(Employee employee, Entities context)
        {
            AccessPackage acc = GetAccDescriptor(employee.AutoID, context);
            AccessEntityData data = acc.GetDataContract();

            if (acc.UnAddedTyp.Contains(Constants.ACC_ADDSESSION)
                || AccDescriptor.UnAddedTyp.Contains(Constants.ACC_READ))
            {
                data.HasAddSessionAccess = false;
                data.HasReadAccess = false;
                acc.ApplyDataContract(data);
                acc.SaveChanges(context);
            }
        }

        /// <summary>
        /// Calculates debit hours
        /// </summary>
        /// <param name="recursive">Does our childs have to calculate their hours?</param>
        /// <param name="ent">Database entities, if any</param>
        protected override void InternalCalculateHours(bool recursive, Entities ent = null)
        {
            decimal debitSum = 0;
            decimal overallDebit = 0;
            decimal creditSum = 0;
            decimal preparedSum = 0;
            decimal preparedCostSum = 0;
            decimal billedSum = 0;
            decimal billedCostSum = 0;
            decimal offeredSum = 0;
            decimal offeredCostSum = 0;
            decimal calculatedSum = 0;
            decimal calculatedCostSum = 0;

            short billType = -1;
            short costBilltype = -1;

            bool childFound = false;
            bool offeredFound = false;
            bool offeredCostFound = false;
            bool calcFound = false;
            bool calcCostFound = false;

            string before = "Calculate hours and costs for " + Path.ToString() + Environment.NewLine;
            before += "Data before: " + InterfaceTools.LogThis(this, typeof(PackageData)) + Environment.NewLine;

            string beforevalue = InterfaceTools.LogThis(this, typeof(PackageData));

            #region Gt Data Update

            // Möglicherweise sind Nodes noch ungeladen.. (old / reloaded?)
            if (CheckStrucTimeStamp(ent) == TimeStampResult.ParentOutDated)
            {
                RefreshChilds(ent);
            }

            if (CheckDataTimeStamp(ent) != TimeStampResult.NoUpdate)
            {
                RefreshData(ent);
            }

            #endregion Gt Data Update

            foreach (UserPackage package in Childs)
            {
                childFound = true;

                if (package.CheckDataTimeStamp(ent) != TimeStampResult.NoUpdate)
                {
                    package.RefreshData(ent);
                }

                if (recursive)
                {
                    package.InternalCalculateHours(true, ent);
                }

                debitSum += package.DebitHours;
                overallDebit += package.DebitCost;

                if (package.OfferedHours != null)
                {
                    offeredFound = true;
                    offeredSum += (decimal)package.OfferedHours;
                }

                if (package.OfferedCost != null)
                {
                    offeredCostFound = true;
                    offeredCostSum += (decimal)package.OfferedCost;
                }

                if (package.CalculatedHours != null)
                {
                    calcFound = true;
                    calculatedSum += (decimal)package.CalculatedHours;
                }

                if (package.CalculatedCost != null)
                {
                    calcCostFound = true;
                    calculatedCostSum += (decimal)package.CalculatedCost;
                }

                preparedSum += package.PreparedHours;
                preparedCostSum += package.PreparedCost;
                billedSum += package.BilledHours;
                billedCostSum += package.BilledCost;

                // The first child sets the bill type, and any child that differs turns it into
                // Mixed.
                if (billType == -1)
                {
                    billType = (short)package.Billtype;
                }

                if (costBilltype == -1)
                {
                    costBilltype = (short)package.CostBilltype;
                }

                if ((short)package.Billtype != billType)
                {
                    billType = (short)BillType.Mixed;
                }

                if ((short)package.CostBilltype != costBilltype)
                {
                    costBilltype = (short)BillType.Mixed;
                }

                before += "Child: " + package.Caption + "(" + package.AutoID
                    + ") , Deb " + package.DebitHours + " Calc " + package.CalculatedHours
                    + " Off " + package.OfferedHours + " Cred " + package.CreditHours + Environment.NewLine;
            }

            if (childFound)
            {
                before += "Childs where found" + Environment.NewLine;

                // debit
                if (DebitHours < debitSum)
                {
                    if (DebitLock)
                    {
                        throw new ApplicationException(Strings.Error_DebitHoursExceeded + " (NodeID: " + AutoID + ")");
                    }
                    else
                    {
                        // The raised hours are snapped to the step. Raised debit cost is used as
                        // summed, without snapping.
                        DebitHours = InterfaceTools.SnapDuration(debitSum, (int)_application.Settings.SnapValue);
                    }
                }

                // overallDebitHours
                if (DebitCost < overallDebit)
                {
                    if (CostDebitLock)
                    {
                        throw new ApplicationException(Strings.Error_DebitCostExceeded + " (NodeID: " + AutoID + ")");
                    }
                    else
                    {
                        DebitCost = overallDebit;
                    }
                }

                // Under HK1 the billed sum is taken from the children only if at least one child
                // has an offer.
                if (!(Billtype == BillType.HK1 && !offeredFound))
                {
                    BilledHours = billedSum;
                }

                if (!(CostBilltype == BillType.HK1 && !offeredCostFound))
                {
                    BilledCost = billedCostSum;
                }

                PreparedHours = preparedSum;
                PreparedCost = preparedCostSum;

                Billtype = (BillType)billType;
                CostBilltype = (BillType)costBilltype;

                // Offered and calculated values are overwritten only when some child has one.
                // Otherwise the node keeps its own value.
                if (offeredFound)
                {
                    OfferedHours = offeredSum;
                }

                if (offeredCostFound)
                {
                    OfferedCost = offeredCostSum;
                }

                if (calcFound)
                {
                    CalculatedHours = calculatedSum;
                }

                if (calcCostFound)
                {
                    CalculatedCost = calculatedCostSum;
                }

                SaveData(ent);
            }

            before += "Data after: " + InterfaceTools.LogThis(this, typeof(PackageData));
            string afterdata = InterfaceTools.LogThis(this, typeof(PackageData));
            _application.GetLog().AddLog(SharedConst.ACTION_CALCULATEHOURS,
                before, Constants.DATATYPE_PACKAGE, AutoID, beforevalue, afterdata);
        }

        /// <summary>
        /// Sees whether the given package tree in the local cache is outdated
        /// </summary>
        /// <param name="packageID">the node wher the check shall start or -1 for all root nodes!</param>
        public static TimeStampResult CheckStrucTimeStamp(int packageID, XTApplication app)
        {
            UserPackage package = app.GetUserPackage(packageID);
            if (package != null)
            {
                return package.CheckStrucTimeStamp(null);
            }
            else
            {
                // A package that is not in the local store is reported as locally outdated.
                return TimeStampResult.LocalOutDated;
            }
        }

        /// <summary>
        /// Refreshes the data and also the access for this package
        /// </summary>
        /// <param name="ent">database entities object</param>
        public override void RefreshAll(Entities ent = null)
        {
            base.RefreshAll(ent);
            // Clearing the descriptor makes the next AccDescriptor call rebuild it. Descriptors of
            // the children still point at the old one.
            _accessPackage = null;
        }

        /// <summary>
        /// refreshes accs for whole childtree
        /// </summary>
        public void RefreshChildAcc()
        {
            Childs.ForEach(ch =>
            {
                ch._accessPackage = null;
                ch.RefreshChildAcc();
            });
        }

        /// <summary>
        /// Sets the finish state of the package an all childs below & all parents above
        /// </summary>
        /// <param name="finish">Finish the package?</param>
        /// <param name="ent">The dataenttiy context</param>
        /// <param name="withChilds">Change the finish state of childs</param>
        internal void SetFinish(bool finish, Entities ent, bool withChilds = true)
        {
            string before = InterfaceTools.LogThis(this, typeof(PackageData));
            if (CheckStrucTimeStamp(ent) == TimeStampResult.ParentOutDated)
            {
                // RefreshChilds runs without the caller's context here.
                RefreshChilds();
            }

            ARBPAK node;

            // changes in db
            if (withChilds)
            {
                foreach (UserPackage child in Childs)
                {
                    child.SetFinish(finish, ent);
                }
            }

            node = GetDBObj(ent);
            // AKTUELL holds the opposite of finish: "N" means finished.
            node.AKTUELL = finish ? "N" : "Y";
            Actual = !finish;

            if (finish)
            {
                // Remove project visibility
                if ((Visibility & 2) == 2)
                {
                    node.VISIBILITY = (short)(Visibility ^ 2);
                    Visibility = (short)node.VISIBILITY;
                }
            }
            else     // Activate parents as well
            {
                // Reopening a package also reopens its inactive ancestors, but without touching
                // their other children.
                if (!IsRoot && !Parent.Actual)
                {
                    Parent.SetFinish(finish, ent, false);
                }
            }

            string after = InterfaceTools.LogThis(this, typeof(PackageData));
            _application.GetLog().AddLog(SharedConst.ACTION_FINISHNODE,
                "Set finish state of node " + Path + " to " + finish, Constants.DATATYPE_PACKAGE, AutoID, before, after);
        }

        /// <summary>
        /// Gets the ID of the root node of our tree
        /// </summary>
        ///<returns>ID of the root package</returns>
        public int GetProjectID()
        {
            if (IsRoot)
            {
                return AutoID;
            }
            else
            {
                return Parent.GetProjectID();
            }
        }

        /// <summary>
        /// Sets the groups of the node in the database and creates historic table assignments
        /// </summary>
        /// <param name="context">Database conntext</param>
        /// <param name="groupIDs">IDs of the groups to be added to the node</param>
        internal void SetNodeGroupsInternal(Entities context, IEnumerable<int> groupIDs)
        {
            List<int> idsToAdd = new List<int>();
            List<int> idsToRemove = new List<int>();

            SetNodeGroupsInternal(context, groupIDs, idsToAdd, idsToRemove);
        }

        /// <summary>
        /// Sets the groups of the node in the database and creates historic table assignments
        /// </summary>
        /// <param name="context">Database conntext</param>
        /// <param name="groupIDs">IDs of the groups to be added to the node</param>
        /// <param name="idsToAdd"></param>
        /// <param name="idsToRemove"></param>
        private void SetNodeGroupsInternal(Entities context, IEnumerable<int> groupIDs, List<int> idsToAdd, List<int> idsToRemove)
        {
            ARBPAK dataNode = context.ARBPAK.Include("GROUPS").FirstOrDefault(no => no.ARBEITSPAKETID == AutoID);
            List<GROUPS> dataNGroups = context.GROUPS.Where(gr => groupIDs.Contains(gr.AUTOID)).ToList();

            string before = InterfaceTools.LogThis(
                new PackageLists { Groups = dataNode.GROUPS.Select(dbGroup => Group.GetGroup(dbGroup.AUTOID)).ToList<GroupData>(), Node = Clone() }, typeof(PackageLists));

            // Find out what to add and what to remove
            idsToAdd.AddRange(dataNGroups.Select(gr => gr.AUTOID).ToList().Except(dataNode.GROUPS.Select(gr => gr.AUTOID)));
            idsToRemove.AddRange(dataNode.GROUPS.Select(gr => gr.AUTOID).ToList().Except(dataNGroups.Select(gr => gr.AUTOID)));

            #region Update Database

            var dbGroupsToBeAdded = dataNGroups.Where(gr => idsToAdd.Contains(gr.AUTOID)).ToList();
            var dbGroupsToBeRemoved = dataNode.GROUPS.Where(gr => idsToRemove.Contains(gr.AUTOID)).ToList();

            dbGroupsToBeAdded.ForEach(gr => dataNode.GROUPS.Add(gr));
            dbGroupsToBeRemoved.ForEach(gr => dataNode.GROUPS.Remove(gr));

            #endregion Update Database

            if (dbGroupsToBeAdded.Any() || dbGroupsToBeRemoved.Any())
            {
                string after = InterfaceTools.LogThis(
                    new PackageLists { Groups = dataNode.GROUPS.Select(dbGroup => Group.GetGroup(dbGroup.AUTOID)).ToList<GroupData>(), Node = Clone() }, typeof(PackageLists));
                _application.GetLog().AddLog(
                    SharedConst.ACTION_ADDEMPTONODE, "Groups changed", Constants.DATATYPE_PACKAGE, AutoID, before, after);
            }
        }

        /// <summary>
        /// Sets the employees of the node in the database and creates historic table assignments
        /// </summary>
        /// <param name="context">Database conntext</param>
        /// <param name="empIDs">IDs of the employees to be added to the node</param>
        internal void SetNodeEmployeesInternal(Entities context, IEnumerable<int> empIDs)
        {
            List<int> idsToAdd = new List<int>();
            List<int> idsToRemove = new List<int>();

            SetNodeEmployeesInternal(context, empIDs, idsToAdd, idsToRemove);
        }

        /// <summary>
        /// Sets the employees of the node in the database and creates historic table assignments
        /// </summary>
        /// <param name="context">Database conntext</param>
        /// <param name="empIDs">IDs of the employees to be added to the node</param>
        /// <param name="idsToAdd">List of IDs that must be added</param>
        /// <param name="idsToRemove">List of IDs that must be removed</param>
        private void SetNodeEmployeesInternal(Entities context, IEnumerable<int> empIDs, List<int> idsToAdd, List<int> idsToRemove)
        {
            ARBPAK dataNode = context.ARBPAK.Include("MITARBEI").FirstOrDefault(no => no.ARBEITSPAKETID == AutoID);
            List<MITARBEI> dataNEmployees = context.MITARBEI.Where(em => empIDs.Contains(em.MITARBEITERID)).ToList();

            string before = InterfaceTools.LogThis(
                new PackageLists { Employees = dataNode.MITARBEI.Select(dbEmp => Employee.GetEmployee(dbEmp.MITARBEITERID)).ToList<EmployeeData>(), Node = Clone() }, typeof(PackageLists));

            // Find out what to add and what to remove
            idsToAdd.AddRange(dataNEmployees.Select(gr => gr.MITARBEITERID).ToList().Except(dataNode.MITARBEI.Select(gr => gr.MITARBEITERID)));
            idsToRemove.AddRange(dataNode.MITARBEI.Select(em => em.MITARBEITERID).ToList().Except(dataNEmployees.Select(gr => gr.MITARBEITERID)));

            #region Update Database

            var dbEmpsToBeAdded = dataNEmployees.Where(em => idsToAdd.Contains(em.MITARBEITERID)).ToList();
            var dbEmpsToBeRemoved = dataNode.MITARBEI.Where(em => idsToRemove.Contains(em.MITARBEITERID)).ToList();

            dbEmpsToBeAdded.ForEach(em => dataNode.MITARBEI.Add(em));
            // Every employee added to the node also receives session and read access, using the
            // same context.
            dbEmpsToBeAdded.ForEach(em => InternalAddSessionAccess(Employee.GetEmployee(em.MITARBEITERID), context));

            dbEmpsToBeRemoved.ForEach(em => dataNode.MITARBEI.Remove(em));
            dbEmpsToBeRemoved.ForEach(em => InternalRemoveSessionAccess(Employee.GetEmployee(em.MITARBEITERID), context));


            List<int?> nullableRemoveIdList = idsToRemove.Select(id => (int?)id).ToList();

            // Wages of removed employees for this package are deleted. The value 3 identifies the
            // source table of these wage rows.
            var toDelete = context.SAETZE.Where(dbWage => dbWage.SOURCETABLE == 3 && dbWage.SOURCEID == AutoID && nullableRemoveIdList.Contains(dbWage.MITARBEITERID));
            context.SAETZE.RemoveRange(toDelete);

            #endregion Update Database

            // The non-short-circuit | evaluates both sides. The result is the same as with ||.
            if (dbEmpsToBeAdded.Any() | dbEmpsToBeRemoved.Any())
            {
                string after = InterfaceTools.LogThis(
                    new PackageLists { Employees = dataNode.MITARBEI.Select(dbEmp => Employee.GetEmployee(dbEmp.MITARBEITERID)).ToList<EmployeeData>(), Node = Clone() },
                    typeof(PackageLists));
                _application.GetLog().AddLog(SharedConst.ACTION_ADDEMPTONODE,
                    "Employees Changed", Constants.DATATYPE_PACKAGE, AutoID, before, after);
            }
        }

        /// <summary>
        /// Sets the groups and employees of this node, bequeathing additions (and recovering if neccessary) to the parent.
        /// </summary>
        /// <param name="groupIDs">Groups to add and bequeath to the parent</param>
        /// <param name="empIDs">Employees to add and bequeath to the parent</param>
        /// <param name="bequeath">Wether to bequeath additions to childs</param>
        /// <param name="forceParents">Force the parents to be set (other than only to the added elements)</param>
        internal void SetNodeGroupsEmployees(Entities context, IEnumerable<int> groupIDs, IEnumerable<int> empIDs, bool bequeath, bool forceParents = false)
        {
            List<int> groupIDsAdded = new List<int>();
            List<int> groupIDsRemoved = new List<int>();
            SetNodeGroupsInternal(context, groupIDs, groupIDsAdded, groupIDsRemoved);

            List<int> empIDsAdded = new List<int>();
            List<int> empIDsRemoved = new List<int>();
            SetNodeEmployeesInternal(context, empIDs, empIDsAdded, empIDsRemoved);
            // Saving happens before the lists are reloaded, so LoadGroupsEmployees sees the new
            // links.
            context.SaveChanges();
            LoadGroupsEmployees(context);

            // Re-/Verbriefung
            if (!IsRoot)
            {
                if (forceParents)
                {
                    // With forceParents the whole set is pushed upward. Otherwise only the
                    // additions go to the parent, so an ancestor always contains everything its
                    // children hold.
                    Parent.EnsureGroupsEmployeesAdded(context, groupIDs, empIDs);
                }
                else
                {
                    Parent.EnsureGroupsEmployeesAdded(context, groupIDsAdded, empIDsAdded);
                }

                // The parent drops removed IDs only if no other child still needs them. This child
                // is skipped because its data may still be cached.
                Parent.CheckGroupsEmployeesNecessary(context, groupIDsRemoved, empIDsRemoved, AutoID);
            }

            foreach (UserPackage child in Childs)
            {
                // Removals always propagate downward. Additions propagate downward only when
                // bequeath is set.
                child.EnsureGroupsEmployeesRemoved(context, groupIDsRemoved, empIDsRemoved);
                if (bequeath)
                {
                    child.EnsureGroupsEmployeesAdded(context, groupIDsAdded, empIDsAdded, true);
                }
            }

            LoadGroupsEmployees(context);
        }

        /// <summary>
        /// Ensures that groups and employees exist
        /// </summary>
        public void EnsureGroupsEmployeesRemoved(Entities context, IEnumerable<int> groupIDs, IEnumerable<int> empIDs)
        {
            if (_groups == null)
            {
                LoadGroups(context);
            }

            if (_employees == null)
            {
                LoadEmployees(context);
            }

            var grIDsToBeRemoved = groupIDs.Intersect(Groups.Select(gr => gr.AutoID));
            var empIDsToBeRemoved = empIDs.Intersect(Employees.Select(em => em.AutoID));

            if (grIDsToBeRemoved.Any() || empIDsToBeRemoved.Any())
            {
                if (grIDsToBeRemoved.Any())
                {
                    var remainingIDs = Groups.Select(gr => gr.AutoID).Except(grIDsToBeRemoved);
                    SetNodeGroupsInternal(context, remainingIDs);
                    LoadGroups(context);
                }

                if (empIDsToBeRemoved.Any())
                {
                    var remainingIDs = Employees.Select(em => em.AutoID).Except(empIDsToBeRemoved);
                    SetNodeEmployeesInternal(context, remainingIDs);
                    LoadEmployees(context);
                }

                Childs.ForEach(ch => ch.EnsureGroupsEmployeesRemoved(context, grIDsToBeRemoved, empIDsToBeRemoved));
            }
        }

        /// <summary>
        /// Ensures that groups and employees are written to the package if childs need them to be
        /// </summary>
        public void CheckGroupsEmployeesNecessary(Entities context, IEnumerable<int> groupIDs, IEnumerable<int> empIDs, int skipChildID = -1)
        {
            #region Wird neu gesetzt / Sorgt für rekursive aktualisierung.

            Childs.ForEach(ch => ch.LoadGroupsIfNecessary(context));
            Childs.ForEach(ch => ch.LoadEmployeesIfNecessary(context));

            #endregion Wird neu gesetzt / Sorgt für rekursive aktualisierung.

            // An ID is kept if any child other than skipChildID still holds it. Anything else is
            // removed from this node and checked again one level up.
            var grIDsToKeep = new HashSet<int>(Childs.SelectMany(ch => ch.AutoID != skipChildID ? ch.Groups : Enumerable.Empty<Group>()).Select(gr => gr.AutoID).Distinct().Intersect(groupIDs));
            var grIDsToRemove = groupIDs.Except(grIDsToKeep);

            var empIDsToKeep = new HashSet<int>(Childs.SelectMany(ch => ch.AutoID != skipChildID ? ch.Employees : Enumerable.Empty<Employee>()).Select(em => em.AutoID).Distinct().Intersect(empIDs));
            var empIDsToRemove = empIDs.Except(empIDsToKeep);

            if (empIDsToRemove.Any() || grIDsToRemove.Any())
            {
                if (grIDsToRemove.Any())
                {
                    var remainingIDs = Groups.Select(gr => gr.AutoID).Except(grIDsToRemove);
                    SetNodeGroupsInternal(context, remainingIDs);
                    LoadGroups(context);
                }

                if (empIDsToRemove.Any())
                {
                    var remainingIDs = Employees.Select(em => em.AutoID).Except(empIDsToRemove);
                    SetNodeEmployeesInternal(context, remainingIDs);
                    LoadEmployees(context);
                }

                Parent?.CheckGroupsEmployeesNecessary(context, grIDsToRemove, empIDsToRemove, AutoID);
            }
        }

        /// <summary>
        /// Add the IDs in the Collections aditionally
        /// </summary>
        public void EnsureGroupsEmployeesAdded(Entities context, IEnumerable<int> groupIDs, IEnumerable<int> empIDs, bool withChildren = false)
        {
            if (_groups == null)
            {
                LoadGroups(context);
            }

            if (_employees == null)
            {
                LoadEmployees(context);
            }

            var grIDsToAdd = groupIDs.Except(Groups.Select(gr => gr.AutoID));
            var empIDsToAdd = empIDs.Except(Employees.Select(em => em.AutoID));

            if (grIDsToAdd.Any() || empIDsToAdd.Any())
            {
                if (grIDsToAdd.Any())
                {
                    var ids = Groups.Select(gr => gr.AutoID).Union(grIDsToAdd);
                    SetNodeGroupsInternal(context, ids);
                    LoadGroups(context);
                }

                if (empIDsToAdd.Any())
                {
                    var ids = Employees.Select(em => em.AutoID).Union(empIDsToAdd);
                    SetNodeEmployeesInternal(context, ids);
                    LoadEmployees(context);
                }

                // Only IDs that were actually new here are passed upward, so the recursion stops
                // at the first ancestor that already has them.
                Parent?.EnsureGroupsEmployeesAdded(context, grIDsToAdd, empIDsToAdd);
            }

            if (withChildren)
            {
                foreach (UserPackage child in Childs)
                {
                    child.EnsureGroupsEmployeesAdded(context, groupIDs, empIDs, withChildren);
                }
            }
        }

        public static ICollection<UserPackage> GetLastBooked(XTApplication application, int count)
        {
            // The ID list comes from the user's 300 most recent sessions. Distinct after ToList
            // keeps the first occurrence, so the most recent package comes first.
            var sessionPackageTableBySessions = GetContext().ARBSIT.Where
                                   (session => session.BEARBEITERID == application.LoginUser.AutoID).OrderByDescending
                                   (session => session.DATUM).Select
                                   (session => session.ARBEITSPAKETID).Take(300).ToList().Distinct();
            List<UserPackage> packages = new List<UserPackage>();
            foreach (var packageID in sessionPackageTableBySessions)
            {
                UserPackage package = application.GetUserPackage(packageID);
                // Packages that are not in the store or not readable are skipped and do not count
                // toward the requested number.
                if (package != null && package.AccDescriptor.HasReadAccess())
                {
                    packages.Add(package);
                }

                if (packages.Count >= count)
                {
                    break;
                }
            }
            return packages.Take(count).ToList();
        }   //GetLastBooked
        #endregion Public Methods
    } // UserPackage
} // Namespace
