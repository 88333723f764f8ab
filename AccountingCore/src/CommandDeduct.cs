/*
 * Computes, exports and optionally applies a deduction of hours, wage and cost across a package
 * tree, and can reverse it. Execute walks the chosen projects or packages through
 * CollectDeductUnits, which recurses to the leaves, prices each leaf through CalcLeafNode and
 * GetTotalValuesForLeafNode, and sums children into their parents. Along the way the store
 * dictionaries gather units, sessions, costs and employees. Execute then snapshots every unit's
 * package and writes the XML export; when PerformDeduction is set it also moves amounts between
 * the prepared and billed fields of leaf units, logs the change, recalculates the roots and
 * commits. Undo must run on the same instance afterwards, because it restores from those snapshots
 * and stores.
 */
using AccountingInterface.DataContracts;
using XTCore;
using XTCore.Export;
using CommonStrings;
using XTModel;
using DalteRen.Enums;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Xml.Linq;
using DalteRen;
using XTCore.Commands;
using XTDatabase;

namespace AccountingCore
{
    /// <summary>
    /// Holds all the state shared by Execute and Undo, so one instance serves one run; a second
    /// Execute on the same instance would throw once any unit exists, because the snapshot
    /// dictionary would be given the same package IDs again.
    /// </summary>
    public class CommandDeduct : ICommand
    {
        protected AccountingFilter _filter;
        protected AccountingApp _acApp;
        /// <summary>
        /// Set only at the very end of Execute, so it stays null until a run completes.
        /// </summary>
        public AccountingResult Result;

        /// <summary>
        /// Memo of collected units keyed by package AutoID. A null value marks a package that was
        /// visited and excluded, so later visits return null without recomputing. Ancestor units
        /// added by AddParentDeductUnit live here too.
        /// </summary>
        protected Dictionary<int, DeductUnit> _unitStore = new Dictionary<int, DeductUnit>();
        /// <summary>
        /// These three stores, deduplicated by AutoID, gather the employees, sessions and costs of
        /// packages with positive amounts, for the XML export only.
        /// </summary>
        protected Dictionary<int, XTCore.Employees.Employee> _employeeStore = new Dictionary<int, XTCore.Employees.Employee>();
        protected Dictionary<int, XTCore.Session> _sessionStore = new Dictionary<int, XTCore.Session>();
        protected Dictionary<int, XTCore.Costs.Cost> _costsStore = new Dictionary<int, XTCore.Costs.Cost>();
        /// <summary>
        /// Top-level units: each actual project in AllNodes mode, otherwise each selected package.
        /// Totals are summed over these; they are recalculated after the deduction and checked for
        /// staleness in Undo.
        /// </summary>
        protected List<DeductUnit> _rootNodes = new List<DeductUnit>();

        /// <summary>
        /// Clones of every non-null unit's package, taken before any change and keyed by AutoID.
        /// They feed the old-values log and are the source Undo restores from.
        /// </summary>
        protected Dictionary<int, XTCore.Package> _dictOldValues = new Dictionary<int, XTCore.Package>();

        public CommandDeduct(AccountingFilter filter, AccountingApp acApp)
        {
            _filter = filter;
            _acApp = acApp;
        }
        public void Execute()
        {
            AccountingResult AcResult = new AccountingResult();
            XDocument xDoc = new XDocument(
                new XDeclaration("1.0", "ISO-8859-1", "yes"), new XElement("ProjectXTDeduct"));

            decimal totalHours = 0;
            decimal totalWage = 0;
            decimal totalCost = 0;

            // AllNodes starts from every project whose Actual flag is true; otherwise only the
            // listed packages are used, and their ancestors then get aggregate units as well.
            if (_filter.AllNodes == true)
            {
                var projects = _acApp.XTApp.GetProjects().Where(p => p.Actual == true);

                foreach (var project in projects)
                {
                    DeductUnit unit = CollectDeductUnits(project, _filter);
                    if (unit != null)
                        _rootNodes.Add(unit);
                }
            }
            else
            {
                foreach (int nodeId in _filter.NodeIds)
                {
                    XTCore.UserPackage node = _acApp.XTApp.GetUserPackage(nodeId);
                    DeductUnit unit = CollectDeductUnits(node, _filter);
                    if (unit != null)
                    {
                        _rootNodes.Add(unit);
                        // Ancestors receive this node's amounts so that their XML export and
                        // recalculation reflect the selection; in AllNodes mode the recursion from
                        // each project already builds the parent units.
                        AddParentDeductUnit(unit);
                    }
                }
            }

            // Totals come only from root units, since each root already includes the amounts of
            // its descendants.
            foreach (DeductUnit unit in _rootNodes)
            {
                totalHours += unit.AffectedHours;
                totalWage += unit.AffectedWage;
                totalCost += unit.AffectedCost;
            }

            xDoc.Root.Add(_acApp.GetFilterXml(_filter));
            xDoc.Root.Add(new XElement("TotalHours", XmlExport.FloatToXml(totalHours)));
            xDoc.Root.Add(new XElement("TotalWage", XmlExport.FloatToXml(totalWage)));
            xDoc.Root.Add(new XElement("TotalCost", XmlExport.FloatToXml(totalCost)));

            // One context is shared by every save below and is committed once by db.SaveChanges
            // near the end.
            Entities db = XTDatabase.XTDatabase.GetContext();

            // Every package is snapshotted before the deduction loop changes anything; this pass
            // must finish first so the logs and Undo see the values from before the deduction.
            foreach (var unit in _unitStore.Values)
            {
                if (unit != null)
                {
                    XTCore.Package clone = unit.Node.Clone();
                    _dictOldValues.Add(unit.Node.AutoID, clone);
                }
            }
            // XML
            foreach (var unit in _unitStore.Values)
            {
                if (unit != null)
                {
                    // Every unit, leaf or aggregate, goes into the export whether or not the
                    // deduction is performed.
                    xDoc.Root.Add(unit.GetXML(_acApp.XTApp));
                    if (_filter.PerformDeduction == true)
                    {
                        // Only leaf units change their own figures; aggregate parents are rebuilt
                        // afterwards by CalculateHours on the roots.
                        if (unit.IsDeductLeaf == true)
                        {
                            // Reverse mirrors the forward arithmetic with opposite signs,
                            // returning amounts from billed to prepared and from prepared to open.
                            if (_filter.Reverse == true)
                            {
                                if (this._filter.Step1 == true)
                                {
                                    unit.Node.PreparedHours = unit.Node.PreparedHours - unit.AffectedHours;
                                    unit.Node.PreparedCost = unit.Node.PreparedCost - unit.AffectedCost;
                                }
                                if (this._filter.Step2 == true)
                                {
                                    unit.Node.PreparedHours = unit.Node.PreparedHours + unit.AffectedHours;
                                    unit.Node.PreparedCost = unit.Node.PreparedCost + unit.AffectedCost;
                                    unit.Node.BilledHours = unit.Node.BilledHours - unit.AffectedHours;
                                    unit.Node.BilledCost = unit.Node.BilledCost - unit.AffectedCost;
                                }
                            }
                            else
                            {
                                // Forward Step1 moves open amounts into prepared; Step2 moves them
                                // from prepared into billed. With both flags set, prepared rises
                                // and falls by the same amount: prepared 5 and affected 10 gives
                                // 15, then 5, while billed rises by 10.
                                if (this._filter.Step1 == true)
                                {
                                    unit.Node.PreparedHours = unit.Node.PreparedHours + unit.AffectedHours;
                                    unit.Node.PreparedCost = unit.Node.PreparedCost + unit.AffectedCost;
                                }
                                if (this._filter.Step2 == true)
                                {
                                    unit.Node.PreparedHours = unit.Node.PreparedHours - unit.AffectedHours;
                                    unit.Node.PreparedCost = unit.Node.PreparedCost - unit.AffectedCost;
                                    unit.Node.BilledHours = unit.Node.BilledHours + unit.AffectedHours;
                                    unit.Node.BilledCost = unit.Node.BilledCost + unit.AffectedCost;
                                }
                            }
                            if (_filter.ActionDebitToCredit == true)
                            {
                                // Debit figures are overwritten with credit hours and net cost;
                                // they are not adjusted by the affected amounts.
                                unit.Node.DebitHours = unit.Node.CreditHours;
                                unit.Node.DebitCost = unit.Node.NetCost;
                            }
                            if (_filter.ActionSetToFullProgress == true)
                            {
                                unit.Node.Progress = 100;
                                if (unit.Node.IsRoot == false)
                                {
                                    // Parent progress is recalculated at once so that it reflects
                                    // this leaf now being at 100.
                                    unit.Node.Parent.CalculateProgress(db);
                                }
                            }
                            unit.Node.SaveChanges(db, false, false);
                        }
                    }
                }
            }
            // Logged only after all leaves are changed, pairing each snapshot with the package's
            // current state.
            if (_filter.PerformDeduction == true)
            {
                // Log Package
                foreach (var unit in from v in _unitStore.Values where v != null select v)
                { 
                    // Every non-null unit was snapshotted above, so this key lookup finds a clone.
                    string oldvalues = InterfaceTools.LogThis(_dictOldValues[unit.Node.AutoID], typeof(DalteRen.DataContracts.PackageData));
                    string newvalues = InterfaceTools.LogThis(unit.Node, typeof(DalteRen.DataContracts.PackageData));
                    _acApp.XTApp.GetLog().AddLog(SharedConst.ACTION_DEDUCT, "Deduct packge: " + unit.Node.Path?.ToString(), Constants.DATATYPE_PACKAGE, unit.Node.AutoID, oldvalues, newvalues);
                }

                // Each root recomputes hours through its subtree and sets its billed state, then
                // saves itself and its path, so the aggregates match the changed leaves.
                foreach (DeductUnit unit in _rootNodes)
                {
                    unit.Node.CalculateHours(recursive: true, ent: db);
                    unit.Node.SetBilled(ent: db, inRecursion: false);
                    unit.Node.SaveChanges(db, true, false);
                    unit.Node.Path.SaveChanges(db, false);
                }
            }

            // Commits everything saved into this context above.
            db.SaveChanges();

            // Related sessions, costs and employees are appended after the units, in that order.
            foreach (XTCore.Session item in _sessionStore.Values)
            {
                xDoc.Root.Add(XmlExport.ExportXml(item, _acApp.XTApp));
            }
            foreach (XTCore.Costs.Cost item in _costsStore.Values)
            {
                xDoc.Root.Add(XmlExport.ExportXml(item, _acApp.XTApp));
            }
            foreach (XTCore.Employees.Employee item in _employeeStore.Values)
            {
                xDoc.Root.Add(XmlExport.ExportXml(item, _acApp.XTApp));
            }


            // The summary entry is logged once in AllNodes mode, otherwise once for each selected
            // package ID.
            if (_filter.PerformDeduction == true)
            {
                string message = string.Format("Perform Deduction: \r\n{0}\r\n", _acApp.GetFilterXml(_filter));
                if (this._filter.AllNodes == true)
                {
                    _acApp.XTApp.GetLog().AddLog(SharedConst.ACTION_DEDUCT, message);
                }
                else
                {
                    foreach (int nodeId in _filter.NodeIds)
                    {
                        _acApp.XTApp.GetLog().AddLog(SharedConst.ACTION_DEDUCT, message, Constants.DATATYPE_PACKAGE, nodeId);

                    }
                }
            }

            // The export is produced even when nothing was deducted, so a dry run returns only the
            // report.
            AcResult.ExportData = XmlExport.GetByteArray(xDoc);
            Result = AcResult;
        }

        /// <summary>
        /// Relies on the units, roots and snapshots that Execute left on this instance. With
        /// PerformDeduction off it changes no package fields, but it still writes a log entry for
        /// each unit and commits.
        /// </summary>
        public void Undo()
        {
            Entities db = XTDatabase.XTDatabase.GetContext();

            if (_filter.PerformDeduction == true)
            {
                // Any root whose structure timestamp check returns non-zero aborts the undo before
                // anything is restored, so a changed tree is not partly rolled back.
                foreach (DeductUnit unit in _rootNodes)
                {
                    if (unit.Node.CheckStrucTimeStamp() != 0)
                        throw new System.ApplicationException(Strings.Error_DataOutdated);
                }
            }

            // Set Packages
            foreach (DeductUnit unit in _unitStore.Values)
            {
                if (unit != null)
                {
                    if (_filter.PerformDeduction == true)
                    {
                        // The package must still be loadable by its AutoID; otherwise the undo
                        // stops and the message carries the ID.
                        if (_acApp.XTApp.GetUserPackage(unit.Node.AutoID) == null)
                            throw new System.ApplicationException("Undo failure: Data for Package not found. ID: " + unit.Node.AutoID.ToString());

                        XTCore.Package oldValues = _dictOldValues[unit.Node.AutoID];
                        if (oldValues == null)
                            throw new System.ApplicationException("Undo failure: Old Data for Package not found. ID: " + unit.Node.AutoID.ToString());

                        // Billed and prepared figures are restored only on leaves, matching where
                        // Execute changed them.
                        if (unit.IsDeductLeaf == true)
                        {
                            unit.Node.BilledHours = oldValues.BilledHours;
                            unit.Node.BilledCost = oldValues.BilledCost;
                            unit.Node.PreparedHours = oldValues.PreparedHours;
                            unit.Node.PreparedCost = oldValues.PreparedCost;
                        }
                        // Debit and progress are restored on every unit whose action flag was set,
                        // and IsBilled is restored on every unit regardless of the flags.
                        if (_filter.ActionDebitToCredit == true)
                        {
                            unit.Node.DebitHours = oldValues.DebitHours;
                            unit.Node.DebitCost = oldValues.DebitCost;
                        }
                        if (_filter.ActionSetToFullProgress == true)
                        {
                            unit.Node.Progress = oldValues.Progress;
                        }
                        unit.Node.IsBilled = oldValues.IsBilled;

                        unit.Node.SaveChanges(db, false, false);
                    }
                }
            }

            if (_filter.PerformDeduction == true)
            {
                // Roots are recalculated as in Execute but without SetBilled; IsBilled values come
                // from the snapshots instead.
                foreach (DeductUnit unit in _rootNodes)
                {
                    unit.Node.CalculateHours(recursive: true, ent: db);
                    unit.Node.SaveChanges(db, true, false);
                    unit.Node.Path.SaveChanges(db, false);
                }
            }
            foreach (var unit in _unitStore.Values)
            {
                if (unit != null)
                {
                    XTCore.Package oldValues = _dictOldValues[unit.Node.AutoID];
                    // Log Package
                    string oldvalues = InterfaceTools.LogThis(unit.Node, typeof(DalteRen.DataContracts.PackageData));
                    string newvalues = InterfaceTools.LogThis(oldValues, typeof(DalteRen.DataContracts.PackageData));
                    _acApp.XTApp.GetLog().AddLog(SharedConst.ACTION_DEDUCT, "Deduct packge: " + unit.Node.Path?.ToString(), Constants.DATATYPE_PACKAGE, unit.Node.AutoID, oldvalues, newvalues);
                }
            }

            db.SaveChanges();

            if (_filter.PerformDeduction == true)
            {
                // The undo summary is logged in the same pattern as in Execute, once or once per
                // selected package ID.
                string message = string.Format("UNDO Perform Deduction: \r\n{0}\r\n", _acApp.GetFilterXml(_filter));
                if (this._filter.AllNodes == true)
                {
                    _acApp.XTApp.GetLog().AddLog(SharedConst.ACTION_DEDUCT, message);
                }
                else
                {
                    foreach (int nodeId in _filter.NodeIds)
                    {
                        _acApp.XTApp.GetLog().AddLog(SharedConst.ACTION_DEDUCT, message, Constants.DATATYPE_PACKAGE, nodeId);

                    }
                }
            }
        }

        public string Header
        {
            get { return AccountingInterface.Strings.Strings.Header_Deduct; }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_DEDUCT;
        }
        /// <summary>
        /// Walks up from a unit and gives each ancestor the original unit's amounts. A missing or
        /// null entry is replaced by a new aggregate unit, an existing aggregate is increased, and
        /// an existing leaf unit is left alone. Selecting two sibling leaves with 5 and 3 hours
        /// gives their parent and grandparent 5 each, then 8 each.
        /// </summary>
        protected void AddParentDeductUnit(DeductUnit unit)
        {
            if (unit.Node.IsRoot == false)
            {
                XTCore.UserPackage node = unit.Node.Parent;
                DeductUnit parentUnit = new DeductUnit()
                {
                    Node = node
                };
                parentUnit.AffectedCost = unit.AffectedCost;
                parentUnit.AffectedHours = unit.AffectedHours;
                parentUnit.AffectedWage = unit.AffectedWage;
                if (_unitStore.ContainsKey(node.AutoID) == false)
                {
                    _unitStore.Add(node.AutoID, parentUnit);
                }
                else if (_unitStore[node.AutoID] == null)
                {
                    _unitStore[node.AutoID] = parentUnit;
                }
                else if (_unitStore[node.AutoID].IsDeductLeaf == false)
                {
                    _unitStore[node.AutoID].AffectedCost += unit.AffectedCost;
                    _unitStore[node.AutoID].AffectedHours += unit.AffectedHours;
                    _unitStore[node.AutoID].AffectedWage += unit.AffectedWage;
                }
                // The recursion passes the fresh unit that holds only this child's amounts, so
                // each ancestor gains exactly that amount rather than its own running total.
                AddParentDeductUnit(parentUnit);
            }
        }

        /// <summary>
        /// Writes a leaf's open amounts into the ref totals, which start at zero. With Step1 the
        /// open amount is what the bill type yields minus what is already billed and prepared; with
        /// only Step2 it is the prepared amount. If neither flag is set, the totals stay zero.
        /// </summary>
        private void GetTotalValuesForLeafNode(XTCore.UserPackage node, AccountingFilter filter, ref decimal totalHours, ref decimal totalWage, ref decimal totalCost)
        {
            if (filter.Step1 == true)
            {
                BillType billType = _acApp.GetBillType(node);
                if (billType == BillType.TimeBased)
                {
                    List<XTCore.Session> allSessions = new List<XTCore.Session>();
                    if (filter.UseEntriesEndDate == true)
                    {
                        // With an end date set, only sessions on or before that date count,
                        // compared by the date part of the UTC start.
                        allSessions.AddRange(from sess in node.Sessions where sess.UtcStart.Date <= filter.EntriesEndDate.Date select sess);
                    }
                    else
                    {
                        allSessions.AddRange(from sess in node.Sessions select sess);
                    }
                    foreach (var session in allSessions)
                    {
                        totalHours += session.Hours;
                        totalWage += (session.Hours * session.WageExtern.GetValueOrDefault());
                    }
                }
                if (billType == BillType.FixedPrice)
                {
                    // Fixed price replaces any summed value with the offered hours, priced at
                    // today's external wage; for any other bill type the hours start at zero.
                    totalHours = node.OfferedHours.GetValueOrDefault();
                    XTCore.PackageWage wage = node.GetWage(DateTime.UtcNow);
                    totalWage = totalHours * wage.WageExtern.GetValueOrDefault();
                }

                decimal grossHours = totalHours;
                totalHours = totalHours - node.BilledHours;
                totalHours = totalHours - node.PreparedHours;
                if (billType == BillType.TimeBased && grossHours != 0)
                {
                    // Only a time-based wage is scaled to the remaining share. For example, 10
                    // session hours at 80 give 800; with 4 billed and 2 prepared, 4 hours remain
                    // and the wage becomes 800 * 4 / 10 = 320. The zero check avoids dividing by
                    // zero.
                    totalWage = totalWage * totalHours / grossHours;
                }

                BillType costBillType = _acApp.GetCostBillType(node);
                if (costBillType == BillType.TimeBased)
                {
                    List<XTCore.Costs.Cost> allCosts = new List<XTCore.Costs.Cost>();
                    if (filter.UseEntriesEndDate == true)
                    {
                        allCosts.AddRange(from cost in node.Costs where cost.Date <= filter.EntriesEndDate.Date select cost);
                    }
                    else
                    {
                        allCosts.AddRange(from cost in node.Costs select cost);
                    }
                    foreach (var cost in allCosts)
                    {
                        totalCost += cost.NetCost;
                    }
                }
                if (costBillType == BillType.FixedPrice)
                {
                    totalCost = node.OfferedCost.GetValueOrDefault();
                }

                // Cost follows the same pattern without a wage: the summed net costs or the
                // offered cost, minus billed and prepared cost.
                totalCost = totalCost - node.BilledCost;
                totalCost = totalCost - node.PreparedCost;
            }
            // Step2 alone takes the whole prepared amount, with the wage priced at today's rate;
            // when both steps are set, the Step1 result is kept.
            if (filter.Step2 == true && filter.Step1 == false)
            {
                totalHours = node.PreparedHours;
                var wage = node.GetWage(DateTime.UtcNow);
                totalWage = totalHours * wage.WageExtern.GetValueOrDefault();
                totalCost = node.PreparedCost;
            }
        }

        /// <summary>
        /// Fills a unit as a leaf. Reverse runs take what was prepared (Step1 only) or what was
        /// billed (Step2, which wins when both flags are set); forward runs take the open amounts.
        /// Both are then scaled by the ratios, so 40 open hours with a ratio of 0.25 give 10
        /// affected hours.
        /// </summary>
        private void CalcLeafNode(DeductUnit newUnit, AccountingFilter filter, decimal hoursRatio, decimal costsRatio)
        {
            XTCore.UserPackage node = newUnit.Node;
            decimal totalHours = 0;
            decimal totalWage = 0;
            decimal totalCost = 0;

            if (filter.Reverse == true)
            {
                if (this._filter.Step1 == true && this._filter.Step2 == false)
                {
                    totalHours = node.PreparedHours;
                    var wage = node.GetWage(DateTime.UtcNow);
                    totalWage = totalHours * wage.WageExtern.GetValueOrDefault();
                    totalCost = node.PreparedCost;
                }
                if (this._filter.Step2 == true)
                {
                    totalHours = node.BilledHours;
                    var wage = node.GetWage(DateTime.UtcNow);
                    totalWage = totalHours * wage.WageExtern.GetValueOrDefault();
                    totalCost = node.BilledCost;
                }
            }
            else
            {
                GetTotalValuesForLeafNode(node, filter, ref totalHours, ref totalWage, ref totalCost);
            }

            newUnit.AffectedHours = totalHours * hoursRatio;
            newUnit.AffectedWage = totalWage * hoursRatio;
            newUnit.AffectedCost = totalCost * costsRatio;
            // Marks the unit so that Execute changes its package figures directly and
            // AddParentDeductUnit never adds to it.
            newUnit.IsDeductLeaf = true;
        }

        /// <summary>
        /// Records the unit and its related data only when hours or cost are positive; a unit with
        /// nothing to deduct stays out of the store, so a later visit computes it again. Employees
        /// are taken for either amount, all sessions for hours and all costs for cost, with no
        /// end-date filter, each deduplicated by AutoID.
        /// </summary>
        private void HandleNewUnit(DeductUnit newUnit, XTCore.UserPackage node)
        {
            if (newUnit.AffectedHours > 0 || newUnit.AffectedCost > 0)
            {
                _unitStore.Add(node.AutoID, newUnit);
            }
            if (newUnit.AffectedHours > 0 || newUnit.AffectedCost > 0)
            {
                foreach (var employee in node.Employees)
                {
                    if (_employeeStore.ContainsKey(employee.AutoID) == false)
                    {
                        _employeeStore.Add(employee.AutoID, employee);
                    }
                }
            }
            if (newUnit.AffectedHours > 0)
            {
                foreach (var session in node.Sessions)
                {
                    if (_sessionStore.ContainsKey(session.AutoID) == false)
                    {
                        _sessionStore.Add(session.AutoID, session);
                    }
                }
            }
            if (newUnit.AffectedCost > 0)
            {
                foreach (var cost in node.Costs)
                {
                    if (_costsStore.ContainsKey(cost.AutoID) == false)
                    {
                        _costsStore.Add(cost.AutoID, cost);
                    }
                }
            }
        }
        /// <summary>
        /// Returns the unit for a package, recursing through its children; null means there is
        /// nothing to deduct. Results are memoized in _unitStore.
        /// </summary>
        protected DeductUnit CollectDeductUnits(XTCore.UserPackage node, AccountingFilter filter)
        {
            if (_unitStore.ContainsKey(node.AutoID) == true)
                return _unitStore[node.AutoID];

            // The ratios scale every leaf to the requested partial amount, so 50 of 200 total
            // hours gives 0.25; a zero total means a full deduction with ratio 1.
            decimal AmountHoursRatio = (filter.TotalHours == 0) ? 1 : filter.HoursAmount / filter.TotalHours;
            decimal AmountCostsRatio = (filter.TotalCosts == 0) ? 1 : filter.CostsAmount / filter.TotalCosts;

            if (node.Childs.Any() == false)
            {
                // Leaves that fail the filter are stored as null, so any later visit skips them.
                if (AccountingApp.NodePassesFilter(node, filter) == false)
                {
                    _unitStore.Add(node.AutoID, null);
                    return null;
                }
                DeductUnit newUnit = new DeductUnit()
                {
                    Node = node
                };
                CalcLeafNode(newUnit, filter, AmountHoursRatio, AmountCostsRatio);
                HandleNewUnit(newUnit, node);
                // Leaves with no positive amount return null, so parents do not sum them.
                if (newUnit.AffectedCost <= 0 && newUnit.AffectedHours <= 0)
                    return null;

                return newUnit;
            }
            else
            {
                decimal sumChildHours = 0;
                decimal sumChildWage = 0;
                decimal sumChildCost = 0;
                bool atLeastOneChildHasOffered = false;
                bool atLeastOneChildHasOfferedCost = false;
                // Children are collected before the fixed-price check below, so their units and
                // related data are stored whichever path this node then takes.
                foreach (var child in node.Childs)
                {
                    DeductUnit childUnit = CollectDeductUnits(child, filter);
                    if (childUnit != null)
                    {
                        sumChildHours += childUnit.AffectedHours;
                        sumChildWage += childUnit.AffectedWage;
                        sumChildCost += childUnit.AffectedCost;
                    }
                    // Only the presence of an offered value counts here, not its size.
                    if (child.OfferedHours != null)
                    {
                        atLeastOneChildHasOffered = true;
                    }
                    if (child.OfferedCost != null)
                    {
                        atLeastOneChildHasOfferedCost = true;
                    }
                }

                // Special Rule for nodes with fixed-price
                DeductUnit newUnit = null;
                // A fixed-price node with its own offer and no child that offers is priced as a
                // leaf. The hours rule comes first; the cost rule applies only if the hours rule
                // created no unit.
                if (node.Billtype == BillType.FixedPrice)
                {
                    if (node.OfferedHours != null && atLeastOneChildHasOffered == false)
                    {
                        // no childs with offered price -> convert like it is a leaf
                        newUnit = new DeductUnit()
                        {
                            Node = node
                        };
                        if (AccountingApp.NodePassesFilter(node, filter) == false)
                        {
                            _unitStore.Add(node.AutoID, null);
                            return null;
                        }
                        CalcLeafNode(newUnit, filter, AmountHoursRatio, AmountCostsRatio);

                    }
                }
                if (node.CostBilltype == BillType.FixedPrice)
                {
                    if (node.OfferedCost != null && atLeastOneChildHasOfferedCost == false && newUnit == null)
                    {
                        newUnit = new DeductUnit()
                        {
                            Node = node
                        };
                        if (AccountingApp.NodePassesFilter(node, filter) == false)
                        {
                            _unitStore.Add(node.AutoID, null);
                            return null;
                        }
                        CalcLeafNode(newUnit, filter, AmountHoursRatio, AmountCostsRatio);
                    }
                }
                // A parent priced as a leaf is returned even when its amounts are not positive,
                // unlike a true leaf.
                if (newUnit != null)
                {
                    HandleNewUnit(newUnit, node);
                    return newUnit;
                }

                // With no child amounts the parent is excluded and memoized as null.
                if (sumChildHours == 0 && sumChildCost == 0)
                {
                    _unitStore.Add(node.AutoID, null);
                    return null;
                }
                newUnit = new DeductUnit()
                {
                    Node = node
                };
                newUnit.AffectedHours = sumChildHours;
                newUnit.AffectedWage = sumChildWage;
                newUnit.AffectedCost = sumChildCost;
                // Aggregate units stay non-leaf, so Execute only exports them and
                // AddParentDeductUnit may add to them.
                _unitStore.Add(node.AutoID, newUnit);
                return newUnit;

            }
        }
    }
}
