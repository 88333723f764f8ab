/*
 * Implements an undoable delete of a package together with its whole subtree. Before deleting,
 * Execute walks the subtree and stores each node's PackageLists snapshot under its AutoID. It also
 * records the parent's ID, or -1 for a root, and then calls ConNode.Delete. Undo first checks the
 * parent's structure timestamp. It then rebuilds the tree top-down from the snapshots inside one
 * read-committed transaction, recalculates the parent's hours and progress, and logs the restore.
 * A restored root instead triggers a refresh of the project list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using XTDatabase;
using XTCore;
using XTModel;
using System.Data.Entity.Core.Objects;
using System.Data.Entity;
using XTCore.ConClasses;
using XTCore.Employees;
using CommonStrings;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;

namespace XTCore.Commands
{
    public class PackageDeleteCommand : ICommand
    {
        public static PackageDeleteCommand Create(int packageID, XTApplication app)
        {
            return new PackageDeleteCommand(packageID, app);
        }

        protected int _packageID;
        protected XTApplication _app;
        protected UserPackage _packageToDelete;
        /// <summary>
        /// Keyed by original AutoID. It holds the deleted package and every descendant, and Undo
        /// reads it to rebuild the tree.
        /// </summary>
        Dictionary<int, PackageLists> _deletedPackages = new Dictionary<int, PackageLists>();
        /// <summary>
        /// -1 marks a deleted root package. Undo uses it to skip the parent check and recalculation
        /// and to refresh projects instead.
        /// </summary>
        protected int _parentID;

        
        public PackageDeleteCommand(int packageID, XTApplication app)
        {
            _packageID = packageID;
            _app = app;
            
        }

        /// <summary>
        /// Pre-order recursion. SetPathIds runs before GetListData so each snapshot carries the
        /// PathIDs that RestorePackagesForParent matches on. Dictionary.Add throws if an AutoID
        /// occurs twice.
        /// </summary>
        void CollectDeletedPackages(UserPackage node, Dictionary<int, PackageLists> packageStore)
        {
            node.SetPathIds();
            PackageLists listData = node.GetListData(false);
            packageStore.Add(node.AutoID, listData);
            foreach (UserPackage child in node.Childs)
            {
                CollectDeletedPackages(child, packageStore);
            }
        }

        /// <summary>
        /// Finds stored nodes whose original parent was parentID, restores each one, then recurses
        /// with that node's old AutoID as parentID and the rebuilt node as parentNode. Old IDs are
        /// used because the stored PathIDs contain the original IDs.
        /// </summary>
        PackageLists RestorePackagesForParent(Entities context, UserPackage parentNode, int parentID, Dictionary<int, PackageLists> packageStore)
        {
            IEnumerable<PackageLists> nodesToRestore;
            if (parentNode == null)
            {
                // A null parent means the deleted package was a root, whose PathIDs hold only its
                // own ID.
                nodesToRestore = from listData in packageStore.Values where listData.Node.PathIDs.Count == 1 select listData;
            }
            else
            {
                // The second-to-last path ID is the direct parent. For example, PathIDs [3, 8, 12]
                // reversed gives [12, 8, 3], and Skip(1) yields 8, so this node goes under the
                // node that was 8.
                nodesToRestore = from listData in packageStore.Values where listData.Node.PathIDs.Reverse().Skip(1).FirstOrDefault() == parentID select listData;
            }

            foreach(var listData in nodesToRestore)
            {
                var deleteID = listData.Node.AutoID;
                var newNodeIfItExists=RestoreDeletedPackage(context, parentNode, listData);
                RestorePackagesForParent(context, newNodeIfItExists, deleteID, packageStore);
            }
            // The deferred query is evaluated again here. Because the store is unchanged, it
            // yields the first top-level match, which Undo treats as the deleted package.
            return nodesToRestore.FirstOrDefault();
        }

        /// <summary>
        /// Rebuilds one node from its snapshot and attaches it to parentNode. It returns the new
        /// node so its children can be restored beneath it.
        /// </summary>
        UserPackage RestoreDeletedPackage(Entities context, UserPackage parentNode, PackageLists data)
        {
            UserPackage childNode = new UserPackage(_app);

            // The node did not exist before the restore, so the log's old value is empty.
            string oldValueString = string.Empty;

            childNode.AssignBaseValues(data.Node);
            childNode.Parent = parentNode;
            // Assignments are emptied here and set from the snapshot's IDs only after InsertIntoDB
            // and SaveChanges have run.
            childNode.SetEmployees(Enumerable.Empty<XTCore.Employees.Employee>());
            childNode.SetGroups(Enumerable.Empty<XTCore.Employees.Group>());
            childNode.AssignListData(data);

            childNode.InsertIntoDB(context);
            childNode.SaveChanges(context, false, false);
            childNode.SetNodeGroupsEmployees(context, data.Groups.Select(gr => gr.AutoID), data.Employees.Select(em => em.AutoID), false, false);
            string newValueString = InterfaceTools.LogThis(childNode.GetListData(false), typeof(PackageLists));
            _app.GetLog().AddLog(SharedConst.ACTION_DELETENODE, "Restore node at path: " + childNode.Path.ToString(),
                Constants.DATATYPE_PACKAGE, childNode.AutoID, oldValueString, newValueString);

            //after node is inserted, which means it has been copied as it originally is, reinsert it into parent if available
            parentNode?.AddChild(childNode);

            return childNode;
        }

        public void Execute()
        {
            //do a little magic before delete to save the data for adding undo later. We'll only store the minimum data for undo:
            //autoid, parentID for reinsert

            _packageToDelete = _app.GetUserPackage(_packageID);
            // Snapshot taken before Delete, while the package data is still loaded.
            string oldValueString = InterfaceTools.LogThis(_packageToDelete.GetListData(false), typeof(PackageLists));

            CollectDeletedPackages(_packageToDelete, _deletedPackages);
            ConNode deleteNode = new ConNode(_packageToDelete);
            // Captured before Delete so Undo knows where to reinsert the package.
            _parentID = _packageToDelete.IsRoot ? -1 : _packageToDelete.Parent.AutoID;
            deleteNode.Delete();

            // The path and AutoID come from the in-memory object, which remains usable after the
            // delete.
            _app.GetLog().AddLog(SharedConst.ACTION_DELETENODE, "Delete Package " + _packageToDelete.Path.ToString(), Constants.DATATYPE_PACKAGE, _packageToDelete.AutoID, oldValueString, null);


        }

        public void Undo()
        {
            UserPackage parentNode = null;
            if (_parentID != -1)
            {
                parentNode = _app.GetUserPackage(_parentID);
                TimeStampResult checkResult = parentNode.CheckStrucTimeStamp();
                // Undo proceeds only when the result is exactly CanSave or exactly
                // StructureChanged|DataChanged combined. Any other value, such as StructureChanged
                // alone, aborts before any database work.
                if (checkResult != (TimeStampResult.StructureChanged|TimeStampResult.DataChanged)
                    && checkResult != TimeStampResult.CanSave)
                {
                    throw new ApplicationException(Strings.Error_StructureChange);
                }
            }

            //re-insert package
            Entities ctx = XTDatabase.XTDatabase.GetContext();
            try
            {
                {
                    using (DbContextTransaction transaction = ctx.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                    {

                        PackageLists deletePackage = RestorePackagesForParent(ctx, parentNode, _parentID, _deletedPackages);
                        if (_parentID != -1)
                        {
                            // The parent gained a restored subtree, so it is refreshed and its
                            // hours and progress are recalculated before saving.
                            parentNode.RefreshAll(ctx);
                            parentNode.CalculateHours(false, ctx);
                            parentNode.CalculateProgress(ctx);
                            parentNode.SaveData(ctx,true, false);
                        }

                        ctx.SaveChanges();
                        transaction.Commit();

                        string oldValueString = string.Empty;
                        //childnode is restored with autoID,...
                        string newValueString = InterfaceTools.LogThis(deletePackage.Node, typeof(PackageData));
                        string actionDesc = string.Format("Undid Delete Package. Package Data: {0}\r\n",
                            InterfaceTools.LogThis(deletePackage.Node, typeof(PackageData)));
                        _app.GetLog().AddLog(SharedConst.ACTION_DELETENODE, "Undo action: Delete package",
                            Constants.DATATYPE_PACKAGE, deletePackage.Node.AutoID, oldValueString, newValueString);

                        // With no parent to recalculate, the project list is reloaded instead.
                        if (_parentID == -1)
                        {//project does not have a parent to calculate all this...
                            _app.RefreshProjects(false);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Logged with ID 0 because the restored package's ID may not be known when the
                // failure happens.
                _app.GetLog().AddLog(SharedConst.ACTION_DELETENODE, "Exception undoing Delete package: " + ex.ToString(), Constants.DATATYPE_PACKAGE, 0, "", "");
                throw;
            }
        }



        public string Header
        {
            get { return CommonStrings.Strings.Header_DeleteNode; }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_DELETENODE;
        }
    }

}
