using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Data.Entity;

using XTModel;
using XTDatabase;
using DalteRen;
using DalteRen.Enums;
using DataType = DalteRen.Enums.DataType;
using DalteRen.DataContracts;
using DalteRen.Shared;
using XTCore.Employees;
using XTCore.Costs;
using XTCore.Access;


namespace XTCore
{
    /// <summary>
    ///  Klasse für die Arbeitspakete. Das eigentliche Objekt ist AutoID.
    /// </summary>
    public abstract partial class Package : PackageData, IXTDBObject
    {
        #region Datencontainer

        /// <summary>
        /// Untergeordnete Packete
        /// </summary>
        protected List<Package> _childs;
        /// <summary>
        /// Mitglieder
        /// </summary>
        protected List<Employee> _employees;
        /// <summary>
        /// Stundensätze
        /// </summary>
        protected List<PackageWage> _wages;

        /// <summary>
        /// Benutzergruppen
        /// </summary>
        protected List<Group> _groups;
        /// <summary>
        /// Kunde
        /// </summary>
        protected Customer _customer;
        /// <summary>
        /// Sitzungen
        /// </summary>
        protected List<Session> _sessions;
        /// <summary>
        /// Kosten
        /// </summary>
        protected List<Cost> _costs;

        #endregion

        #region Properties

        /// <summary>
        /// Zufällige, frei wählbare Referenz
        /// </summary>
        public Guid identifier = Guid.NewGuid();

        /// <summary>
        /// ID des Kunden
        /// </summary>
        protected int _customerID = -1;

        /// <summary>
        /// Zufällige Kennung
        /// </summary>
        protected Guid _unique = Guid.NewGuid();

        /// <summary>
        /// Kennung für TimeStamp der Struktur (ist im Pakete vermerkt
        /// </summary>
        protected DateTime _strucTimeStamp;

        /// <summary>
        /// Kennung für TimeStamp der Daten (ist im Pakete vermerkt)
        /// </summary>
        protected DateTime _dataTimeStamp;

        /// <summary>
        /// Eltern
        /// </summary>
        protected Package _parent;

        /// <summary>
        /// ID des ersten übergeordneten Paketes, welches eine Kreditzeitbeschränkung enthält
        /// </summary>
        public int FreeCreditHoursPackageID { get; set; } = -1;

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Berechnet den anteiligen Fortschritt des Packetes und aktualisiert die Datenbank mit diesem Wert
        /// </summary>
        public abstract void CalculateProgress(Entities ent = null);

        /// <summary>
        /// Lädt alle Unterpackete
        /// </summary>
        protected abstract void LoadChilds(Entities ent = null);

        /// <summary>
        /// Holt die Unterpackete
        /// </summary>
        /// <returns>Liste mit Unterpaketen</returns>
        protected abstract List<Package> GetChilds();

        /// <summary>
        /// Berechnet die Rechenwerte der Packete aus den Daten seiner Unterpackete wieder und aktualisiert die Datenbank mit diesen Werten
        /// </summary>
        public abstract void CalculateDebitValues(Entities ent, bool setToZero);

        #endregion

        #region Constructors

        /// <summary>
        /// Privater Konstruktor
        /// </summary>
        protected Package()
        {
        }

        #endregion

        #region General Properties

        /// <summary>
        /// Abrechnungsart nur für Arbeitszeiten
        /// </summary>
        public override DalteRen.Enums.BillType Billtype
        {
            get
            {
                return (BillType)billType;
            }
            set
            {
                billType = (short)value;
                if (!IsRoot)
                    Parent.Billtype |= value;
            }
        }

        /// <summary>
        /// Abrechnungsart nur für Kosten
        /// </summary>
        public override DalteRen.Enums.BillType CostBilltype
        {
            get
            {
                return (BillType)costBillType;
            }
            set
            {
                costBillType = (short)value;
                if (!IsRoot)
                    Parent.CostBilltype |= value;
            }
        }

        /// <summary>
        /// Bearbeitungsstand
        /// </summary>
        public short Progress
        {
            get
            {
                return progress;
            }
            set
            {
                progress = value;
            }
        }

        /// <summary>
        /// Hat das Paket Unterpakete
        /// </summary>
        public virtual bool HasChildren
        {
            get;
            set;
        }

        /// <summary>
        /// Benutzerfelder
        /// </summary>
        public string UserText1
        {
            get;
            set;
        }
        public string UserText2
        {
            get;
            set;
        }
        public string UserText3
        {
            get;
            set;
        }
        public string UserText4
        {
            get;
            set;
        }
        public string UserText5
        {
            get;
            set;
        }

        #endregion

        #region Childs

        /// <summary>
        /// Hole das übergeordnete Paket
        /// </summary>
        protected virtual Package GetParent()
        {
            return _parent;
        }

        /// <summary>
        /// Übergeordnetes Paket
        /// </summary>
        public virtual Package Parent
        {
            get
            {
                return GetParent();
            }

            set
            {
                _parent = value;
            }
        }

        /// <summary>
        /// Untergeordnete Pakete
        /// </summary>
        public virtual List<Package> Childs
        {
            get
            {
                LoadChilds();
                return GetChilds();
            }
        }

        #endregion

        #region Wages

        /// <summary>
        /// Lade die Stundensätze
        /// </summary>
        internal void LoadWages(Entities context)
        {
            List<PackageWage> newWages = new List<PackageWage>();
            ARBPAK dbNode = GetDBObj(context);
            if (dbNode != null)
            {
                context.Entry(dbNode).Collection(d => d.SAETZE).Load();
                // Only rows without an employee are package rates. Employee-specific rates are
                // skipped.
                var prizes = dbNode.SAETZE.Where(s => s.MITARBEITERID == null);
                foreach (var prize in prizes)
                {
                    newWages.Add(new PackageWage(prize));
                }
            }
            //Wenn noch keine Sätze definiriert sind -> neuen Satz hinzufügen (ausgehend vom Default)
            if (!newWages.Any())
                newWages.Add(new PackageWage(InterfaceTools.GetNewDefaultWage(null)));

            _wages = newWages;
        }
        /// <summary>
        /// Stundensätze
        /// </summary>
        public List<PackageWage> Wages
        {
            get
            {
                if (_wages == null)
                {
                    Entities ent = XTDatabase.XTDatabase.GetContext();

                    LoadWages(ent);
                }
                return _wages;
            }
        }

        /// <summary>
        /// Hole Stundensatz für ein bestimmtes Datum
        /// </summary>
        /// <param name="date"> Datum im UTC</param>
        public PackageWage GetWage(DateTime date)
        {
            // ValidFrom is inclusive and ValidUntil exclusive. Returns null when no rate covers
            // the date.
            return Wages.FirstOrDefault(s => s.ValidFrom <= date && s.ValidUntil > date);
        }

        #endregion


        #region Access

        /// <summary>
        /// Hole den Zugriffsdescriptor auf dieses Package
        /// </summary>
        /// <returns></returns>
        public AccessPackage GetAccDescriptor(AccessControl accControl)
        {
            AccessPackage accPackage = null;
            if (IsRoot)
            {
                accPackage = new AccessPackage(accControl, this);
            }
            else
            {
                accPackage = new AccessPackage(accControl, this, Parent.GetAccDescriptor(accControl));
            }
            return accPackage;
        }

        /// <summary>
        /// Hole die Rechte für einen bestimmten Mitarbeiter ohne Controldatei
        /// </summary>
        /// <param name="employeeID">ID des Mitarbeiters</param>
        /// <returns>Zugriffsdescriptor für diesen Mitarbeiter</returns>
        public AccessPackage GetAccDescriptor(int employeeID, Entities context = null)
        {
            AccessPackage accPackage = null;
            if (IsRoot)
            {
                accPackage = new AccessPackage(employeeID, this, context);
            }
            else
            {
                accPackage = new AccessPackage(employeeID, this, Parent.GetAccDescriptor(employeeID, null), context);
            }
            return accPackage;
        }

        #endregion

        #region Customer

        /// <summary>
        /// Kunde, der zu diesem Paket gehört. Der Kunde muss immer in Beziehung zum Hauptpaket sei
        /// </summary>
        public Customer Customer
        {
            get
            {
                // Loaded lazily and only for ids greater than 0. An id that cannot be found leaves
                // the customer null and is queried again on the next access.
                if (_customer == null && _customerID > 0)
                {
                    var customer = XTDatabase.XTDatabase.GetContext().KUNDEN.Where(c => c.KUNDENID == _customerID).SingleOrDefault();
                    if (customer != null)
                        _customer = new Customer(customer);
                }

                return _customer;
            }
            set
            {
                if (value != null)
                    _customerID = value.AutoID;
                else
                    _customerID = -1;
                _customer = value;
            }
        }
        #endregion

        #region Groups

        /// <summary>
        /// Lade die Mitglieder und Gruppen falls diese noch nicht gesetzt sind
        /// </summary>
        internal void LoadGroupsIfNecessary(Entities context)
        {
            if (_groups == null) LoadGroups(context);
        }

        /// <summary>
        /// Lade zuerst die Gruppen, dann die Mitglieder
        /// </summary>
        internal void LoadGroups(Entities context)
        {
            var group = (from no in context.ARBPAK.Include("GROUPS") where no.ARBEITSPAKETID == AutoID select no).SingleOrDefault();
            IEnumerable<int> groupIDs = group == null ? Enumerable.Empty<int>() : from gr in @group.GROUPS select gr.AUTOID;
            LoadGroups(groupIDs);
        }
        #endregion

        #region Employees
        /// <summary>
        /// Lade die Mitglieder falls diese noch nicht gesetzt sind
        /// </summary>
        internal void LoadEmployeesIfNecessary(Entities context)
        {
            if (_employees == null) LoadEmployees(context);
        }

        /// <summary>
        /// Lade die Mitglieder
        /// </summary>
        internal void LoadEmployees(Entities context)
        {
            var emp = (from no in context.ARBPAK.Include("MITARBEI") where no.ARBEITSPAKETID == AutoID select no).SingleOrDefault();
            IEnumerable<int> empIDs = emp == null ? Enumerable.Empty<int>() : from em in emp.MITARBEI select em.MITARBEITERID;
            LoadEmployees(empIDs);
        }

        /// <summary>
        /// Create Employee List from IDs
        /// </summary>
        /// <param name="empIDs"></param>
        private void LoadEmployees(IEnumerable<int> empIDs)
        {
            _employees = new List<Employee>();
            foreach (int id in empIDs)
            {
                Employee emp = Employee.GetEmployee(id);
                // Employees not in the cache trigger one cache refresh. Ids still unknown get a
                // placeholder marked "<Error>" so the list keeps every stored id.
                if (emp == null)
                {
                    Employee.RefreshCache();
                    emp = Employee.GetEmployee(id);

                    //Platzhalter
                    if (emp == null)
                    {
                        emp = new Employee();
                        emp.AutoID = id;
                        emp.Login = emp.SurName = "<Error> Emp ID " + id;
                    }
                }
                _employees.Add(emp);
            }
            // Sorted by login regardless of database order.
            _employees = _employees.OrderBy(em => em.Login).ToList();
        }

        /// <summary>
        /// Create Group List from IDs
        /// </summary>
        /// <param name="groupIDs"></param>
        private void LoadGroups(IEnumerable<int> groupIDs)
        {
            _groups = new List<Group>();
            foreach (int id in groupIDs)
            {
                Group gr = Group.GetGroup(id);
                if (gr == null)
                {
                    Group.RefreshCache();
                    gr = Group.GetGroup(id);

                    //Platzhalter
                    if (gr == null)
                    {
                        gr = new Group();
                        gr.AutoID = id;
                        gr.Name = "<Error> Group ID " + id;
                    }
                }
                _groups.Add(gr);
            }
            // Groups are sorted by name.
            _groups = _groups.OrderBy(gr => gr.Name).ToList();
        }

        /// <summary>
        /// Laden aller Gruppen und Mitarbeiterobjekten auf einmal
        /// </summary>
        internal void LoadGroupsEmployees(Entities context)
        {
            var node = (from no in context.ARBPAK.Include("MITARBEI").Include("GROUPS") where no.ARBEITSPAKETID == AutoID select no).SingleOrDefault();
            var empIDs = node == null ? null : from em in node.MITARBEI select em.MITARBEITERID;
            var groupIDs = node == null ? null : from gr in node.GROUPS select gr.AUTOID;
            // A missing package row yields empty lists instead of null, so the lazy getters do not
            // retry on every access.
            if (empIDs == null || groupIDs == null)
            {
                Trace.TraceWarning("No Data found in LoadGroupsEmployees for NodeID: " + AutoID);
                _employees = new List<Employee>();
                _groups = new List<Group>();
                return;
            }
            LoadEmployees(empIDs);
            LoadGroups(groupIDs);
        }

        public List<Employee> Employees
        {
            get
            {
                if (_employees == null)
                {
                    Entities ent = XTDatabase.XTDatabase.GetContext();
                    LoadGroupsEmployees(ent);
                }
                return _employees;
            }
        }

        public List<Group> Groups
        {
            get
            {
                if (_groups == null)
                {
                    Entities ent = XTDatabase.XTDatabase.GetContext(); LoadGroupsEmployees(ent);
                }
                return _groups;
            }
        }

        /// <summary>
        /// Zusammenfassung der Mitglieder der untergeordneten Gruppen und der eigenen Mitglieder im Paket
        /// </summary>
        public List<Employee> ResolvedEmployees
        {
            get
            {
                // Group members and direct members are merged. Distinct removes people reached by
                // more than one path.
                return Groups.SelectMany(gr => gr.Employees).Concat(Employees).Distinct().ToList();
            }
        }

        /// <summary>
        /// Ist das Paket ein Hauptpaket (ohne übergeordnetes Paket)
        /// </summary>
        public virtual bool IsRoot
        {
            get
            {
                return Parent == null;
            }
        }

        public List<Employee> GetResolvedEmployees(Entities context)
        {
            // Only _groups decides whether to load. Groups and employees are always loaded
            // together by LoadGroupsEmployees.
            if (_groups == null)
            {
                if (context == null)
                    context = XTDatabase.XTDatabase.GetContext();
                LoadGroupsEmployees(context);
            }
            return Groups.SelectMany(gr => gr.Employees).Concat(Employees).Distinct().ToList();
        }

        #endregion

        #region Data Functions

        /// <summary>
        /// Data anhand eines DB-Objekts aktualisieren
        /// </summary>
        /// <param name="data"></param>
        public void AssignData(ARBPAK data)
        {
            const int defaultInt = -1;

            AutoID = data.ARBEITSPAKETID;
            Caption = XTDatabase.XTDatabase.ConvertNullToEmpty(data.NAME);
            Description = XTDatabase.XTDatabase.ConvertNullToEmpty(data.KURZBESCHREIBUNG);
            Memo = Constants.MEMO_UNLOADED;
            // Any value other than "N", including null, reads as true. The same holds for the lock
            // and billed flags.
            Actual = (data.AKTUELL != "N");
            StartDate = data.STARTDAT;
            TargetDate = data.TERMIN;
            DebitHours = data.SOLLSTUNDEN ?? 0;
            CreditHours = data.ISTSTUNDEN ?? 0;
            Priority = (int)(data.PRIORITAET ?? 0);
            DebitLock = (data.DEBITLOCK != "N");
            CreditLock = (data.CREDITLOCK != "N");
            OfferedHours = data.OFFEREDHOURS;
            // -1 in the database stands for "not set" and is mapped to null. The same rule applies
            // to CalculatedHours, CalculatedCost and OfferedCost.
            if (OfferedHours == defaultInt) OfferedHours = null;
            CalculatedHours = data.CALCHOURS;
            if (CalculatedHours == defaultInt) CalculatedHours = null;
            progress = data.FORTSCHRITT ?? 0;
            ProjectNo = data.AUFTRAGSNUMMER;
            billType = data.BILLTYPE ?? 0;
            PreparedHours = data.PREPAREDHOURS ?? 0;
            BilledHours = data.BILLEDHOURS ?? 0;
            NodeState = (NodeState)(data.NODESTATE ?? 0);
            Visibility = data.VISIBILITY ?? 0;
            // A null customer id becomes 0, not -1. The Customer getter only loads ids greater
            // than 0, so both values mean no customer.
            _customerID = data.CUSTOMERID ?? 0;
            NetCost = data.NETCOST ?? 0;
            GrossCost = data.GROSSCOST ?? 0;
            DebitCost = data.DEBITCOST ?? 0;
            CalculatedCost = data.CALCULATEDCOST;
            if (CalculatedCost == defaultInt) CalculatedCost = null;
            OfferedCost = data.OFFEREDCOST;
            if (OfferedCost == defaultInt) OfferedCost = null;
            costBillType = data.COSTBILLTYPE ?? 0;
            PreparedCost = data.PREPAREDCOST ?? 0;
            BilledCost = data.BILLEDCOST ?? 0;
            CostDebitLock = (data.COSTDEBITLOCK != "N");
            CostCreditLock = (data.COSTCREDITLOCK != "N");
            _dataTimeStamp = data.DATATIMESTAMP ?? default;
            IsBilled = (data.BILLED != "N");
            // The structure stamp is taken from the row only on the first assignment. Later data
            // refreshes keep the stamp last set or loaded, so a structure change by others stays
            // detectable through CheckStrucTimeStamp until RefreshAll reads the stamp again.
            if (_strucTimeStamp == default)
                _strucTimeStamp = data.STRUCTIMESTAMP ?? default;
            ResponsibleID = data.RESPONSIBLE;
            ParentID = data.VATERID;
        }

        /// <summary>
        /// Ein DB-Objekt aus den aktuellen Daten des Pakete erzeugen.
        /// </summary>
        internal void FillDataObject(ARBPAK data, Entities ent, bool isNew = false, bool withCredit = false)
        {
            data.NAME = Caption;
            data.KURZBESCHREIBUNG = Description;
            // Memo, which holds MEMO_UNLOADED until details are loaded, guards against overwriting
            // stored memo and user texts with empty values.
            if (Memo != Constants.MEMO_UNLOADED)   //Nur wenn wirklich geladen wurde
            {
                //Zum Hinzufügen: geht schneller, wenn man den Standardinhalt setzt
                if (isNew)
                {
                    data.ARBPAKDetails = new ARBPAKDetails
                    {
                        MEMO = Memo,
                        USERTEXT1 = UserText1,
                        USERTEXT2 = UserText2,
                        USERTEXT3 = UserText3,
                        USERTEXT4 = UserText4,
                        USERTEXT5 = UserText5
                    };
                }
                //Zum Ändern (extra laden)
                else
                {
                    // The details row is loaded before writing. This assumes it exists for an
                    // existing package; a missing row would throw here.
                    ent.Entry(data).Reference(d => d.ARBPAKDetails).Load();

                    data.ARBPAKDetails.MEMO = Memo;
                    data.ARBPAKDetails.USERTEXT1 = UserText1;
                    data.ARBPAKDetails.USERTEXT2 = UserText2;
                    data.ARBPAKDetails.USERTEXT3 = UserText3;
                    data.ARBPAKDetails.USERTEXT4 = UserText4;
                    data.ARBPAKDetails.USERTEXT5 = UserText5;
                }
            }
            data.AKTUELL = Actual ? "Y" : "N";
            data.STARTDAT = StartDate;
            data.TERMIN = TargetDate;
            data.SOLLSTUNDEN = DebitHours;
            // Booked hours and net/gross cost are written only when withCredit is set. Otherwise
            // the database values for them are left untouched.
            if (withCredit)
                data.ISTSTUNDEN = CreditHours;
            data.PRIORITAET = (short)Priority;
            data.DEBITLOCK = DebitLock ? "Y" : "N";
            data.CREDITLOCK = CreditLock ? "Y" : "N";
            data.OFFEREDHOURS = OfferedHours;
            data.CALCHOURS = CalculatedHours;
            data.FORTSCHRITT = progress;
            data.AUFTRAGSNUMMER = ProjectNo;
            data.BILLTYPE = billType;
            data.PREPAREDHOURS = PreparedHours;
            data.BILLEDHOURS = BilledHours;
            data.BILLED = IsBilled ? "Y" : "N";
            data.NODESTATE = (short)NodeState;
            data.VISIBILITY = Visibility;
            data.CUSTOMERID = _customerID;
            if (withCredit)
            {
                data.NETCOST = NetCost;
                data.GROSSCOST = GrossCost;
            }
            data.DEBITCOST = DebitCost;
            data.CALCULATEDCOST = CalculatedCost;
            data.OFFEREDCOST = OfferedCost;
            data.COSTBILLTYPE = costBillType;
            data.PREPAREDCOST = PreparedCost;
            data.BILLEDCOST = BilledCost;
            data.COSTDEBITLOCK = CostDebitLock ? "Y" : "N";
            data.COSTCREDITLOCK = CostCreditLock ? "Y" : "N";
            data.RESPONSIBLE = ResponsibleID;
        }

        /// <summary>
        /// Vollkonstruktor mit Objektladen
        /// </summary>
        /// <param name="data">ARBPAK-Daten</param>
        public Package(ARBPAK data)
        {
            // Path ids are built from this node alone because a root constructor sets no parent.
            AssignData(data);
            Parent = null;

            SetPathIds();

            DataState = DBState.Clean;
        }

        /// <summary>
        /// Konstruktor mit Eltern
        /// </summary>
        /// <param name="data">ARBPAK-Daten</param>
        /// <param name="parent">Übergeordnetes Paket</param>
        public Package(ARBPAK data, Package parent)
        {
            AssignData(data);

            Parent = parent;

            DataState = DBState.Clean;
        }

        /// <summary>
        /// Liste der IDs holen
        /// </summary>
        protected List<int> GetPathIDs()
        {
            List<int> newList;
            // Path ids run from the root down to this package, each level appending its own id.
            if (IsRoot)
            {
                newList = new List<int> { AutoID };
            }
            else
            {
                newList = Parent.GetPathIDs();
                newList.Add(AutoID);
            }
            return newList;
        }

        /// <summary>
        /// Pfad-IDs definieren
        /// </summary>
        public void SetPathIds()
        {
            PathIDs = GetPathIDs();
        }

        /// <summary>
        /// Überschreiben der Basisinformationen (über Reflection)
        /// </summary>
        /// <param name="baseObj">Basis-Objekt</param>
        public void AssignBaseValues(PackageData baseObj)
        {
            // Copies every instance field declared in PackageData, private ones included, and then
            // marks the package as modified.
            foreach (FieldInfo fi in typeof(PackageData).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
            {
                fi.SetValue(this, fi.GetValue(baseObj));
            }
            DataState = DBState.Modified;
        }

        #endregion

        #region Free Debits

        /// <summary>
        /// Hole freie oder aufgeladene kreditierbare Zeit für dieses Paket
        /// </summary>
        public decimal GetFreeCreditHours(IEnumerable<int> ignoreNodeIDs = null)
        {
            // decimal.MaxValue means "no limit" when no package on the path has a credit lock.
            decimal freeHours = decimal.MaxValue;
            if (ignoreNodeIDs == null) ignoreNodeIDs = Enumerable.Empty<int>();
            // Packages in ignoreNodeIDs are treated as unlocked, so their own limit is skipped
            // while their ancestors still count.
            if (CreditLock && !ignoreNodeIDs.Contains(AutoID))
            {
                // For example 40 target hours and 35 booked give 5 free hours. Overbooking yields
                // a negative value.
                freeHours = DebitHours - CreditHours;
                FreeCreditHoursPackageID = AutoID;
            }

            if (!IsRoot)
            {
                // The smallest limit along the path wins. The parent result is recomputed a second
                // time below, so the recursion runs twice per level. An unlocked ancestor returns
                // decimal.MaxValue, which never beats a local value.
                if (Parent.GetFreeCreditHours(ignoreNodeIDs) < freeHours)
                {
                    freeHours = Parent.GetFreeCreditHours(ignoreNodeIDs);
                    // FreeCreditHoursPackageID is left on the nearest locked package unless an
                    // ancestor supplied the smaller limit.
                    if (Parent.FreeCreditHoursPackageID > 0)
                        FreeCreditHoursPackageID = Parent.FreeCreditHoursPackageID;
                }
            }
            return freeHours;
        }

        /// <summary>
        /// Hole freie oder aufgeladene kreditierbare Kosten für dieses Paket
        /// </summary>
        public decimal GetFreeNetCost()
        {
            // decimal.MaxValue means no cost limit. Ancestors are compared the same way as in
            // GetFreeCreditHours.
            decimal freeCost = decimal.MaxValue;
            if (CostCreditLock)
            {
                freeCost = DebitCost - NetCost;
            }

            if (!IsRoot)
            {
                if (Parent.GetFreeNetCost() < freeCost)
                {
                    freeCost = Parent.GetFreeNetCost();
                }
            }
            return freeCost;
        }

        #endregion

        #region TimeStamp

        /// <summary>
        /// Prüft, ob seit dem letzten Laden des Knotens ein Update an der Struktur (Knotenstruktur und Berechtigungen) historischer Datensätze stattgefunden hat. Es wird nur geprüft, ob ein zu diesem
        /// Knoten oder einem übergeordneten Knoten zugehöriger SBAUM oder BERECHT-Eintrag mit neuerem Zeitstempel existiert.
        /// </summary>
        /// <param name="ent">Datenbankkontext (optional)</param>
        /// <returns>Ergebnis der Prüfung</returns>
        public TimeStampResult CheckStrucTimeStamp(Entities ent = null, bool triggerUpdate = false)
        {
            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();

            TimeStampResult result;
            // A list is queried instead of SingleOrDefault so that a missing row (node deleted)
            // can be told apart from a row whose stamp is null.
            var dataStamp = ent.ARBPAK.Where(node => node.ARBEITSPAKETID == AutoID).Select(node => node.STRUCTIMESTAMP).ToList();

            //Knoten gelöscht
            if (!dataStamp.Any())
            {
                result = TimeStampResult.DeletedInDB;
                Trace.TraceInformation($"StrucTimeStamp invalid for deleted node {AutoID}");
                return result;
            }
            // A null stamp in the database becomes DateTime.MinValue. A node loaded with a null
            // stamp therefore compares as current.
            var diff = (dataStamp.Single() ?? default) - _strucTimeStamp;
            //Ist aktuell
            if (diff.Duration() < TimeSpan.FromMilliseconds(10))
                result = TimeStampResult.Valid;
            else
            {
                //Prüfung für übergeordneten Knoten vornehmen
                TimeStampResult parentResult = TimeStampResult.Valid;
                if (!IsRoot)
                {
                    parentResult = Parent.CheckStrucTimeStamp(ent);
                }
                if (parentResult == TimeStampResult.Valid)
                {
                    result = TimeStampResult.StructureChanged;
                    // Clearing _childs makes the next access of Childs reload the subtree.
                    if (triggerUpdate) _childs = null;
                }
                //Berechtigung des übergeordneten Knoten ist nicht gültig
                else
                {
                    result = TimeStampResult.ParentChanged;
                }
            }
            if (result != TimeStampResult.Valid)
            {
                Trace.TraceInformation($"StructTimeStamp invalid for node {AutoID}: Result is {result}");
            }
            return result;
        }

        /// <summary>
        /// Prüft, ob seit dem letzten Laden des Knotens ein Update an den Daten stattgefunden hat.
        /// </summary>
        /// <param name="ent">Datenbankkontext (optional)</param>
        /// <returns>Ergebnis der Prüfung</returns>
        public TimeStampResult CheckDataTimeStamp(Entities ent = null)
        {
            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();
            TimeStampResult result;
            var dataStamp = ent.ARBPAK.Where(node => node.ARBEITSPAKETID == AutoID).SingleOrDefault();
            //Knoten gelöscht
            if (dataStamp == null)
            {
                result = TimeStampResult.DeletedInDB;
                Trace.TraceInformation($"DataTimeStamp invalid for deleted node {AutoID}");
                return result;
            }
            var testStamp = dataStamp.DATATIMESTAMP ?? default;
            //Ist aktuell
            var diff = _dataTimeStamp - testStamp;
            if (diff.Duration() < TimeSpan.FromMilliseconds(10))
                result = TimeStampResult.Valid;
            else
                result = TimeStampResult.Changed;
            if (result != TimeStampResult.Valid)
            {
                Trace.TraceInformation($"DataTimeStamp invalid for node {AutoID}");
            }
            return result;
        }

        /// <summary>
        /// Holt den strucTimeStamp des Datenobjekts.
        /// </summary>
        protected void ReloadStrucTimeStamp()
        {
            var data = XTDatabase.XTDatabase.GetContext().ARBPAK.Where(node => node.ARBEITSPAKETID == AutoID).SingleOrDefault();
            if (data == null)
                return;
            _strucTimeStamp = data.STRUCTIMESTAMP ?? default;
        }

        #endregion

        #region Load Functions

        /// <summary>
        /// Löscht die Sitzungsliste
        /// </summary>
        internal void RefreshSessions()
        {
            Trace.TraceInformation($"RefreshSessions for node {AutoID}");
            _sessions = null;
            _costs = null;
        }

        /// <summary>
        /// Lädt die Arbeitspaketdaten neu aus der Datenbank
        /// </summary>
        public void RefreshData(Entities ent = null, bool withParents = false)
        {
            if (AutoID < 1) return;
            Trace.TraceInformation($"RefreshData for node {AutoID} contextIsNull: {ent == null} withParents: {withParents}");
            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();
            //nachschauen, ob Detaildaten auch abgeholt werden müssen.
            bool loadDetails = Memo != Constants.MEMO_UNLOADED;

            ARBPAK data = GetDBObj(ent);
            if (data == null)
                throw new ApplicationException(CommonStrings.Strings.Error_DataNotFound + " NodeID: " + AutoID);
            AssignData(data);
            LoadGroupsEmployees(ent);
            // Wages are dropped rather than reloaded now; they are fetched again on the next
            // access.
            _wages = null;  //bei nächster Nutzung neu holen
            if (withParents && !IsRoot)
            {
                Parent.RefreshData(ent, withParents);
            }
            if (loadDetails)
            {
                LoadDetailsInternal(ent, data);
            }
            if (_childs != null)
                HasChilds = _childs.Any();
        }

        /// <summary>
        /// Arbeitspaket wird gelöscht, vorher prüfen, ob leer mittels function checkIfEmptyInDB
        /// </summary>
        public void DeleteInDB(Entities ent = null)
        {
            // Deletion is refused while the package still has wage rows linked to sessions
            // (SOURCETABLE 3).
            if (!checkIfEmptyInDB(AutoID, ent))
                throw new ApplicationException(CommonStrings.Strings.Error_PacketNotEmpty + " " + AutoID);

            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();
            ARBPAK pak = GetDBObj(ent);
            // Member and group links, and all wage rows, are removed and saved first. Only then is
            // the package itself deleted.
            ent.Entry(pak).Collection(d => d.MITARBEI).Load(); pak.MITARBEI.Clear();
            ent.Entry(pak).Collection(d => d.GROUPS).Load(); pak.GROUPS.Clear();
            ent.Entry(pak).Collection(d => d.SAETZE).Load();
            pak.SAETZE.ToList().ForEach(e => ent.SAETZE.Remove(e));
            ent.SaveChanges();

            // The details row is deleted through a stub keyed by the package id, without loading
            // it first.
            ARBPAKDetails details = new ARBPAKDetails { ARBEITSPAKETID = pak.ARBEITSPAKETID };
            ent.Entry(details).State = EntityState.Deleted;
            ent.ARBPAK.Remove(pak);
            ent.SaveChanges();
        }

        /// <summary>
        /// Prüfen ob Packet schon leer ist (keine Sätze und keine SollstundenPosten vorhanden sind)
        /// </summary>
        /// <param name="id">Schlüssel</param>
        /// <param name="ent">[nicht verwenden!]wenn schon vorhanden dann mitgeben</param>
        /// <returns></returns>
        public static bool checkIfEmptyInDB(int id, Entities ent = null)
        {
            bool res = true;
            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();
            if (ent.SAETZE.Join(ent.ARBSIT, n => n.SOURCEID, p => p.ARBEITSPAKETID, (n, p) => new { n, p }).Where(h => h.n.SOURCEID == id && h.n.SOURCETABLE == 3).Select(h => h.n).Any())
                res = false;

            return res;
        }

        /// <summary>
        /// Package und alle Unterpakete aktualisieren
        /// </summary>
        /// <param name="ent"></param>
        public virtual void RefreshAll(Entities ent = null)
        {
            // Sessions and children are reset first, then the data itself and the structure
            // stamp are read again.
            RefreshSessions();
            RefreshChilds(ent);
            RefreshData(ent, false);
            ReloadStrucTimeStamp();
        }

        /// <summary>
        /// Funktion setzt den strucTimestamp.
        /// </summary>
        /// <param name="recursive">Wenn true wird der Stamp auch für alle unterliegenden Pakete aktualisiert, per Default false</param>
        internal void SetStrucTimeStamp(Entities ent = null, bool recursive = false)
        {
            var mustSave = false;
            if (ent == null)
            {
                ent = XTDatabase.XTDatabase.GetContext();
                // Same ownership rule as SaveData: only a context created here is saved here.
                mustSave = true;
            }

            var dBNode = GetDBObj(ent);
            var dt = DateTime.UtcNow;
            long ticks = dt.Ticks;

            //Millisekundengenau
            var stamp = (new DateTime(ticks - (ticks % 100000)));
            _strucTimeStamp = dt = stamp;
            dBNode.STRUCTIMESTAMP = dt;
            Trace.TraceInformation($"SetStrucTimestamp for node {AutoID} Timestamp: {stamp.Ticks}");
            if (recursive)
            {
                // Childs loads the children if needed. Each child uses the same context and gets
                // its own, possibly later, stamp.
                foreach (Package pack in Childs)
                    pack.SetStrucTimeStamp(ent, recursive);
            }

            if (mustSave) ent.SaveChanges();
        }

        /// <summary>
        /// Funktion setzt den dataTimestamp.
        /// </summary>
        internal void SetDataTimeStamp(Entities ent = null)
        {
            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();
            var data = GetDBObj(ent);
            SetDataTimeStamp(data);
        }
        internal void SetDataTimeStamp(ARBPAK data)
        {
            var dt = DateTime.UtcNow;
            long ticks = dt.Ticks;
            //Millisekundengenau
            var stamp = (new DateTime(ticks - (ticks % 100000)));
            // The in-memory stamp and the row stamp get the identical value, so CheckDataTimeStamp
            // reports Valid until another writer changes the row.
            data.DATATIMESTAMP = _dataTimeStamp = dt = stamp;
            Trace.TraceInformation($"SetDataTimeStamp for node {AutoID} Timestamp: {stamp.Ticks}");
        }

        /// <summary>
        /// Lädt die Unterpakete neu aus der Datenbank.
        /// </summary>
        internal void RefreshChilds(Entities ent = null)
        {
            Trace.TraceInformation($"RefreshChilds for node {AutoID} contextIsNull: {ent == null}");
            _childs = null;
            LoadChilds(ent);
        }

        /// <summary>
        /// Holt besagtes Datenobjekt (Class ARBPAK, XTModel) dieses Arbeitspaketes.
        /// </summary>
        public ARBPAK GetDBObj(Entities ent = null)
        {
            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();
            return ent.ARBPAK.Where(no => no.ARBEITSPAKETID == AutoID).SingleOrDefault();
        }

        /// <summary>
        /// Klont das Objekt
        /// </summary>
        /// <returns>Klone</returns>
        public Package Clone()
        {
            Package result = (Package)MemberwiseClone();
            // MemberwiseClone shares the list references. Only the member list is copied, so the
            // clone's groups, wages and children still point to the original's lists.
            result._employees = new List<Employee>();
            result._employees.AddRange(Employees);
            return result;
        }

        /// <summary>
        /// Klont das Objekt inkl. der Unterobjekte
        /// </summary>
        /// <returns>Klone</returns>
        public Package CloneWithChilds()
        {
            Package result = Clone();
            List<Package> newChilds = new List<Package>();
            foreach (Package p in Childs)
            {
                Package np = p.CloneWithChilds();
                // Each cloned child points to the cloned parent, not to the original.
                np._parent = result;
                newChilds.Add(np);
            }
            result._childs = newChilds;
            return result;
        }

        #endregion

        #region Debit
        /// <summary>
        /// Gibt freie Stunden und freie Kosten bezogen auf Sollstunden und Sollkosten zurück
        /// </summary>
        /// <param name="freeDebitHours">Freie Sollstunden</param>
        /// <param name="freeDebitCost">Freie Sollkosten</param>
        public void GetFreeDebit(out decimal freeDebitHours, out decimal freeDebitCost)
        {
            if (DebitLock)
            {
                // Free target hours are this package's target minus the sum of its children's
                // targets. For example 100 minus 30 and 50 gives 20.
                freeDebitHours = DebitHours - Childs.Sum(n => n.DebitHours);
            }
            else
            {
                // Without a lock, the nearest ancestor's free value applies. A root without a lock
                // reports decimal.MaxValue.
                if (!IsRoot)
                    Parent.GetFreeDebit(out freeDebitHours, out decimal _);
                else
                    freeDebitHours = decimal.MaxValue;

            }

            if (CostDebitLock)
            {
                freeDebitCost = DebitCost - Childs.Sum(n => n.DebitCost);
            }
            else
            {
                if (!IsRoot)
                    Parent.GetFreeDebit(out decimal _, out freeDebitCost);
                else
                    freeDebitCost = decimal.MaxValue;
            }
        }
        #endregion

        #region Rechenfunktionen
        /// <summary>
        /// Prüft ob die gesetzten Werte den Randbedingungen entsprechen
        /// </summary>
        /// <param name="results"></param>
        /// <returns></returns>
        public bool TryValidate(out ICollection<ValidationResult> results)
        {
            results = new List<ValidationResult>();

            decimal childsDebitHours = 0;
            decimal childsDebitCost = 0;
            foreach (var child in Childs)
            {
                childsDebitHours += child.DebitHours;
                childsDebitCost += child.DebitCost;
            }
            // Child targets may not exceed the parent's target. If they do, the value is raised to
            // the children's sum and a "too low" message is added.
            if (InterfaceTools.CompareFloat(DebitHours, childsDebitHours, 0.001M) == 1)
            {
                results.Add(new ValidationResult(InterfaceTools.GetColName(DataType.Package, 8) + ": " + CommonStrings.Strings.Error_ValueTooLow));
                DebitHours = childsDebitHours;
            }

            if (InterfaceTools.CompareFloat(DebitCost, childsDebitCost, 0.001M) == 1)
            {
                results.Add(new ValidationResult(InterfaceTools.GetColName(DataType.Package, 53) + ": " + CommonStrings.Strings.Error_ValueTooLow));
                DebitCost = childsDebitCost;
            }

            decimal freeDebitHours = decimal.MaxValue;
            decimal freeDebitCost = decimal.MaxValue;
            if (!IsRoot)
                Parent.GetFreeDebit(out freeDebitHours, out freeDebitCost);

            // A negative free value from the parent means this package overdraws the parent's
            // budget. A root or an unlocked tree gives decimal.MaxValue here.
            if (freeDebitHours < 0)
            {
                results.Add(new ValidationResult(InterfaceTools.GetColName(DataType.Package, 8) + ": " + CommonStrings.Strings.Error_ValueTooHigh));
                // Subtracting the negative free value raises the target. For example -5 turns 20
                // into 25.
                DebitHours -= freeDebitHours;
            }

            if (freeDebitCost < 0)
            {
                results.Add(new ValidationResult(InterfaceTools.GetColName(DataType.Package, 53) + ": " + CommonStrings.Strings.Error_ValueTooHigh));
                DebitCost -= freeDebitCost;
            }

            WageList wageList = new WageList(Wages);
            try
            {
                wageList.Validate();
            }
            catch (ValidationException ex)
            {
                results.Add(new ValidationResult(ex.Message));
            }

            // Runs the attribute-based validation rules as well. All messages are collected, and
            // the result is true only when none occurred.
            foreach (var res in Validate(new ValidationContext(this)))    //Test for Rule-Attribute
            {
                results.Add(res);
            }

            // DebitHours and DebitCost may already have been corrected even when false is
            // returned.
            return results.Count == 0;
        }

        public void CalculateHours(bool recursive = false, Entities ent = null)
        {
            InternalCalculateHours(recursive, ent);
            // Recalculation goes up the tree non-recursively, so every ancestor is recomputed once
            // after this package.
            if (!IsRoot)
                Parent.CalculateHours(false, ent);
        }

        /// <summary>
        /// Subpacket aus Liste entfernen
        /// </summary>
        /// <param name="child">zu entfernendes Subpaket</param>
        internal void RemoveChild(Package child)
        {
            if (_childs != null)
                _childs.RemoveAll(n => n.AutoID == child.AutoID);
        }

        /// <summary>
        /// Subpacket zur Liste hinzufügen
        /// </summary>
        /// <param name="newChild">Neues Subpaket</param>
        internal void AddChild(Package newChild)
        {
            if (_childs != null && _childs.Count(n => n.AutoID == newChild.AutoID) == 0)
                _childs.Add(newChild);
        }

        /// <summary>
        /// Speichert die Daten und seine Eltern
        /// </summary>
        internal void SaveData(Entities ent = null, bool withParent = false, bool withCredit = false)
        {
            var mustSave = false;
            if (ent == null)
            {
                ent = XTDatabase.XTDatabase.GetContext();
                mustSave = true;
            }

            // The row must exist. A missing row throws instead of inserting one.
            var dbData = GetDBObj(ent);
            if (dbData == null)
                throw new SystemException("DBNode is null for ID " + AutoID);

            FillDataObject(dbData, ent, false, withCredit);
            // Every save renews the data stamp, so another client's CheckDataTimeStamp will see a
            // change.
            SetDataTimeStamp(dbData);
            if (withParent && !IsRoot)
            {
                // Parents are written into the same context, so one SaveChanges at the outermost
                // call commits the whole chain together.
                Parent.SaveData(ent, withParent, withCredit);
            }

            // Changes are saved only when this method created the context. A caller that passes a
            // context must call SaveChanges itself.
            if (mustSave) ent.SaveChanges();
        }
        #endregion

        #region Details

        /// <summary>
        /// Details (Memo, Userfelder) laden
        /// </summary>
        /// <param name="ent">Datenkontext</param>
        /// <param name="data">ARBPAK-Datensatz der zu den Details gehört</param>
        protected void LoadDetailsInternal(Entities ent, ARBPAK data)
        {
            ent.Entry(data).Reference(d => d.ARBPAKDetails).Load();

            Memo = XTDatabase.XTDatabase.ConvertNullToEmpty(data.ARBPAKDetails.MEMO);
            UserText1 = data.ARBPAKDetails.USERTEXT1;
            UserText2 = data.ARBPAKDetails.USERTEXT2;
            UserText3 = data.ARBPAKDetails.USERTEXT3;
            UserText4 = data.ARBPAKDetails.USERTEXT4;
            UserText5 = data.ARBPAKDetails.USERTEXT5;
        }

        public void LoadDetails(Entities ent = null)
        {
            if (ent == null)
                ent = XTDatabase.XTDatabase.GetContext();
            var data = GetDBObj(ent);
            LoadDetailsInternal(ent, data);
        }

        //Ein anderer Ansatz - aber nicht leicht erkennbar, dass der Code funktioniert
        public void LoadDetails2(Entities ent)
        {
            var data = ent.ARBPAK.Where(a => a.ARBEITSPAKETID == this.AutoID).Include(i => i.ARBPAKDetails).FirstOrDefault();
            Memo = XTDatabase.XTDatabase.ConvertNullToEmpty(data.ARBPAKDetails.MEMO);
            UserText1 = data.ARBPAKDetails.USERTEXT1;
            UserText2 = data.ARBPAKDetails.USERTEXT2;
            UserText3 = data.ARBPAKDetails.USERTEXT3;
            UserText4 = data.ARBPAKDetails.USERTEXT4;
            UserText5 = data.ARBPAKDetails.USERTEXT5;
        }

        #endregion

        /// <summary>
        /// Lädt alle Detaildaten aller Packete und lädt sie neu
        /// </summary>
        public static void BulkLoadGroupsEmployees(IEnumerable<Package> nodes)
        {
            Entities context = XTDatabase.XTDatabase.GetContext();
            BulkLoadGroupsEmployees(nodes, context);
        }

        /// <summary>
        /// Lädt alle Detaildaten aller Packete und lädt sie neu
        /// </summary>
        public static void BulkLoadGroupsEmployees(IEnumerable<Package> nodes, Entities context)
        {
            // Packages are processed in batches of 100 ids per query. The loop ends after the
            // first batch that comes back empty.
            const int mergeCount = 100;
            int i = 0;
            IEnumerable<Package> ns;
            do
            {
                ns = nodes.Skip(i * mergeCount).Take(mergeCount);
                i++;

                var nodeIDs = from n in ns select n.AutoID;
                var data = from no in context.ARBPAK.Include("MITARBEI").Include("GROUPS") where nodeIDs.Contains(no.ARBEITSPAKETID) select new { nodeID = no.ARBEITSPAKETID, empIDs = from em in no.MITARBEI select em.MITARBEITERID, groupIDs = from gr in no.GROUPS select gr.AUTOID };
                var dict = data.ToDictionary(at => at.nodeID);

                foreach (var node in ns)
                {
                    if (dict.ContainsKey(node.AutoID))
                    {
                        node.LoadEmployees(dict[node.AutoID].empIDs);
                        node.LoadGroups(dict[node.AutoID].groupIDs);
                    }
                    else
                    {
                        // Packages without a row keep their previously loaded members and groups.
                        Trace.TraceError("Emp and Group IDs not found in BulkLoadGroupsEmployees for node ID: " + node.AutoID);
                    }
                }
            } while (ns.Any());
        }

        /// <summary>
        /// DB-Status des Packages
        /// </summary>
        public DBState DataState { get; set; }

        int IXTDBObject.AutoID
        {
            get
            {
                return AutoID;
            }
            set
            {
                AutoID = value;
            }
        }
    }
}
