/*
 * Provides extension and helper methods for the package tree. They decide which billing fields may
 * be edited, push employees and groups down to descendants, and build a flat PackageLists snapshot
 * of a UserPackage, refreshing it first if asked. They also check whether new debit hours or cost
 * fit under locked ancestors, and save and restore per-node employee and group ids keyed by
 * AutoID. Collect and Apply are meant to be used as a pair: Collect records ids for every node in
 * the subtree, and Apply later puts them back onto nodes whose AutoID is still present.
 */
using System.Linq;
using System.Collections.Generic;
using System.Collections;
using XTCore;
using XTCore.ConClasses;
using XTCore.Costs;
using XTCore.Employees;
using DalteRen.DataContracts;
using XTModel;
using DalteRen;
using DalteRen.Enums;

namespace XTCore
{
    public static class PackageExtensions
    {
        /// <summary>
        /// The hours bill type may be changed only while no hours have been prepared or billed; any
        /// nonzero amount locks it.
        /// </summary>
        public static bool AllowEditHoursBilltype(this Package package)
        {
            return package.PreparedHours == 0 && package.BilledHours == 0;
        }

        public static bool AllowEditCostBilltype(this Package package)
        {
            return package.PreparedCost == 0 && package.BilledCost == 0;
        }

        /// <summary>
        /// Offered hours on a node are editable only while every child still has OfferedHours null;
        /// the three methods below apply the same rule to their own field.
        /// </summary>
        public static bool AllowEditOfferedHours(this Package package)
        {
            return !package.Childs.Any(c => c.OfferedHours != null);
        }

        public static bool AllowEditOfferedCost(this Package package)
        {
            return !package.Childs.Any(c => c.OfferedCost != null);
        }

        public static bool AllowEditCalculatedHours(this Package package)
        {
            return !package.Childs.Any(c => c.CalculatedHours != null);
        }

        public static bool AllowEditCalculatedCost(this Package package)
        {
            return !package.Childs.Any(c => c.CalculatedCost != null);
        }

        /// <summary>
        /// This is a plain static method rather than an extension. It visits the whole subtree
        /// depth first but adds the employee only to descendants, never to the package passed in.
        /// </summary>
        public static void AssignEmployeeToChilds(Package package, Employee empToAdd)
        {
            foreach (Package child in package.Childs)
            {
                child.Employees.Add(empToAdd);

                AssignEmployeeToChilds(child, empToAdd);
            }
        }

        /// <summary>
        /// Each child gets one Group.GetGroup lookup per id, so the id sequence is enumerated again
        /// at every level of the recursion.
        /// </summary>
        public static void AssignGroupsToChilds(Package package, IEnumerable<int> groupIDsToAdd)
        {
            foreach (Package child in package.Childs)
            {
                child.Groups.AddRange(groupIDsToAdd.Select(grID => Group.GetGroup(grID)));

                AssignGroupsToChilds(child, groupIDsToAdd);
            }
        }

        /// <summary>
        /// Writes the editable lists back from a PackageLists. The customer becomes a fresh
        /// Customer filled from the data, or null when none is given. Wages are cleared and fully
        /// replaced, so wages missing from listData are removed.
        /// </summary>
        public static void AssignListData(this Package package, PackageLists listData)
        {
            // Customer.
            if (listData.Customer != null)
            {
                Customer cust = new Customer();
                cust.AssignBaseValues(listData.Customer);

                package.Customer = cust;
            }
            else
            {
                package.Customer = null;
            }

            // Wages.
            package.Wages.Clear();
            foreach (WageData wage in listData.Wages)
            {
                PackageWage pw = new PackageWage(wage);

                package.Wages.Add(pw);
            }
        }

        /// <summary>
        /// Builds the list data that describes one package: an optional refresh, then copies of its
        /// customer, sessions, costs, employees, wages and groups, then its add-session and
        /// add-cost state, and finally all PackageData members copied into listData.Node.
        /// </summary>
        public static PackageLists GetListData(this UserPackage package, bool enableRefresh = true)
        {
            PackageLists listData = new PackageLists();

            // Refresh.
            if (enableRefresh)
            {
                // When the structure timestamp is not valid, the whole package is reloaded.
                // Otherwise only its data is refreshed, and sessions are reloaded only for a leaf.
                if (package.CheckStrucTimeStamp() != TimeStampResult.Valid)
                {
                    package.RefreshAll();
                    package.LoadDetails();
                }
                else
                {
                    // Refresh package.
                    package.Memo = "Force load details in refresh";
                    package.RefreshData(null, false);

                    if (!package.HasChildren)
                    {
                        package.RefreshSessions();
                    }

                    // Set path ids to package - they are basis for CheckTimeStamp
                    package.SetPathIds();
                }
            }

            // Customer.
            listData.Customer = (package.Customer == null) ? null : package.Customer.Clone();

            // Sessions.
            listData.Sessions = new List<SessionData>();
            // Every session gets its EmployeeData and CannotEditReason updated, including sessions
            // that the view check below then leaves out of the list.
            foreach (Session session in package.Sessions)
            {
                // Assign typed employee info to guarantee no null exception for correct codomain
                session.EmployeeData = ((EmployeeData)session.Employee).Clone();
                ConSession consession = new ConSession(session);
                // An editable session stores an empty reason; otherwise it stores the message from
                // CanEdit.
                session.CannotEditReason = (consession.CanEdit(out string msg)) ? string.Empty : msg;

                if (consession.CanView(package.Application))
                {
                    listData.Sessions.Add(((SessionData)session).Clone());
                }
            }

            // Costs.
            listData.Costs = new List<CostData>();
            foreach (Cost cost in package.Costs)
            {
                listData.Costs.Add(((CostData)cost).Clone());
            }

            // Employees
            listData.Employees = new List<EmployeeData>();
            // Employees are ordered by Login and groups by Name, so the lists come out in a stable
            // order.
            foreach (Employee emp in package.Employees.OrderBy(em => em.Login))
            {
                listData.Employees.Add(((EmployeeData)emp).Clone());
            }

            // Wages
            listData.Wages = new List<WageData>();
            foreach (PackageWage wg in package.Wages)
            {
                listData.Wages.Add(((WageData)wg).Clone());
            }

            // Groups
            listData.Groups = new List<GroupData>();
            foreach (Group grp in package.Groups.OrderBy(gr => gr.Name))
            {
                listData.Groups.Add(grp.Clone());
            }

            // AccPackage.
            listData.AccessPackage = package.AccDescriptor.GetDataContract();

            // Text display data.
            listData.CanAddSession = package.CanAddSession(out string reason, out decimal freeHoursPre);
            // The free credit hours are snapped to the application's SnapValue before they are
            // shown.
            listData.FreeCreditHours = InterfaceTools.SnapDuration(freeHoursPre, (int)package.Application.Settings.SnapValue);
            listData.FreeCreditHoursPackageID = package.FreeCreditHoursPackageID;

            // The reason text from CanAddSession is overwritten here, and the cost call's free
            // amount is published as FreeNetCost.
            listData.CanAddCost = package.CanAddCost(out reason, out decimal freeHoursPreCost);
            listData.FreeNetCost = freeHoursPreCost;

            listData.PackagePath = package.Path.ToString();

            // TimeStamps
            if (enableRefresh)
            {
                // The timestamp is checked again after the refresh; without a refresh this flag is
                // left as PackageLists set it.
                listData.ValidStrucTimeStamp = (package.CheckStrucTimeStamp() == TimeStampResult.Valid);
            }

            // Copy everything
            InterfaceTools.CloneForType<PackageData>(package, listData.Node);

            return listData;
        }

        #region Charge settings

        // If all nodes above are not lock
        public static decimal CanAddDebitHours(this UserPackage node, decimal hours)
        {
            // Returns decimal.MaxValue when the hours fit, otherwise the hours still free at the first locked
            // ancestor. Free hours here are this node's debit minus its children's debits; e.g. 10
            // minus children 4 and 3 gives 3, so a request of 5 passes 2 on to the parent.
            decimal remainingHours = node.DebitHours - node.Childs.Sum(n => n.DebitHours);

            if (remainingHours >= hours)
            {
                return decimal.MaxValue;
            }

            if (node.DebitLock)
            {
                return remainingHours;
            }

            if (node.IsRoot)
            {
                return decimal.MaxValue;
            }

            return CanAddDebitHours(node.Parent, hours - remainingHours);
        }

        public static decimal CanAddDebitCost(this UserPackage node, decimal cost)
        {
            // Works like CanAddDebitHours for cost and is guarded by CostDebitLock. For example,
            // DebitCost 100 with children holding 90 leaves 10; a request of 25 on a locked node
            // returns 10, while on an unlocked node 15 is passed to the parent. An unlocked root
            // is treated as unlimited.
            decimal remainingCost = node.DebitCost - node.Childs.Sum(n => n.DebitCost);

            if (remainingCost >= cost)
            {
                return decimal.MaxValue;
            }

            if (node.CostDebitLock)
            {
                return remainingCost;
            }

            if (node.IsRoot)
            {
                return decimal.MaxValue;
            }

            return CanAddDebitCost(node.Parent, cost - remainingCost);
        }

        #endregion

        #region Charge settings

        /// <summary>
        /// Collects recursive all employee ids and forces flattening
        /// </summary>
        public static void CollectEmployeeIds(this UserPackage node, IDictionary<int, ICollection<int>> employeeStore)
        {
            // The employees are materialised into a list, so the stored ids do not change when
            // node.Employees changes later. With a Dictionary, a repeated AutoID makes Add throw.
            employeeStore.Add(node.AutoID, node.Employees.ToList().Select(em => em.AutoID).ToList());

            node.Childs.ForEach(p => p.CollectEmployeeIds(employeeStore));
        }

        /// <summary>
        /// Collects recursive all group ids and forces flattening
        /// </summary>
        public static void CollectGroupIds(this UserPackage node, IDictionary<int, ICollection<int>> groupStore)
        {
            groupStore.Add(node.AutoID, node.Groups.ToList().Select(gr => gr.AutoID).ToList());

            node.Childs.ForEach(p => p.CollectGroupIds(groupStore));
        }

        /// <summary>
        /// Forces employee ids to all nodes perviousliy created by CollectEmployeeIds
        /// </summary>
        public static void ApplyEmployeeIds(this UserPackage node, IDictionary<int, ICollection<int>> employeeStore)
        {
            // Nodes whose AutoID is not in the store keep their employees unchanged. Ids for which
            // GetEmployee returns null are dropped, not stored as null.
            if (employeeStore.ContainsKey(node.AutoID))
            {
                node.SetEmployees(employeeStore[node.AutoID].Select(empID => Employee.GetEmployee(empID))
                                                .Where(emp => emp != null));
            }

            node.Childs.ForEach(p => p.ApplyEmployeeIds(employeeStore));
        }

        /// <summary>
        /// Forces group ids to all nodes perviousliy created by CollectGroupIds
        /// </summary>
        public static void ApplyGroupIds(this UserPackage node, IDictionary<int, ICollection<int>> groupStore)
        {
            // Works like ApplyEmployeeIds: unknown nodes are skipped, and groups that can no
            // longer be found are filtered out.
            if (groupStore.ContainsKey(node.AutoID))
            {
                node.SetGroups(groupStore[node.AutoID].Select(empID => Group.GetGroup(empID))
                                            .Where(gr => gr != null));
            }

            node.Childs.ForEach(p => p.ApplyGroupIds(groupStore));
        }

        #endregion

        #region Bill type methods

        /// <summary>
        /// One of cost or hours must be charged
        /// </summary>
        public static bool IsNodeBillable(this UserPackage node)
        {
            // Each side starts out billable and is ruled out by NotBillable, by Credit with a zero
            // amount, or by Prestation with a null or zero offered amount; any other bill type
            // keeps it billable.
            bool hoursOK = true;
            bool costOK = true;

            if (node.Billtype == BillType.NotBillable)
            {
                hoursOK = false;
            }

            if (node.CostBilltype == BillType.NotBillable)
            {
                costOK = false;
            }

            if (node.Billtype == BillType.Credit && node.CreditHours == 0)
            {
                hoursOK = false;
            }

            if (node.CostBilltype == BillType.Credit && node.NetCost == 0)
            {
                costOK = false;
            }

            if (node.Billtype == BillType.Prestation)
            {
                if (node.OfferedHours.GetValueOrDefault() == 0)
                {
                    hoursOK = false;
                }
            }

            if (node.CostBilltype == BillType.Prestation)
            {
                if (node.OfferedCost.GetValueOrDefault() == 0)
                {
                    costOK = false;
                }
            }

            // For example, hours Billtype Credit with CreditHours 0 and CostBilltype NotBillable
            // gives false, but a Prestation cost with OfferedCost 5 would still make the node
            // billable.
            return hoursOK || costOK;
        }

        #endregion
    }
}
