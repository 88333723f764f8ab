/*
 * Keeps export filter profiles as "ExportSettings" elements inside the login employee's XML
 * settings, and builds an XML export of project nodes from one such filter. GetAllFilter reads the
 * profiles back into ExportFilter objects. SaveExportFilter, RemoveExportFilter and
 * SetActiveFilter change the profiles and store the whole settings document again. GetExportXML
 * runs three steps in a fixed order, sharing one ExportStatus: CollectNodes picks the nodes,
 * CollectSessionsEmployees drops excluded nodes and gathers sessions, costs, employees and
 * customers, and CalcExportUnit adds up totals from the leaves to the roots. The resulting
 * document is returned as bytes.
 */
using NodeExportInterface.DataContracts;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Linq;
using XTModel;
using XTCore.Employees;
using XTCore.Export;
using XTCore;
using DalteRen.DataContracts;
using XTDatabase;
using NodeExportStrings;
using System.Diagnostics;
using NodeExportInterface.Properties;
using System.Data.Entity;
using XTCore.Costs;
using XTCore.ConClasses;

namespace NodeExportCore
{
    /// <summary>
    /// All members are static and keep no state between calls; each export creates its own
    /// ExportStatus and passes it through the collection steps.
    /// </summary>
    public class NodeExportApplication
    {
        /// <summary>
        /// Get a list of all export settings of all users
        /// </summary>
        /// <param name="app"></param>
        /// <returns></returns>
        public static List<ExportFilter> GetAllFilter(XTApplication app)
        {
            var filterList = new List<ExportFilter>();
            // Reads only the profiles stored for the current login user.
            Employee employee = app.LoginUser;

            //Export filter settings
            foreach (var exportSettingsElement in employee.GetEmployeeXMLSettings().Element("EmployeeSettings").Elements("ExportSettings"))
            {
                // Each profile is parsed in its own try block. A missing required element, a bad
                // date or a too-short ID in one profile is traced, and only that profile is
                // skipped; the rest still load.
                try
                {
                    var settings = new ExportFilter();
                    settings.SettingsName = exportSettingsElement.Element("SettingsName").Value;
                    settings.XSLFilePath = exportSettingsElement.Element("XSLFileName").Value;
                    // getBoolXML treats a missing element as false, so optional flags need no
                    // presence check.
                    settings.Active = getBoolXML(exportSettingsElement, "Active");
                    string subNode = exportSettingsElement.Element("ExportNode").Value;
                    // "ALL" in any letter case means the whole tree and is mapped to -1. Otherwise
                    // a two-character prefix is cut off before the ID, e.g. "PK42" gives 42, which
                    // mirrors what ModifyExportXMLRoot writes.
                    settings.NodeId = subNode.ToLowerInvariant() == "all" ? -1 : subNode.Substring(2).IntSaveParse();
                    settings.GenerateHTMLFile = getBoolXML(exportSettingsElement, "GenerateHTMLFile");
                    settings.OpenHTMLFile = getBoolXML(exportSettingsElement, "OpenHTMLFile");
                    settings.BilledNodesOnly = getBoolXML(exportSettingsElement, "OnlyBilledNodes");
                    settings.PreparedNodesOnly = getBoolXML(exportSettingsElement, "OnlyPreparedNodes");
                    // Session Filters
                    var sessFilter = exportSettingsElement.Element("SessionFilter");
                    // If a profile has no SessionFilter, getBoolXML is called on null and throws,
                    // so that profile is skipped by the catch.
                    settings.UsePeriod = getBoolXML(sessFilter, "UsePeriod");
                    // Dates are stored as yyyyMMdd, e.g. "20240131"; a missing value leaves the date
                    // unset, an unparsable one throws and the whole entry is skipped.
                    settings.SessionsFrom = sessFilter.Element("PeriodStart") == null ? (DateTime?)null : DateTime.ParseExact(sessFilter.Element("PeriodStart").Value, "yyyyMMdd", null);
                    settings.SessionsUntil = sessFilter.Element("PeriodEnd") == null ? (DateTime?)null : DateTime.ParseExact(sessFilter.Element("PeriodEnd").Value, "yyyyMMdd", null);
                    settings.OnlyForCustomer = getBoolXML(sessFilter, "UseOnlyClient");
                    // OnlyClientID is required; reading .Value on a missing element throws and the
                    // profile is skipped.
                    settings.CustomerID = sessFilter.Element("OnlyClientID").Value.IntSaveParse();
                    settings.UseEmployeeFilterList = getBoolXML(sessFilter, "UseEmployeeFilter");

                    var selectedEmployees = new List<int>();
                    foreach (XElement ele in sessFilter.Elements("Employee"))
                    {
                        // Employee IDs are stored with a two-character prefix that is stripped
                        // without checking it, e.g. "EM17" gives 17.
                        selectedEmployees.Add(ele.Attribute("ID").Value.Substring(2).IntSaveParse());
                    }
                    settings.EmployeeIDs = selectedEmployees;

                    var selectedGroups = new List<int>();
                    foreach (XElement ele in sessFilter.Elements("Group"))
                    {
                        // Group IDs are parsed the same way, e.g. "GR5" gives 5.
                        selectedGroups.Add(ele.Attribute("ID").Value.Substring(2).IntSaveParse());
                    }
                    settings.GroupIDs = selectedGroups;
                    settings.LastMonth = getBoolXML(sessFilter, "LastMonth");
                    settings.LastWeek = getBoolXML(sessFilter, "LastWeek");
                    settings.LastNDays = getBoolXML(sessFilter, "LastDays");
                    // LastDaysVal is required like OnlyClientID. The LastMonth, LastWeek, LastDays
                    // and ThisMonth flags are only carried over here; nothing in this class
                    // applies them.
                    settings.LastNDaysVal = sessFilter.Element("LastDaysVal").Value.IntSaveParse();
                    settings.ThisMonth = getBoolXML(sessFilter, "ThisMonth");
                    filterList.Add(settings);
                }
                catch (Exception e)
                {
                    Trace.TraceError(string.Format("User settings XML for user {0} is not correct at 'ExportSettings': {1}", employee.Login, e.ToString()));
                    continue;
                }
            }
            // Holds only the profiles that parsed without error, in document order; the list is
            // empty when there are none.
            return filterList;
        }

        /// <summary>
        /// Only the exact string "Y" counts as true; "y", "N", any other text or a missing element
        /// give false. A null element argument throws.
        /// </summary>
        private static bool getBoolXML(XElement xele, string tag)
        {
            xele = xele.Element(tag);
            if (xele != null)
            {
                return xele.Value == "Y";
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Writes every filter field except SettingsName into a profile element; callers that need
        /// a name add it themselves. With isNew a SessionFilter child is created and appended.
        /// Otherwise the existing one is used, and if it is missing the first write below throws.
        /// </summary>
        protected static void ModifyExportXMLRoot(ExportFilter filter, XElement profileXml, bool isNew)
        {
            profileXml.SetXmlSubElement("XSLFileName", filter.XSLFilePath);
            profileXml.SetXmlSubElement("Active", filter.Active ? "Y" : "N");
            // -1 is written as "ALL" and any other node as "PK" plus its ID, which is the form
            // GetAllFilter parses back.
            if (filter.NodeId == -1)
            {
                profileXml.SetXmlSubElement("ExportNode", "ALL");
            }
            else
            {
                profileXml.SetXmlSubElement("ExportNode", "PK" + filter.NodeId);
            }
            profileXml.SetXmlSubElement("GenerateHTMLFile", filter.GenerateHTMLFile ? "Y" : "N");
            profileXml.SetXmlSubElement("OpenHTMLFile", filter.OpenHTMLFile ? "Y" : "N");
            profileXml.SetXmlSubElement("OnlyBilledNodes", filter.BilledNodesOnly ? "Y" : "N");
            profileXml.SetXmlSubElement("OnlyPreparedNodes", filter.PreparedNodesOnly ? "Y" : "N");
            XElement sessionFilterXml = null;
            if (isNew)
            {
                sessionFilterXml = new XElement("SessionFilter");
                profileXml.Add(sessionFilterXml);
            }
            else
            {
                sessionFilterXml = profileXml.Element("SessionFilter");
            }

            sessionFilterXml.SetXmlSubElement("UsePeriod", filter.UsePeriod ? "Y" : "N");

            // A null date writes nothing here. In a fresh profile PeriodStart and PeriodEnd are
            // then absent, and GetAllFilter reads them back as null.
            if (filter.SessionsFrom != null)
            {
                sessionFilterXml.SetXmlSubElement("PeriodStart", ((DateTime)filter.SessionsFrom).ToString("yyyyMMdd"));
            }
            if (filter.SessionsUntil != null)
            {
                sessionFilterXml.SetXmlSubElement("PeriodEnd", ((DateTime)filter.SessionsUntil).ToString("yyyyMMdd"));
            }

            sessionFilterXml.SetXmlSubElement("UseOnlyClient", filter.OnlyForCustomer ? "Y" : "N");
            sessionFilterXml.SetXmlSubElement("OnlyClientID", filter.CustomerID.ToString());
            sessionFilterXml.SetXmlSubElement("UseEmployeeFilter", filter.UseEmployeeFilterList ? "Y" : "N");

            // Old Employee elements are copied to a list before removal so the live sequence is
            // not changed while it is enumerated. The list is then rewritten from distinct IDs,
            // which replaces the stored list instead of merging it: [3, 3, 8] becomes EM3 and EM8.
            foreach (var ele in sessionFilterXml.Elements("Employee").ToList())
            {
                ele.Remove();
            }
            foreach (var empID in filter.EmployeeIDs.Distinct())
            {
                XElement empEle = new XElement("Employee");
                empEle.Add(new XAttribute("ID", "EM" + empID));
                sessionFilterXml.Add(empEle);
            }

            // Groups are replaced the same way, e.g. [5, 5] becomes one GR5 element.
            foreach (var ele in sessionFilterXml.Elements("Group").ToList())
            {
                ele.Remove();
            }
            foreach (var groupID in filter.GroupIDs.Distinct())
            {
                XElement grEle = new XElement("Group");
                grEle.Add(new XAttribute("ID", "GR" + groupID));
                sessionFilterXml.Add(grEle);
            }

            sessionFilterXml.SetXmlSubElement("LastMonth", filter.LastMonth ? "Y" : "N");
            sessionFilterXml.SetXmlSubElement("LastWeek", filter.LastWeek ? "Y" : "N");
            sessionFilterXml.SetXmlSubElement("LastDays", filter.LastNDays ? "Y" : "N");
            sessionFilterXml.SetXmlSubElement("ThisMonth", filter.ThisMonth ? "Y" : "N");
            sessionFilterXml.SetXmlSubElement("LastDaysVal", filter.LastNDaysVal.ToString());
        }

        /// <summary>
        /// Builds a standalone profile element without SettingsName. GetExportXML uses it only for
        /// its trace message.
        /// </summary>
        protected static string GetExportFilterXML(ExportFilter filter)
        {
            XElement profileXml = new XElement("ExportSettings");
            
            ModifyExportXMLRoot(filter, profileXml, true);

            return profileXml.ToString();
        }

        /// <summary>
        /// Saves the filter and activates it if selected.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="filter"></param>
        /// <param name="isNew"></param>
        public static void SaveExportFilter(XTApplication app, ExportFilter filter, bool isNew = false)
        {
            // Works on one settings document loaded from the login user and stores the whole
            // document back after the change.
            Employee login = app.LoginUser;
            var empSettings = login.GetEmployeeXMLSettings();
            IEnumerable<XElement> userSettings = empSettings.Element("EmployeeSettings").Elements("ExportSettings");
            XElement profileXml = null;

            // A new filter with a name that is already stored is rejected. For an update,
            // SingleOrDefault throws if two stored profiles share the name.
            if (isNew && userSettings.Any(ele => ele.Element("SettingsName").Value == filter.SettingsName))
            {
                throw new ApplicationException(NodeExportStrings.Strings.Error_DuplicateFiltername);
            }
            else
            {
                profileXml = userSettings.SingleOrDefault(ele => ele.Element("SettingsName").Value == filter.SettingsName);
            }

            // No stored profile matched, either because the filter is new or because the name is
            // unknown. A named element is appended and isNew is forced to true so
            // ModifyExportXMLRoot creates the SessionFilter child.
            if (profileXml == null)
            {
                profileXml = new XElement("ExportSettings");
                profileXml.Add(new XElement("SettingsName", filter.SettingsName));
                empSettings.Element("EmployeeSettings").Add(profileXml);
                isNew = true;
            }

            ModifyExportXMLRoot(filter, profileXml, isNew);

            // The save is stored first, because SetActiveFilter fetches and stores the settings on
            // its own.
            login.StoreEmployeeXmlSetting(empSettings);

            if (filter.Active)
            {
                // Activating a filter runs SetActiveFilter, which switches every other profile to
                // "N".
                SetActiveFilter(app, filter.SettingsName);
            }
        }

        /// <summary>
        /// Removes the filter from the user setting XML
        /// </summary>
        /// <param name="app"></param>
        /// <param name="filterName"></param>
        public static void RemoveExportFilter(XTApplication app, string filterName)
        {
            Employee login = app.LoginUser;
            var settings = login.GetEmployeeXMLSettings();
            // Only the first profile with that name is removed. If none matches, the settings are
            // still stored without changes.
            XElement eleToRemove = settings.Element("EmployeeSettings").Elements("ExportSettings").FirstOrDefault(ele => ele.Element("SettingsName").Value == filterName);
            if (eleToRemove != null)
            {
                eleToRemove.Remove();
            }
            login.StoreEmployeeXmlSetting(settings);
        }

        /// <summary>
        /// Makes the selected Filter active.
        /// </summary>
        /// <param name="app"></param>
        /// <param name="filterName"></param>
        public static void SetActiveFilter(XTApplication app, string filterName)
        {
            Employee login = app.LoginUser;
            var settings = login.GetEmployeeXMLSettings();

            // Every profile with the given name gets "Y" and all others get "N". An unknown name
            // leaves every profile inactive.
            foreach (var expEle in settings.Element("EmployeeSettings").Elements("ExportSettings"))
            {
                if (expEle.Element("SettingsName").Value == filterName)
                {
                    expEle.SetXmlSubElement("Active", "Y");
                }
                else
                {
                    expEle.SetXmlSubElement("Active", "N");
                }
            }
            login.StoreEmployeeXmlSetting(settings);
        }

        /// <summary>
        /// RECURSIVE |Sucht alle Parents
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        private static void CollectNodeParents(int nodeID, ExportStatus status)
        {
            // Walks up the tree one parent at a time and adds each missing ancestor. It stops at a
            // root, or at the first ancestor already collected, whose own ancestors are taken to
            // be present already. nodeID must already be a key in status.Nodes.
            if (!status.Nodes[nodeID].Package.IsRoot)
            {
                UserPackage parent = status.Nodes[nodeID].Package.Parent;
                if (!status.Nodes.ContainsKey((((PackageData)parent).AutoID)))
                {
                    status.Nodes.Add((((PackageData)parent).AutoID), new ExportUnit(parent));
                    CollectNodeParents((((PackageData)parent).AutoID), status);
                }
            }
        }

        /// <summary>
        /// RECURSIVE |Sucht alle Kinder
        /// </summary>
        /// <param name="nodeID"></param>
        /// <param name="status"></param>
        /// <returns></returns>
        private static void CollectNodeChildren(int nodeID, ExportStatus status)
        {
            // Depth-first walk that adds every descendant. The walk goes on below children that
            // were already collected, so their subtrees are still completed. nodeID must already
            // be a key in status.Nodes.
            foreach (UserPackage p in status.Nodes[nodeID].Package.Childs)
            {
                if (!status.Nodes.ContainsKey((((PackageData)p).AutoID)))
                {
                    status.Nodes.Add((((PackageData)p).AutoID), new ExportUnit(p));
                }
                CollectNodeChildren((((PackageData)p).AutoID), status);
            }
        }

        /// <summary>
        /// Collects the nodes based on filter and stores it in the ExportStatus
        /// </summary>
        /// <param name="xtApp"></param>
        /// <param name="filter"></param>
        /// <param name="status"></param>
        private static void CollectNodes(XTApplication xtApp, ExportFilter filter, ExportStatus status)
        {
            // There are three modes. The whole tree (-1) with a period collects nodes that have
            // sessions or costs in that period. The whole tree with PreparedNodesOnly collects
            // prepared nodes. A single node collects that node, all its descendants and its
            // ancestors. Every mode ends with ancestors up to the root, which CalcExportUnit needs
            // as its starting points.
            Entities ctx = XTDatabase.XTDatabase.GetContext();

            //Ermittel alle Knoten vom Root aus
            if (filter.NodeId == -1)
            {
                if (filter.UsePeriod)
                {
                    var qSessions = ctx.ARBSIT.Where(session => session.DATUM >= filter.SessionsFrom && session.DATUM <= filter.SessionsUntil);

                    // Members of the selected groups are joined with the individually chosen
                    // employees and made distinct. The result is converted to int? so it can be
                    // compared with the employee columns of sessions and costs.
                    var groupEmpList = filter.GroupIDs.SelectMany(groupID => Group.GetGroup(groupID).EmployeeIDs).Concat(filter.EmployeeIDs).Distinct().Select(i => new int?(i));
                    if (filter.UseEmployeeFilterList)
                    {
                        qSessions = qSessions.Where(se => groupEmpList.Contains(se.BEARBEITERID));
                    }

                    // Node IDs from sessions are merged with node IDs from costs and made distinct
                    // again. For example, sessions on [4, 7] and costs on [7, 9] give [4, 7, 9].
                    var tempNodeIds = qSessions.Select(se => se.ARBEITSPAKETID).Distinct().ToList();
                    var qCosts = ctx.COSTS.Where(cost => cost.BOOKDATE >= filter.SessionsFrom && cost.BOOKDATE <= filter.SessionsUntil);
                    if (filter.UseEmployeeFilterList)
                    {
                        qCosts = qCosts.Where(co => groupEmpList.Contains(co.EMPLOYEEID));
                    }
                    tempNodeIds.AddRange(qCosts.Select(co => co.NODEID).Distinct());
                    tempNodeIds = tempNodeIds.Distinct().ToList();
                    foreach (var id in tempNodeIds)
                    {
                        if (!status.Nodes.ContainsKey(id))
                        {
                            var package = xtApp.GetUserPackage(id);
                            status.Nodes.Add(id, new ExportUnit(package));
                        }
                    }
                    // Keys are copied to a list first because CollectNodeParents adds entries to
                    // the same dictionary while the loop runs.
                    status.Nodes.Keys.ToList().ForEach(k => CollectNodeParents(k, status));
                    return;
                }
                else if (filter.PreparedNodesOnly)
                {
                    // The database query keeps current nodes with prepared hours or prepared cost
                    // above zero, and IsPrepared() then confirms each package before it is added.
                    foreach (var id in ctx.ARBPAK.Where(node => ((node.PREPAREDHOURS > 0 || node.PREPAREDCOST > 0) && node.AKTUELL == "Y")).Select(node => node.ARBEITSPAKETID))
                    {
                        var package = xtApp.GetUserPackage(id);
                        if(package.IsPrepared())
                            status.Nodes.Add(id, new ExportUnit(package));
                    }
                    status.Nodes.Keys.ToList().ForEach(k => CollectNodeParents(k, status));
                    return;
                }
                else
                {
                    // Exporting the whole tree needs either a period or the prepared-only option
                    // to limit it; otherwise the export is refused.
                    throw new ApplicationException(NodeExportStrings.Strings.Error_SessionFilterRequired);
                }
            }
            else
            {
                // The node is added before the helpers run, because both of them index
                // status.Nodes by this ID.
                UserPackage node = xtApp.GetUserPackage(filter.NodeId);
                status.Nodes.Add(filter.NodeId, new ExportUnit(node));
                CollectNodeChildren(filter.NodeId, status);
                CollectNodeParents(filter.NodeId, status);
            }
        }

        /// <summary>
        /// Berechnet das ExportUnit vom Inneren nach Außen (rekursiv).
        /// Sessions und Costs werden für jedes Kind einzeln behandelt.
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="status"></param>
        private static void CalcExportUnit(ExportUnit unit, ExportStatus status)
        {
            // Wenn unit Childs  hat, suche diese zuerst (rekursiver Abstieg.)
            if (unit.Package.HasChildren)
            {
                // A container only sums the children that are still in status.Nodes, so nodes
                // removed by CollectSessionsEmployees add nothing. Each child is calculated before
                // it is added, so its totals already include deeper levels.
                foreach (var n in status.Nodes.Where(n => !n.Value.Package.IsRoot && n.Value.Package.Parent.AutoID == unit.Package.AutoID)
                    .Select(kvp => kvp.Value).ToList())
                {
                    CalcExportUnit(n, status);
                    unit.Add(n);
                }
            }
            //ansonsten beschreibe das Element mit den Sessions und Costs des Knotens
            else
            {
                foreach (var s in status.Sessions.Where(s => s.Value.PackageID == unit.Package.AutoID).Select(s => s.Value).ToList())
                {
                    // Hours are kept per employee. Each wage is hours times rate and is skipped
                    // when the rate is null; for example, 2.5 h at an external rate of 80 adds 200
                    // to WageE.
                    unit.AddEmplHours(s.EmployeeID, s.Hours);
                    if (s.WageExtern != null)
                        unit.AddWageE(s.Hours * (decimal)s.WageExtern);
                    if (s.WageIntern != null)
                        unit.AddWageI(s.Hours * (decimal)s.WageIntern);
                    unit.AddPause(s.Pause);
                }
                foreach (var c in status.Costs.Where(c => c.Value.PackageID == unit.Package.AutoID).Select(c => c.Value).ToList())
                {
                    // A leaf's cost total is the sum of the NetCost values of its collected costs.
                    unit.AddCost(c.NetCost);
                }
            }
        }

        /// <summary>
        /// Traverses the upper nodes (the nodes to export) and adds all session and costs including the employee that 
        /// the filter criteria.
        /// </summary>
        /// <param name="xtApp"></param>
        /// <param name="filter"></param>
        /// <param name="status"></param>
        private static void CollectSessionsEmployees(XTApplication xtApp, ExportFilter filter, ExportStatus status)
        {
            // Keys are copied so nodes can be removed inside the loop. Several checks may remove
            // the same key; Dictionary.Remove then just returns false. Only the read-access check
            // applies to containers; the billed, prepared and customer checks apply only to
            // leaves.
            foreach (int key in status.Nodes.Keys.ToList())
            {
                var node = status.Nodes[key];

                if (!node.Package.AccDescriptor.HasReadAccess())
                {
                    status.Nodes.Remove(key);
                }
                if (filter.BilledNodesOnly && !node.Package.HasChildren && !node.Package.IsBilled)
                {
                    status.Nodes.Remove(key);
                }
                if (filter.PreparedNodesOnly && !node.Package.HasChildren && !node.Package.IsPrepared())
                {
                    status.Nodes.Remove(key);
                }
                // A leaf without a customer is not removed by this check.
                if (filter.OnlyForCustomer && node.Package.Customer != null && !node.Package.HasChildren && filter.CustomerID != node.Package.Customer.AutoID)
                {
                    status.Nodes.Remove(key);
                }
            }

            var groupEmpList = filter.GroupIDs.SelectMany(groupID => Group.GetGroup(groupID).EmployeeIDs)
                                        .Concat(filter.EmployeeIDs).Distinct();

            foreach (int key in status.Nodes.Keys.ToList())
            {
                var unit = status.Nodes[key];

                //Add customer
                if (unit.Package.Customer != null &&!status.Customers.ContainsKey(unit.Package.Customer.AutoID))
                {
                    status.Customers.Add(unit.Package.Customer.AutoID, unit.Package.Customer);
                }

                if(!unit.Package.HasChildren)
                {
                    // Inside this leaf-only branch the HasChildren term is always false. With
                    // OnlyForCustomer, a leaf adds sessions and costs only when its customer
                    // matches, so a leaf without a customer stays in Nodes but adds nothing.
                    if (!filter.OnlyForCustomer || unit.Package.HasChildren || unit.Package.Customer != null && unit.Package.Customer.AutoID == filter.CustomerID)
                    {

                        foreach (var session in unit.Package.Sessions)
                        {
                            if (!filter.UseEmployeeFilterList || groupEmpList.Contains(session.EmployeeID))
                            {
                                if (filter.UsePeriod)
                                {
                                    // Both bounds are compared with the date part of the filter
                                    // dates and are inclusive. A missing bound falls back to
                                    // DateTime.MinValue.
                                    if (session.Date < filter.SessionsFrom.GetValueOrDefault().Date)
                                    {
                                        continue;
                                    }
                                    if (session.Date > filter.SessionsUntil.GetValueOrDefault().Date)
                                    {
                                        continue;
                                    }
                                }

                                // A session the user may not view is left out, and its employee is
                                // only exported if another visible entry adds it.
                                if (new ConSession(session).CanView(xtApp))
                                {
                                    status.Sessions.Add(session.AutoID, session);

                                    if (!status.Employees.ContainsKey(session.EmployeeID))
                                    {
                                        status.Employees.Add(session.EmployeeID, session.Employee);
                                    }
                                }
                            }                                
                        }

                        foreach (var cost in unit.Package.Costs)
                        {
                            if (!filter.UseEmployeeFilterList || groupEmpList.Contains(cost.EmployeeID))
                            {
                                if (filter.UsePeriod)
                                {
                                    if (cost.Date < filter.SessionsFrom.GetValueOrDefault().Date)
                                    {
                                        continue;
                                    }
                                    if (cost.Date > filter.SessionsUntil.GetValueOrDefault().Date)
                                    {
                                        continue;
                                    }
                                }
                                // Costs the user cannot view are left out like sessions.
                                if (new ConCost(cost).CanView(xtApp))
                                {
                                    status.Costs.Add(cost.AutoID, cost);

                                    if (!status.Employees.ContainsKey(cost.EmployeeID))
                                    {
                                        // For costs the employee is loaded by ID, while for
                                        // sessions it is taken from session.Employee.
                                        status.Employees.Add(cost.EmployeeID, Employee.GetEmployee((long)cost.EmployeeID));
                                    }
                                }
                            }                                
                        }
                    }
                }
            }

            //Calculate the export unit for the root nodes and for containers (children are calculated recursively)
            foreach (var rootNode in status.Nodes.Where(n => n.Value.Package.IsRoot).ToList())
            {
                // Calculation starts only from the roots still in Nodes. Containers and leaves are
                // reached through the recursion, so a subtree whose root was removed for lack of
                // read access gets no totals.
                CalcExportUnit(rootNode.Value, status);
            }
        }

        /// <summary>
        /// Entry function to generate an XML for export.
        /// </summary>
        /// <param name="filter"></param>
        /// <returns></returns>
        public static ExportResult GetExportXML(XTApplication xtApp, ExportFilter filter)
        {
            // The filter is serialized before the dates may be cleared below, so the trace message
            // shows the dates as the caller passed them.
            string settings = GetExportFilterXML(filter);
            Trace.TraceInformation("Start Export XML for settings: " + settings);

            ExportResult result = new ExportResult();

            XDocument root = new XDocument(new XDeclaration("1.0", Resources.XMLCharset, "yes"), new XElement("ProjectXTData"));
            if (filter.XSLFilePath != null)
            {
                // The document is rebuilt so the stylesheet instruction sits between the
                // declaration and the root element.
                root = new XDocument(root.Declaration, new XProcessingInstruction("xml-stylesheet", "type='text/xsl' href='" + filter.XSLFilePath + "'"), root.Root);
            }

            // This clears the dates on the caller's filter object. It has to run before
            // CollectNodes. It also affects the ExportSettings written at the end of the export.
            if (!filter.UsePeriod)
            {
                filter.SessionsFrom = null;
                filter.SessionsUntil = null;
            }

            ExportStatus status = new ExportStatus();
            CollectNodes(xtApp, filter, status);
            CollectSessionsEmployees(xtApp, filter, status);

            // Only units with positive cost, hours or pause are exported, containers included. A
            // unit with, say, cost -50 and nothing else is left out.
            foreach (ExportUnit unit in status.Nodes.Values)
            {
                if (unit.Cost > 0 || unit.Hours > 0 || unit.Pause > 0)
                {
                    root.Root.Add(XmlExport.ExportXml((Package)unit.Package, xtApp));
                    root.Root.Add(getXMLExpUnit(unit.Package, unit));
                }
            }
            // Sessions, costs, employees and customers are exported even when their node failed
            // the totals check above.
            foreach (XTCore.Session session in status.Sessions.Values)
            {
                root.Root.Add(XmlExport.ExportXml(session, xtApp));
            }
            foreach (XTCore.Costs.Cost c in status.Costs.Values)
            {
                root.Root.Add(XmlExport.ExportXml(c, xtApp));
            }
            foreach (XTCore.Employees.Employee e in status.Employees.Values)
            {
                root.Root.Add(XmlExport.ExportXml(e, xtApp));
            }
            foreach (XTCore.Customer cust in status.Customers.Values)
            {
                root.Root.Add(XmlExport.ExportXml(cust, xtApp));
            }
            // The filter settings are appended as the last child of the root.
            getXMLExportFilter(filter, root.Root);

            result.ExportData = XmlExport.GetByteArray(root);

            return result;
        }

        /// <summary>
        /// Shared state for one export run. Nodes is keyed by package AutoID, Sessions and Costs by
        /// their AutoID, Employees by employee ID and Customers by customer AutoID. Each dictionary
        /// keeps an entry only once.
        /// </summary>
        private class ExportStatus
        {
            public Dictionary<int, ExportUnit> Nodes = new Dictionary<int, ExportUnit>();
            public Dictionary<int, Customer> Customers = new Dictionary<int, Customer>();
            public Dictionary<int, XTCore.Session> Sessions = new Dictionary<int, XTCore.Session>();
            public Dictionary<int, XTCore.Employees.Employee> Employees = new Dictionary<int, XTCore.Employees.Employee>();
            public Dictionary<int, XTCore.Costs.Cost> Costs = new Dictionary<int, XTCore.Costs.Cost>();
        }

        /// <summary>
        /// Returns the descendants of parent in post-order, each child's subtree before the child,
        /// e.g. P with child A and grandchild B gives [B, A]. Entries already in resultList are
        /// skipped together with their subtrees; resultList itself is not changed.
        /// </summary>
        private static List<ARBPAK> InternalFindChildren(List<ARBPAK> list, ARBPAK parent, List<ARBPAK> resultList)
        {
            var retList = new List<ARBPAK>();
            foreach (var p in list.FindAll(x => x.VATERID == parent.ARBEITSPAKETID))
            {
                if (resultList.Contains(p)) continue;

                var children = InternalFindChildren(list, p, resultList);
                if (children.Any())
                {
                    retList.AddRange(children);
                }
                retList.Add(p);
            }
            return retList;
        }

        private static XElement getXMLExpUnit(Package node, ExportUnit unit)
        {
            // Roots get the prefix "PR" and other nodes "PK", e.g. root 3 gives "PR3" and node 42
            // gives "PK42".
            XElement eExportUnit = new XElement("ExportUnit", 
                new XAttribute("NodeID", ((node.IsRoot) ? "PR" : "PK") + node.AutoID.ToString()));

            unit.ToXElements(eExportUnit);

            return eExportUnit;
        }

        private static decimal getCostsForPackage(int nodeId)
        {
            // Sums NETCOST over all costs of the node; when there are no rows, the null sum
            // becomes 0.
            return XTDatabase.XTDatabase.GetContext().COSTS.Where(Cost => Cost.NODEID == nodeId).Sum(Cost => Cost.NETCOST) ?? 0;
        }

        /// <summary>
        /// The whole tree (-1) is written as "PK-1" here, not as "ALL" as in the stored profile. A
        /// chosen node is looked up so a node without VATERID gets "PR"; if it is not found, the
        /// export fails.
        /// </summary>
        private static void getXMLExportFilter(ExportFilter filter, XElement parent)
        {
            XElement exportFilterXML = new XElement("ExportSettings");

            if (filter.NodeId == -1)
            {
                exportFilterXML.Add(new XElement("ExportNode", "PK" + -1));
            }
            else
            {
                ARBPAK node = XTDatabase.XTDatabase.GetContext().ARBPAK.Where(Node => Node.ARBEITSPAKETID == filter.NodeId).SingleOrDefault();
                if (node == null)
                {
                    throw new ApplicationException(CommonStrings.Strings.Error_DataNotFound + " NodeExport - EMPLS");
                }
                exportFilterXML.Add(new XElement("ExportNode", (node.VATERID == null ? "PR" : "PK") + filter.NodeId.ToString()));
            }
            Tools.AddObjectXML(filter, exportFilterXML, Constants.EXPORTFILTERTRANS);

            XElement filterSessionsXML = new XElement("SessionFilter");
            Tools.AddObjectXML(filter, filterSessionsXML, Constants.EXPORTSESSFILTERTRANS);
            // Employee and group IDs are written as they are, without Distinct, so duplicates in
            // the filter appear twice.
            foreach (int e in filter.EmployeeIDs)
            {
                filterSessionsXML.Add(new XElement("Employee", new XAttribute("ID", "EM" + e.ToString())));
            }
            foreach (int g in filter.GroupIDs)
            {
                filterSessionsXML.Add(new XElement("Group", new XAttribute("ID", "GR" + g.ToString())));
            }
            exportFilterXML.Add(filterSessionsXML);

            parent.Add(exportFilterXML);
        }
    }
}
