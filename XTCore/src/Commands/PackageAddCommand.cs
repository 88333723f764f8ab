/*
 * Creates a package, or a project, after checking add rights and rejecting a caption that a
 * sibling already has. It builds a UserPackage with no employees and no groups plus the given list
 * data, removes nulls from the text fields and validates it. One transaction inserts it, saves the
 * lists, sets groups and employees, and updates the parent's children, hours, progress and
 * structure stamp. Only after the commit is the package put into the application's store (and the
 * project list) and its ID placed in NewPackageID, which Undo uses to delete it through ConNode.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using System.Security;
using DalteRen;
using DalteRen.DataContracts;
using XTCore.ConClasses;
using XTModel;

namespace XTCore.Commands
{
    /// <summary>
    /// Undoable creation of a package below parentID, or of a project when parentID is -1, with
    /// its lists (customer, wages, employees, groups); Undo deletes the new package.
    /// </summary>
    public class PackageAddCommand : ICommand
    {
        protected XTApplication _app;
        /// <summary>
        /// -1 stands for a new project without parent.
        /// </summary>
        protected int _parentID;
        protected PackageData _newPackage;
        protected PackageLists _newLists;
        /// <summary>
        /// Database ID of the new package, valid only after Execute has succeeded.
        /// </summary>
        public int NewPackageID = -1;

        public static PackageAddCommand Create(XTApplication app, int parentID, PackageData newPackage, PackageLists newLists)
        {
            return new PackageAddCommand(app, parentID, newPackage, newLists);
        }

        public PackageAddCommand(XTApplication app, int parentID, PackageData newPackage, PackageLists newLists)
        {
            _app = app;
            _parentID = parentID;
            _newPackage = newPackage;
            _newLists = newLists;
        }

        public void Execute()
        {
            UserPackage parent = _parentID == -1 ? null : _app.GetUserPackage(_parentID);
            // A project is checked against the package column rights, a sub-package against its
            // parent's rights.
            if (parent == null ? !_app.Access.PackageColumns.HasAddAccess : !parent.AccDescriptor.HasAddAccess())
            {
                throw new SecurityException(CommonStrings.Strings.Error_Access);
            }
            // Captions are unique among siblings (among all projects for a project), ignoring case.
            if ((parent == null ? _app.GetProjects() : parent.Childs).Any(si => si.Caption.ToLowerInvariant() == _newPackage.Caption.ToLowerInvariant()))
            {
                // For example, "Design" is rejected when a sibling is named "DESIGN".
                throw new ApplicationException(string.Format(CommonStrings.Strings.Error_DuplicateValue, _newPackage.Caption));
            }

            // The package starts with empty employee and group lists; the requested ones are
            // written inside the transaction by SetNodeGroupsEmployees.
            UserPackage package = new UserPackage(_app);
            package.AssignBaseValues(_newPackage);
            package.Parent = parent;
            package.SetEmployees(Enumerable.Empty<Employees.Employee>());
            package.SetGroups(Enumerable.Empty<Employees.Group>());
            package.AssignListData(_newLists);
            package.Memo = InterfaceTools.RemoveNullFromString(package.Memo);
            package.Description = InterfaceTools.RemoveNullFromString(package.Description);
            package.Caption = InterfaceTools.RemoveNullFromString(package.Caption);

            ICollection<ValidationResult> valRes;
            // Validation happens before the context or any transaction is opened.
            if (!package.TryValidate(out valRes))
            {
                throw new ValidationException(InterfaceTools.GetValidationText(valRes, typeof(PackageData)));
            }

            Entities ent = XTDatabase.XTDatabase.GetContext();
            // A failure is logged with the parent ID and rethrown, so nothing after the catch
            // runs: the package is not added to the store and NewPackageID stays -1.
            try
            {
                using (var transaction = ent.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    package.InsertIntoDB(ent);
                    // InsertIntoDB writes the default wage; the given wages replace it on saving.
                    package.AssignListData(_newLists);
                    package.SaveChanges(ent);
                    package.SetNodeGroupsEmployees(ent, _newLists.Groups.Select(gr => gr.AutoID), _newLists.Employees.Select(em => em.AutoID), false, false);
                    package.SetStrucTimeStamp(ent, false);
                    // With the new child in its list, the parent's hours, progress and stamp are
                    // recalculated and saved in the same transaction.
                    if (parent != null)
                    {
                        parent.AddChild(package);
                        parent.CalculateHours(false, ent);
                        parent.CalculateProgress(ent);
                        parent.SetStrucTimeStamp(ent, false);
                        parent.SaveData(ent, false, false);
                    }
                    ent.SaveChanges();
                    transaction.Commit();
                }
            }
            catch (Exception ex)
            {
                _app.GetLog().AddLog(GetActionID(), "Exception adding package: " + ex.ToString(), Constants.DATATYPE_PACKAGE, _parentID, "", "");
                // A bare throw keeps the original stack trace.
                throw;
            }

            // Read after the commit, once the insert has given the package its ID.
            NewPackageID = package.AutoID;
            package.SetPathIds();
            _app.AddToPackageStore(package);
            if (parent == null)
            {
                _app.AddToProjects(package);
            }

            string newData = InterfaceTools.LogThis(package.GetListData(false), typeof(PackageLists));
            // Logged as a project or package creation, while GetActionID keeps the package action.
            _app.GetLog().AddLog(parent == null ? SharedConst.ACTION_CREATEPROJECT : SharedConst.ACTION_CREATEPACKAGE, "Add Package " + package.Path.ToString(),
                parent == null ? Constants.DATATYPE_PROJECT : Constants.DATATYPE_PACKAGE, NewPackageID, string.Empty, newData);
        }

        public void Undo()
        {
            UserPackage package = _app.GetUserPackage(NewPackageID);
            string oldData = InterfaceTools.LogThis(package.GetListData(false), typeof(PackageLists));
            // The path for the log below is taken from the object in memory after the deletion.
            new ConNode(package).Delete();
            _app.GetLog().AddLog(GetActionID(), "Undo action: add package " + package.Path.ToString(), Constants.DATATYPE_PACKAGE, NewPackageID, oldData, string.Empty);
        }

        public string Header
        {
            get { return CommonStrings.Strings.Header_PackageAdd; }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_CREATEPACKAGE;
        }
    }
}
