/*
 * Assigns a given set of employee IDs and group IDs to a package through
 * EnsureGroupsEmployeesAdded. Before making the change, Execute checks the data timestamp and
 * local admin access. It then snapshots the current employee and group IDs of the package and
 * every descendant into _dictOldValues. Undo replays that snapshot inside one ReadCommitted
 * transaction and replaces each recorded package's lists. Both methods log CreateText's listing of
 * the requested IDs, and Execute also logs the package list data before and after the change.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DalteRen;
using DalteRen.Enums;
using XTCore.Employees;
using XTModel;
using System.Security;
using System.Data.Entity;
using DalteRen.DataContracts;

namespace XTCore.Commands
{
    public class PackageBequeathEditorsCommand : ICommand
    {
        private XTApplication _app;
        private int _nodeID;
        /// <summary>
        /// Both sequences are enumerated by EnsureGroupsEmployeesAdded and again by CreateText in
        /// Execute and in Undo. A deferred sequence is therefore evaluated anew each time it is
        /// read.
        /// </summary>
        private IEnumerable<int> _empIDs;
        private IEnumerable<int> _groupIDs;

        public string Header
        {
            get { return CommonStrings.Strings.Header_BequeathEditors; }
        }

        public static PackageBequeathEditorsCommand Create (XTApplication app, int nodeID, IEnumerable<int> empIDs, IEnumerable<int> groupIDs)
        {
            return new PackageBequeathEditorsCommand(app, nodeID, empIDs, groupIDs);
        }

        /// <summary>
        /// Maps a package ID to the (employee IDs, group IDs) it had before Execute. It covers the
        /// root package and all of its descendants.
        /// </summary>
        private Dictionary<int, Tuple<IEnumerable<int>, IEnumerable<int>>> _dictOldValues =
                                                                    new Dictionary<int, Tuple<IEnumerable<int>, IEnumerable<int>>>();

        public PackageBequeathEditorsCommand (XTApplication app, int nodeID, IEnumerable<int> empIDs, IEnumerable<int> groupIDs)
        {
            _app = app;
            _nodeID = nodeID;
            _empIDs = empIDs;
            _groupIDs = groupIDs;
        }

        /// <summary>
        /// Walks the tree recursively in preorder. ToList copies the IDs at snapshot time, so later
        /// edits to node.Employees or node.Groups do not change the stored lists. Dictionary.Add
        /// throws on a duplicate key, so a second Execute on the same instance fails here.
        /// </summary>
        private void CollectOldValues(UserPackage node, IDictionary<int, Tuple<IEnumerable<int>, IEnumerable<int>>> dictOldValues)
        {
            dictOldValues.Add(node.AutoID, Tuple.Create(
                                            (IEnumerable<int>)node.Employees.Select(em => em.AutoID).ToList(),
                                            (IEnumerable<int>)node.Groups.Select(gr => gr.AutoID).ToList()));

            foreach (UserPackage childNode in node.Childs)
                CollectOldValues(childNode, dictOldValues);
        }

        /// <summary>
        /// Builds the log text line by line. For example, employees {5, 7} and group {2} give
        /// "Employe IDs: 5, &lt;login5&gt;", "7, &lt;login7&gt;", "GroupIDs: ", "2, &lt;name2&gt;".
        /// When a lookup returns null, ?. leaves that name empty.
        /// </summary>
        private string CreateText()
        {
            string text = "Employe IDs: ";
            _empIDs.ToList().ForEach(empID => { text += empID.ToString() + ", " + Employee.GetEmployee(empID)?.Login + Environment.NewLine; });
            text += "GroupIDs: " + Environment.NewLine;
            _groupIDs.ToList().ForEach(groupID => { text += groupID.ToString() + ", " + Group.GetGroup(groupID)?.Name + Environment.NewLine; });
            return text;
        }

        #region ICommand Member

        public void Execute()
        {
            Entities ent = XTDatabase.XTDatabase.GetContext(); 
            UserPackage node = _app.GetUserPackage(_nodeID, ent);

            String oldData = InterfaceTools.LogThis(node.GetListData(false), typeof(PackageLists));

            // Stops before anything is snapshotted or changed if the package's data timestamp is
            // not Ok. The message includes the package path.
            if (node.CheckDataTimeStamp(null) != TimeStampResult.Ok)
                throw new ApplicationException(CommonStrings.Strings.Error_DataOutdated + ": " + node.Path.ToString());

            if (!node.AccDescriptor.HasLocalAdminAccess())
                throw new SecurityException(CommonStrings.Strings.Error_Access);

            // The snapshot is taken only after both checks pass, so a refused Execute leaves
            // _dictOldValues empty.
            CollectOldValues(node, _dictOldValues);

            try
            {
                // The assignment is saved directly through the context, without an explicit
                // transaction. On failure the exception is logged and rethrown, and no success
                // entry is written.
                node.EnsureGroupsEmployeesAdded(ent, _groupIDs, _empIDs, true);
                ((DbContext)ent).SaveChanges();
            }
            catch (Exception ex)
            {
                _app.GetLog().AddLog(SharedConst.ACTION_BEQUEATHEMPLOYEES, "Exception bequeathing editors: " + ex.ToString(),
                                      Constants.DATATYPE_PACKAGE, _nodeID, "", "");
                throw;
            }

            string logText = "Bequeath editors for " + node.Path.ToString() + Environment.NewLine + CreateText();

            String newData = InterfaceTools.LogThis(node.GetListData(false), typeof(PackageLists));

            _app.GetLog().AddLog(SharedConst.ACTION_EDITNODE, logText, Constants.DATATYPE_PACKAGE, _nodeID, oldData, newData);
        }

        public short GetActionID() 
        {
            return SharedConst.ACTION_BEQUEATHEMPLOYEES;
        }

        public void Undo()
        {
            Entities ent = XTDatabase.XTDatabase.GetContext(); 
            UserPackage node = _app.GetUserPackage(_nodeID, ent);

            // The undo attempt is logged before the try, so the entry exists even if the restore
            // fails.
            string logText = "Undo Bequeath editors for " + node.Path.ToString() + Environment.NewLine + CreateText();
            _app.GetLog().AddLog(GetActionID(), logText, Constants.DATATYPE_PACKAGE, node.AutoID, "", "");

            try
            {
                using (var dbTran = ((DbContext)ent).Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    // Every snapshot entry, root included, gets its employee and group lists
                    // replaced as a whole.
                    foreach (var item in _dictOldValues)
                    {
                        UserPackage child = _app.GetUserPackage( item.Key, ent);
                        // The Select is lazy, so GetEmployee and GetGroup run only when
                        // SetEmployees or SetGroups enumerate the sequence.
                        child.SetEmployees(item.Value.Item1.Select(empID => Employee.GetEmployee(empID)));
                        child.SetGroups(item.Value.Item2.Select(groupID => Group.GetGroup(groupID)));
                        child.SaveChanges(ent, false, false);
                    }
                    ((DbContext)ent).SaveChanges();
                    dbTran.Commit();
                }

            }
            catch (Exception ex)
            {
                node.Application.GetLog().AddLog(GetActionID(), "Exception undoing beqeathing employees: " + ex.ToString(),
                    Constants.DATATYPE_PACKAGE, node.AutoID, "", "");
                throw;
            }
        }
	
        #endregion
    }
}
