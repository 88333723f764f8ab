/*
 * Moves a package node under another package, or to the top level when the target ID is -1, and
 * reverses that move in Undo. Execute first saves the node's employees and groups, the parent
 * paths and a clone of the node into fields. It then shifts credit hours and costs from the old
 * parent to the new one, moves the node, adjusts access lists and recalculates both parents, all
 * inside one database transaction. Undo reads those fields, so it only works after Execute has run
 * on the same instance; it checks timestamps along both stored paths before reversing the
 * transfers and restoring debit hours, employees and groups. Both directions write
 * before-and-after data to the application log.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using XTCore;
using XTCore.Employees;
using DalteRen.DataContracts;

namespace XTCore.Commands
{
    public class PackageMoveCommand : ICommand
    {
        /// <summary>
        /// AutoID of the target parent; -1 selects a move to the top level, and both Execute and
        /// Undo test for that value.
        /// </summary>
        private int _newParentID;
        private PackageData _package;
        /// <summary>
        /// When true, access follows the node: the new parent receives the node's groups and
        /// employees, and the snapshots walk up the ancestor chain. When false, the node's access
        /// is cut back to what the new parent already has, and the snapshots walk down the subtree.
        /// </summary>
        private bool _moveAccess;

        /// <summary>
        /// Clone of the old parent's path, taken in Execute. It is null when the node had no
        /// parent, and Undo reads that as the node having started at the top level; otherwise Undo
        /// uses the last package of the path as the parent to move back to.
        /// </summary>
        private PackagePath _sourcePath;
        private PackagePath _targetPath;

        /// <summary>
        /// Clone of the node taken before the move; Undo copies its DebitHours back along the
        /// parent chain.
        /// </summary>
        private UserPackage _copy;

        private XTApplication _app;

        /// <summary>
        /// Employee and group lists per package AutoID, captured before the move and written back
        /// in Undo. The keys come from the same walk the store methods make, so a reset only finds
        /// its entries when it visits the same nodes.
        /// </summary>
        private Dictionary<int, List<Employee>> _nodeEmps = new Dictionary<int, List<Employee>>();
        private Dictionary<int, List<Group>> _nodeGroups = new Dictionary<int, List<Group>>();

        public static PackageMoveCommand Create(XTApplication app, int newParentID, PackageData packageToMove, bool moveAccess)
        {
            return new PackageMoveCommand(app, newParentID, packageToMove, moveAccess);
        }

        public PackageMoveCommand(XTApplication app, int newParentID, PackageData packageToMove, bool moveAccess)
        {
            this._newParentID = newParentID;
            this._moveAccess = moveAccess;
            this._package = packageToMove;
            this._app = app;
        }

        /// <summary>
        /// Copies each visited node's employee list with ToList, so later changes to node.Employees
        /// leave the snapshot alone. With move access it walks from the node up through each
        /// ancestor until IsRoot; otherwise it walks the node and all its descendants.
        /// Dictionary.Add throws on an AutoID that is already stored, so a command instance can
        /// take the snapshot only once.
        /// </summary>
        private void StoreEmpData(UserPackage node)
        {
            _nodeEmps.Add(node.AutoID, node.Employees.ToList());
            if (_moveAccess)
            {
                if (!node.IsRoot)
                {
                    StoreEmpData(node.Parent);
                }
            }
            else
            {
                node.Childs.ForEach(child => StoreEmpData(child));
            }
        }

        /// <summary>
        /// Group counterpart of StoreEmpData; it makes the same walk and fills _nodeGroups.
        /// </summary>
        private void StoreGroupData(UserPackage node)
        {
            _nodeGroups.Add(node.AutoID, node.Groups.ToList());
            if (_moveAccess)
            {
                if (!node.IsRoot)
                {
                    StoreGroupData(node.Parent);
                }
            }
            else
            {
                node.Childs.ForEach(child => StoreGroupData(child));
            }
        }

        /// <summary>
        /// Writes the stored employee IDs back to each node, following the same walk StoreEmpData
        /// made, and then reloads the node's employees from the context. Undo calls it after moving
        /// the node back, so the ancestor chain is again the one that was stored in Execute. A node
        /// with no stored entry raises an ApplicationException that names its ID and path.
        /// </summary>
        private void ResetEmployees(UserPackage node, XTModel.Entities context)
        {


            if (!_nodeEmps.ContainsKey(node.AutoID))
            {
                throw new ApplicationException("Stored emp not found for node: " + node.AutoID + " - " + node.Path);
            }

            node.SetNodeEmployeesInternal(context, _nodeEmps[node.AutoID].Select(em => em.AutoID));
            node.LoadEmployees(context);

            if (_moveAccess)
            {
                if (!node.IsRoot)
                {
                    ResetEmployees(node.Parent, context);
                }
            }
            else
            {
                node.Childs.ForEach(child => ResetEmployees(child, context));
            }

        }

        /// <summary>
        /// Group counterpart of ResetEmployees: it restores the stored group IDs along the same
        /// walk and reloads the groups, and it throws when a visited node has no stored entry.
        /// </summary>
        private void ResetGroups(UserPackage node, XTModel.Entities context)
        {
            if (!_nodeGroups.ContainsKey(node.AutoID))
            {
                throw new ApplicationException("Stored groups not found for node: " + node.AutoID + " - " + node.Path);
            }

            node.SetNodeGroupsInternal(context, _nodeGroups[node.AutoID].Select(gr => gr.AutoID));


            node.LoadGroups(context);

            if (_moveAccess)
            {
                if (!node.IsRoot)
                {
                    ResetGroups(node.Parent, context);
                }
            }
            else
            {
                node.Childs.ForEach(child => ResetGroups(child, context));
            }
        }

        /// <summary>
        /// Recalculates the parents affected by a move, after the structural change has been saved.
        /// target is the parent the node now sits under and is skipped when moveToRoot is set;
        /// oldParent is the parent it left and is skipped when null. Undo calls this with the roles
        /// swapped, passing the original parent as target.
        /// </summary>
        protected void DoAfterMoveUpdates(XTModel.Entities ent, UserPackage target, UserPackage nodeMoved, UserPackage oldParent, bool moveToRoot)
        {
            if (!moveToRoot)
            {
                target.CalculateHours(false, ent);
                target.CalculateProgress(ent);
                target.SaveData(ent, true, false);

                target.SetStrucTimeStamp(ent, false);
                target.SetBilled(ent, false);
            }

            // Adjustment for Node moved
            if (oldParent != null)
            {
                // The child count is read before RefreshChilds. So a parent whose in-memory child
                // list is already empty has all its billed, offered, prepared and calculated
                // totals set to zero and saved first.
                if (oldParent.Childs.Count == 0)
                {
                    oldParent.BilledHours = 0;
                    oldParent.BilledCost = 0;
                    oldParent.OfferedHours = 0;
                    oldParent.OfferedCost = 0;
                    oldParent.PreparedHours = 0;
                    oldParent.PreparedCost = 0;
                    oldParent.CalculatedHours = 0;
                    oldParent.CalculatedCost = 0;
                    oldParent.SaveChanges(ent, false, false);
                }
                oldParent.RefreshChilds(ent);
                // The moved node's offered and calculated totals are subtracted only when they are
                // set, so a null on the node leaves the parent's value unchanged. A parent left
                // without children was zeroed above and keeps its zeros.
                if (oldParent.Childs.Count > 0)
                {
                    // Example: a parent offering 40 hours that loses a child offering 15 is left
                    // with 25 before CalculateHours runs.
                    if (nodeMoved.OfferedHours != null) oldParent.OfferedHours = oldParent.OfferedHours - nodeMoved.OfferedHours;
                    if (nodeMoved.OfferedCost != null) oldParent.OfferedCost = oldParent.OfferedCost - nodeMoved.OfferedCost;
                    if (nodeMoved.CalculatedHours != null) oldParent.CalculatedHours = oldParent.CalculatedHours - nodeMoved.CalculatedHours;
                    if (nodeMoved.CalculatedCost != null) oldParent.CalculatedCost = oldParent.CalculatedCost - nodeMoved.CalculatedCost;
                }
                oldParent.CalculateHours(false, ent);
                oldParent.CalculateProgress(ent);
                oldParent.CheckBilled(ent);
                oldParent.SaveData(ent, true, false);
                oldParent.SetStrucTimeStamp(ent, false);
            }



            // The moved node's structure timestamp is set after both parents'; Undo later requires
            // it to still be Identical before it will reverse the move.
            nodeMoved.SetStrucTimeStamp(ent, true);

        }

        public void Execute()
        {
            // The same -1 test decides in Undo whether Execute gave the node a parent.
            bool moveToRoot = _newParentID == -1;
            UserPackage nodeToMove = _app.GetUserPackage(_package.AutoID, null);
            UserPackage newParent = null;

            // The snapshots are taken before anything changes, so Undo can restore access exactly
            // as it was before the move.
            StoreEmpData(nodeToMove);
            StoreGroupData(nodeToMove);
            if (!moveToRoot)
            {
                newParent = _app.GetUserPackage(_newParentID, null);
            }

            if (nodeToMove.Parent != null)
            {
                _sourcePath = (PackagePath)nodeToMove.Parent.Path.Clone();
            }

            if (newParent != null)
            {
                _targetPath = (PackagePath)newParent.Path.Clone();
            }

            // The clone is taken before RefreshData and the move, so it keeps the node's pre-move
            // debit hours for Undo.
            _copy = (UserPackage)nodeToMove.Clone();

            UserPackage oldParent = nodeToMove.Parent;

            // Sibling set checked for a name clash: the top-level projects when moving to the
            // root, otherwise the new parent's children.
            var currentSiblings = moveToRoot ? _app.GetProjects() : newParent.Childs;

            // Captions are compared case-insensitively through ToLowerInvariant, so "Design"
            // clashes with "design". A node that already sits under the target parent matches its
            // own caption and is rejected here as well.
            if (currentSiblings.Any(si => si.Caption.ToLowerInvariant() == nodeToMove.Caption.ToLowerInvariant()))
            {
                throw new ApplicationException(
                                        String.Format(CommonStrings.Strings.Error_DuplicateValue, nodeToMove.Caption));
            }

            string logString = String.Empty;
            // These parent and list snapshots, taken before any change, are the "before" side of
            // the log entries written after the transaction.
            string oldParentData = DalteRen.InterfaceTools.LogThis(oldParent, typeof(PackageData));
            string newParentData = DalteRen.InterfaceTools.LogThis(newParent, typeof(PackageData));

            string oldListData = DalteRen.InterfaceTools.LogThis(nodeToMove.GetListData(false), typeof(PackageLists));

            // Rule check against the target parent; a refusal puts its reason text into the
            // ApplicationException. Moves to the top level skip this check.
            ConClasses.ConNode conMove = new ConClasses.ConNode(nodeToMove);
            if (!moveToRoot)
            {
                string reason = String.Empty;
                if (!conMove.CanMoveTo(newParent, out reason))
                {
                    throw new ApplicationException(reason);
                }
            }

            // Reloads the node and the new parent, so the credit hours and costs transferred below
            // are current values.
            nodeToMove.RefreshData();

            if (!moveToRoot)
            {
                newParent.RefreshData();
            }
            // When there is no parent the project key is 0. Locks are always taken in ascending
            // project order, whichever direction the move goes.
            int oldProjID = oldParent != null ? oldParent.GetProjectID() : 0;
            int newProjID = newParent != null ? newParent.GetProjectID() : 0;
            // Example: a move from project 7 into project 3 locks 3 and then 7, and so does a move
            // from 3 into 7, so two opposite moves never each hold one lock while waiting for the
            // other. When both IDs are equal, the same lock is entered twice, which a C# lock
            // allows on the same thread. A move to the top level locks 0 first.
            lock (XTApplication.GetCreditHourLock(Math.Min(oldProjID, newProjID)))
            {
                lock (XTApplication.GetCreditHourLock(Math.Max(oldProjID, newProjID)))
                {
                    var ent = XTDatabase.XTDatabase.GetContext();
                    try
                    {

                        // Every step up to Commit runs in one ReadCommitted transaction. If any
                        // step throws, the transaction is disposed without Commit and its database
                        // work is rolled back; the exception is then logged and rethrown.
                        using (var transaction = ent.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                        {

                            // subtract Credit Hours of nodeToMove from old parent
                            if (oldParent != null)
                            {
                                // The old parent loses the node's credit hours, net and gross
                                // cost, and debit hours and cost before the node is detached.
                                oldParent.AddCreditHours(-nodeToMove.CreditHours, ent);
                                oldParent.AddCost(-nodeToMove.NetCost, -nodeToMove.GrossCost, ent);
                                oldParent.ReduceDebit(nodeToMove.DebitHours, nodeToMove.DebitCost, ent);
                            }

                            // Add Credit Hours of nodeToMove to new parent only if not move to root
                            if (!moveToRoot)
                            {
                                // The new parent gains the node's credit hours and costs, but only
                                // when the node is not moving to the top level.
                                newParent.AddCreditHours(nodeToMove.CreditHours, ent);
                                newParent.AddCost(nodeToMove.NetCost, nodeToMove.GrossCost, ent);
                            }

                            if (moveToRoot)
                            {
                                nodeToMove.MoveToRoot(ent);
                            }
                            else
                            {
                                nodeToMove.MoveTo(newParent, ent);
                            }




                            // add groups and employees to new parent if necessary
                            List<int> nodeToMoveGroups =
                                    nodeToMove.Groups.Select(gr => gr.AutoID).ToList();
                            // These IDs are read after MoveTo, from the node's lists as they are
                            // at that point.
                            List<int> nodeToMoveEmployees =
                                    nodeToMove.Employees.Select(em => em.AutoID).ToList();



                            if (!moveToRoot)
                            {
                                // With move access, the new parent gains any of the node's groups
                                // and employees that it lacks.
                                if (_moveAccess)
                                {
                                    // special case - move access
                                    newParent.EnsureGroupsEmployeesAdded(ent, nodeToMoveGroups, nodeToMoveEmployees,
                                                                            false);
                                }
                                else
                                {
                                    // Without move access, the node keeps only what the new parent
                                    // also has. Example: node groups {1, 2, 5} under a parent with
                                    // {2, 5, 9} end up as {2, 5}.
                                    var rightGroups = nodeToMoveGroups.Intersect(newParent.Groups.Select(gr => gr.AutoID));
                                    var rightEmployees = nodeToMoveEmployees.Intersect(newParent.Employees.Select(em => em.AutoID));
                                    nodeToMove.SetNodeGroupsEmployees(ent, rightGroups, rightEmployees,
                                                                                    false, false);
                                }
                            }

                            // and remove no longer necessary groups and employees from old parent

                            oldParent?.CheckGroupsEmployeesNecessary(ent, nodeToMoveGroups, 
                                                                                            nodeToMoveEmployees, -1);



                            // The first save stores the move and the access changes, so the
                            // recalculation in DoAfterMoveUpdates works on the new structure; the
                            // second save stores the recalculated totals before Commit.
                            ent.SaveChanges();


                            DoAfterMoveUpdates(ent, newParent, nodeToMove, oldParent, moveToRoot);

                            ent.SaveChanges();
                            transaction.Commit();
                        }
                    }
                    catch (Exception exc)
                    {
                        _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_MOVENODE,
                                     "Exception moving package: " + exc.ToString(),
                                     Constants.DATATYPE_PACKAGE, _package.AutoID);
                        throw;
                    }
                }
            }

            // Logging
            string newListData = DalteRen.InterfaceTools.LogThis(nodeToMove.GetListData(false), typeof(PackageLists));
            // Log entries written after the commit: a move between two parents writes one entry
            // per parent with its before and after data. A move from or to the top level writes
            // one entry, for whichever parent exists.
            if (oldParent != null && newParent != null)
            {
                string logoldParent = String.Format("Move Package {0} from parent (ID = {1}), WithAccess: {2}"
                                         , nodeToMove.Path.ToString()
                                         , oldParent.AutoID.ToString(), _moveAccess);

                string lognewParent = String.Format("Move Package {0} to new parent (ID = {1}), WithAccess: {2}"
                                          , nodeToMove.Path.ToString()
                                          , newParent.AutoID.ToString()
                                          , _moveAccess);
                string oldParentData1 = DalteRen.InterfaceTools.LogThis(oldParent, typeof(PackageData));
                string newParentData1 = DalteRen.InterfaceTools.LogThis(newParent, typeof(PackageData));

                #region Log
                _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_MOVENODE, logoldParent,
                                 Constants.DATATYPE_PACKAGE, oldParent.AutoID, oldParentData, oldParentData1);
                _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_MOVENODE, lognewParent,
                                Constants.DATATYPE_PACKAGE, newParent.AutoID, newParentData, newParentData1);
                #endregion


            }
            if (oldParent == null)
            {
                string lognewParent = String.Format("Move Package {0} to new parent (ID = {1}), WithAccess: {2}"
                                         , nodeToMove.Path.ToString()
                                         , newParent.AutoID.ToString(), _moveAccess);
                string newParentData1 = DalteRen.InterfaceTools.LogThis(newParent, typeof(PackageData));

                _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_MOVENODE, lognewParent,
                               Constants.DATATYPE_PACKAGE, newParent.AutoID, newParentData, newParentData1);
            }
            if (newParent == null)
            {
                string logoldParent = String.Format("Move Package {0} from parent (ID = {1}), WithAccess: {2}"
                                         , nodeToMove.Path.ToString()
                                         , oldParent.AutoID.ToString(), _moveAccess);
                string oldParentData1 = DalteRen.InterfaceTools.LogThis(oldParent, typeof(PackageData));

                _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_MOVENODE, logoldParent,
                                 Constants.DATATYPE_PACKAGE, oldParent.AutoID, oldParentData, oldParentData1);
            }

            // Summary entry for the node itself. A missing parent ID formats as an empty string
            // because of the null-conditional operator.
            logString = String.Format("Move package from old parent ID {0} to new parent ID {1}, WthAccess: {2}",
                                                        oldParent?.AutoID, newParent?.AutoID, _moveAccess);

            _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_MOVENODE, logString,
                                 Constants.DATATYPE_PACKAGE, nodeToMove.AutoID,
                                 oldListData, newListData);
       
        
        }

        /// <summary>
        /// Copies DebitHours from the pre-move clone onto the package, then onto each ancestor in
        /// step with the clone's ancestors, and stops when either chain ends. Example: N under P
        /// under R in both trees gives three assignments, for N, P and R. Only DebitHours is
        /// restored.
        /// </summary>
        protected void ResetDebit(UserPackage packageToReset, UserPackage clone)
        {
            packageToReset.DebitHours = clone.DebitHours;
            if (packageToReset.Parent != null && clone.Parent != null)
            {
                ResetDebit(packageToReset.Parent, clone.Parent);
            }
        }

        /// <summary>
        /// Delegates to ResetDebit with the same two packages.
        /// </summary>
        protected void ResetValues(UserPackage packageToReset, UserPackage clone, XTModel.Entities ent)
        {
            ResetDebit(packageToReset, clone);
        }

        public void Undo()
        {
            bool moveToRoot = _newParentID == -1;
            // A null source path means Execute found the node without a parent.
            bool oldParentWasRoot = _sourcePath == null;

            UserPackage oldParent = null;
            UserPackage newParent = null;

            // Undo refuses to run if any package on the original parent's path has a structure or
            // data timestamp other than Identical, that is, if it changed after the move.
            if (!oldParentWasRoot)
            {
                oldParent = _app.GetUserPackage(_sourcePath.Packages.Last().AutoID, null);
                foreach (UserPackage pkg in _sourcePath.Packages)
                {
                    UserPackage checkChanged = _app.GetUserPackage(pkg.AutoID, null);

                    if (checkChanged.CheckStrucTimeStamp(null) != DalteRen.Enums.TimeStampResult.Identical
                        || checkChanged.CheckDataTimeStamp(null) != DalteRen.Enums.TimeStampResult.Identical)
                    {
                        throw new ApplicationException(CommonStrings.Strings.Error_NodeStrucTimestamp);
                    }
                }
            }

            // The same check runs along the target parent's path, and is skipped when the move
            // went to the top level.
            if (_targetPath != null)
            {
                foreach (UserPackage pkg in _targetPath.Packages)
                {
                    UserPackage checkChanged = _app.GetUserPackage(pkg.AutoID, null);

                    if (checkChanged.CheckStrucTimeStamp(null) != DalteRen.Enums.TimeStampResult.Identical
                        || checkChanged.CheckDataTimeStamp(null) != DalteRen.Enums.TimeStampResult.Identical)
                    {
                        throw new ApplicationException(CommonStrings.Strings.Error_NodeStrucTimestamp);
                    }
                }
            }

            UserPackage nodeToMove = _app.GetUserPackage(_package.AutoID, null);

            string oldListData = DalteRen.InterfaceTools.LogThis(nodeToMove.GetListData(false), typeof(PackageLists));
            string newParentData = DalteRen.InterfaceTools.LogThis(oldParent, typeof(PackageData));
            string oldParentData = DalteRen.InterfaceTools.LogThis(nodeToMove.Parent, typeof(PackageData));

            // The node and its current parent must also be unchanged in structure; only structure
            // timestamps are checked for these two.
            if (nodeToMove.CheckStrucTimeStamp(null) != DalteRen.Enums.TimeStampResult.Identical)
            {
                throw new ApplicationException(CommonStrings.Strings.Error_NodeStrucTimestamp);
            }

            // nodeParent is the parent the node sits under now, the one Execute moved it to.
            UserPackage nodeParent = nodeToMove.Parent;

            if (nodeParent != null)
            {
                if (nodeParent.CheckStrucTimeStamp(null) != DalteRen.Enums.TimeStampResult.Identical)
                {
                    throw new ApplicationException(CommonStrings.Strings.Error_NodeStrucTimestamp);
                }
            }
            string logString = String.Empty;

            if (oldParent != null)
            {
                logString = String.Format("Move back Package with ID {0} to ID {1} \r\n Original Data of old Parent: {2}\r\n Original Data of new Parent {3}\r\n Path: {4}, WithAccess: {5}"
                    , nodeToMove.AutoID, oldParent.AutoID, DalteRen.InterfaceTools.LogThis(nodeToMove.Parent, typeof(PackageData)), DalteRen.InterfaceTools.LogThis(nodeToMove.GetListData(), typeof(PackageLists)), oldParent.Path.ToString(), _moveAccess);
            }
            else
            {
                logString = String.Format("Move back Package with ID {0} to ID {1} \r\n Original Data of old Parent: {2}\r\n Original Data of new Parent {3}\r\n WithAccess: {4}"
                  , nodeToMove.AutoID, -1, DalteRen.InterfaceTools.LogThis(nodeToMove.Parent, typeof(PackageData)), DalteRen.InterfaceTools.LogThis(oldParent, typeof(PackageData)), _moveAccess);
            }

            if (oldParent != null)
            {
                oldParent.RefreshData();
            }

            // Refreshes the current parent only when Execute moved the node under a parent.
            if (!moveToRoot)
            {
                nodeToMove.Parent.RefreshData();
            }

            var ent = XTDatabase.XTDatabase.GetContext();
            try
            {
                // Mirrors Execute's transaction: the current parent gives back credit hours, costs
                // and debit, the original parent gets back credit hours and costs, and the node
                // moves back.
                using (var transaction = ent.Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    if (nodeParent != null)
                    {
                        nodeParent.AddCreditHours(-nodeToMove.CreditHours, ent);
                        nodeParent.AddCost(-nodeToMove.NetCost, -nodeToMove.GrossCost, ent);
                        nodeParent.ReduceDebit(nodeToMove.DebitHours, nodeToMove.DebitCost, ent);
                    }

                    if (oldParent != null)
                    {
                        oldParent.AddCreditHours(nodeToMove.CreditHours, ent);
                        oldParent.AddCost(nodeToMove.NetCost, nodeToMove.GrossCost, ent);
                    }

                    if (oldParentWasRoot)
                    {
                        nodeToMove.MoveToRoot(ent);
                    }
                    else
                    {
                        nodeToMove.MoveTo(oldParent, ent);
                    }
                    // These resets run after the move back, so the node's parent chain matches the
                    // clone's chain and the stored access lists.
                    ResetDebit(nodeToMove, _copy);
                    ResetEmployees(nodeToMove, ent);
                    ResetGroups(nodeToMove, ent);

                    nodeToMove.LoadGroupsIfNecessary(ent);
                    nodeToMove.LoadEmployeesIfNecessary(ent);

                    if (!moveToRoot)
                    {
                        // When Execute gave the node a parent, that parent is checked for groups
                        // and employees it no longer needs now that the node has left.
                        nodeParent.CheckGroupsEmployeesNecessary(ent, nodeToMove.Groups.Select(gr => gr.AutoID), 
                                                                            nodeToMove.Employees.Select(em => em.AutoID), -1);
                    }

                    // Same two-save order as in Execute: the structure first, then the
                    // recalculated totals, then Commit.
                    ent.SaveChanges();

                    // Roles are swapped relative to Execute: the original parent is recalculated
                    // as target, which is skipped when the node started at the top level, and the
                    // current parent is treated as the one the node left.
                    DoAfterMoveUpdates(ent, oldParent, nodeToMove, nodeParent, oldParentWasRoot);

                    ent.SaveChanges();
                    transaction.Commit();
                }

                logString = String.Format("Move Package back with ID {0} to ID {1} Done. \r\n New Data of old Parent: {2}\r\n New Data of new Parent {3}\r\nWithAccess: {4} \r\n"
                    , nodeToMove.AutoID, oldParent == null ? -1 : oldParent.AutoID, DalteRen.InterfaceTools.LogThis(nodeParent, typeof(PackageData)), DalteRen.InterfaceTools.LogThis(oldParent, typeof(PackageData)), _moveAccess);

                _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_MOVENODE, logString,
                                 Constants.DATATYPE_PACKAGE, _package.AutoID);
            }
            catch (Exception exc)
            {
                _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_MOVENODE,
                                     "Exception moving back package: " + exc.ToString(),
                                     Constants.DATATYPE_PACKAGE, _package.AutoID);
                throw;
            }

            // Logging
            string newListData = DalteRen.InterfaceTools.LogThis(nodeToMove.GetListData(), typeof(PackageLists));
            // Logged after the commit with the original parent's data from before and after Undo.
            if (oldParent != null)
            {
                string logoldParent = String.Format("Move Package {0} back to parent (ID = {1}) \r\nWithAccess: {2} "
                                         , nodeToMove.Path.ToString()
                                         , oldParent.AutoID.ToString(), _moveAccess);

                string newParentData1 = DalteRen.InterfaceTools.LogThis(oldParent, typeof(PackageData));

                _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_MOVENODE, logoldParent,
                                 Constants.DATATYPE_PACKAGE, oldParent.AutoID, newParentData, newParentData1);
            }

            if (nodeToMove.Parent != null)
            {
                string lognewParent = String.Format("Undo removing Package {0} to new parent (ID = {1}) \r\nWithAccess: {2}"
                                          , nodeToMove.Path.ToString()
                                          , nodeToMove.Parent.AutoID.ToString()
                                          , _moveAccess);
                string newParentData1 = DalteRen.InterfaceTools.LogThis(nodeToMove.Parent, typeof(PackageData));

                _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_MOVENODE, lognewParent,
                                Constants.DATATYPE_PACKAGE, nodeToMove.Parent.AutoID, oldParentData, newParentData1);
            }

            _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_MOVENODE, "Package move command",
                                 Constants.DATATYPE_PACKAGE, nodeToMove.AutoID,
                                 oldListData, newListData);
        }

        public string Header
        {
            get { return CommonStrings.Strings.Header_MovePackage; }
        }
        /// <summary>
        /// The same action constant that Execute and Undo use for their log entries.
        /// </summary>
        public short GetActionID()
        {
            return DalteRen.SharedConst.ACTION_MOVENODE;
        }
    }
}
