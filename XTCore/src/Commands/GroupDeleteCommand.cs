/*
 * Deletes a group in DeleteGroup, which GroupCreateCommand's Undo also calls, and creates it again
 * on Undo. Execute keeps a clone of the group with a copied member list, plus the IDs of the
 * packages the group was linked to. Undo inserts a new group from that clone and moves the new ID
 * into _groupID. It then sets the members and links the packages again. Both paths then reload the
 * affected packages that are loaded and refresh the employee cache.
 */
using System.Collections.Generic;
using System.Linq;
using System.Security;
using DalteRen;
using DalteRen.DataContracts;
using XTCore.Employees;
using XTModel;

namespace XTCore.Commands
{
    /// <summary>
    /// Undoable deletion of a group: its links to employees and packages go with it; Undo creates
    /// the group again (under a new ID) with the same members and packages.
    /// </summary>
    public class GroupDeleteCommand : ICommand
    {
        protected XTApplication _app;
        protected int _groupID;
        protected GroupData _deleted;
        /// <summary>
        /// Filled by Execute; Undo links these packages again and reloads them.
        /// </summary>
        protected List<int> _nodeIDs;

        public static GroupDeleteCommand Create(XTApplication app, int groupID)
        {
            return new GroupDeleteCommand(app, groupID);
        }

        public GroupDeleteCommand(XTApplication app, int groupID)
        {
            _app = app;
            _groupID = groupID;
        }

        /// <summary>
        /// Unlinks the group from its employees and packages and deletes it; returns the IDs of the
        /// packages it was linked to.
        /// </summary>
        internal static List<int> DeleteGroup(XTApplication app, int groupID)
        {
            Entities ent = XTDatabase.XTDatabase.GetContext();
            // Both link collections are loaded so that they can be cleared before the group is
            // deleted.
            GROUPS dbGroup = ent.GROUPS.Include("MITARBEI").Include("ARBPAK").FirstOrDefault(gr => gr.AUTOID == groupID);
            if (dbGroup == null)
            {
                throw new System.ApplicationException(CommonStrings.Strings.Error_DataNotFound + " GroupID: " + groupID);
            }
            // Read before the links are cleared below.
            List<int> nodeIDs = dbGroup.ARBPAK.Select(n => n.ARBEITSPAKETID).ToList();
            dbGroup.MITARBEI.Clear();
            dbGroup.ARBPAK.Clear();
            // Deleted in the same context ent that holds the cleared links.
            new Group(Group.GetGroup(groupID)).DeleteInDB(ent);
            RefreshNodes(app, nodeIDs);
            Employee.RefreshCache();
            return nodeIDs;
        }

        /// <summary>
        /// Reloads the groups and employees of the loaded packages among nodeIDs.
        /// </summary>
        internal static void RefreshNodes(XTApplication app, IEnumerable<int> nodeIDs)
        {
            // Packages the application has not loaded are skipped.
            foreach (int id in nodeIDs.Where(id => app.HasUserPackage(id)))
            {
                app.GetUserPackage(id).RefreshData();
            }
        }

        public void Execute()
        {
            if (!_app.Access.StaffColumns.HasDeleteAccess)
            {
                throw new SecurityException(CommonStrings.Strings.Error_Access);
            }
            // The clone is taken before deletion, so Undo has the name, data and members.
            _deleted = Group.GetGroup(_groupID).Clone();
            // Copied into a new list, or an empty one when null, so that Undo has a member list to
            // pass.
            _deleted.EmployeeIDs = _deleted.EmployeeIDs?.ToList() ?? new List<int>();
            _nodeIDs = DeleteGroup(_app, _groupID);
            _app.GetLog().AddLog(GetActionID(), "Delete group " + _deleted.Name, Constants.DATATYPE_GROUP, _groupID, InterfaceTools.LogThis(_deleted, typeof(GroupData)), string.Empty);
        }

        public void Undo()
        {
            if (!_app.Access.StaffColumns.HasDeleteAccess)
            {
                throw new SecurityException(CommonStrings.Strings.Error_Access);
            }
            Entities ent = XTDatabase.XTDatabase.GetContext();
            Group group = new Group(_deleted);
            group.InsertIntoDB(ent);
            // The new ID replaces _groupID, so a following Execute deletes the group that was
            // created again.
            _groupID = group.AutoID;
            Group.GetGroup(_groupID).SetEmployees(ent, _deleted.EmployeeIDs, _app, GetActionID());
            GROUPS dbGroup = ent.GROUPS.Find(_groupID);
            // Packages that no longer exist are not found by the query and are left out.
            ent.ARBPAK.Where(n => _nodeIDs.Contains(n.ARBEITSPAKETID)).ToList().ForEach(n => dbGroup.ARBPAK.Add(n));
            ent.SaveChanges();
            // The package links are saved before the packages reload their groups and employees.
            RefreshNodes(_app, _nodeIDs);
            Employee.RefreshCache();
            _app.GetLog().AddLog(GetActionID(), "Undo action: delete group " + _deleted.Name, Constants.DATATYPE_GROUP, _groupID, string.Empty, InterfaceTools.LogThis(Group.GetGroup(_groupID), typeof(GroupData)));
        }

        public string Header
        {
            get { return CommonStrings.Strings.Header_GroupDelete; }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_GROUPDELETE;
        }
    }
}
