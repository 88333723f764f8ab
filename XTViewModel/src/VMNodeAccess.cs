/*
 * Holds one package, its lists, and an editable collection of access entries, each wrapped in a
 * vmAccessEntity. Each wrapper keeps a snapshot AccessEntityData, and IsChanged compares the
 * current access flags against it. WasSaved replaces the snapshot after a save. An entry added for
 * an employee starts as new with read access and every flag changeable, and removing an entry only
 * drops it from the collection.
 */
using System.Collections.ObjectModel;
using System.Linq;
using DalteRen;
using DalteRen.DataContracts;

namespace XTViewModel
{
    public class VMNodeAccess
    {
        public PackageData Node { get; set; }
        public PackageLists ListData { get; set; }
        public ObservableCollection<vmAccessEntity> AccessList { get; set; }

        public VMNodeAccess(PackageData node, PackageLists listData, System.Collections.Generic.ICollection<AccessEntityData> accessList)
        {
            // Each incoming entry is wrapped in a new vmAccessEntity, so the collection holds the
            // wrappers rather than the passed objects.
            AccessList = new ObservableCollection<vmAccessEntity>(accessList.Select(le => new vmAccessEntity(le)));
            Node = node;
            ListData = listData;
        }
        public void AddEmployee(EmployeeData emp)
        {
            var entry = new vmAccessEntity();
            entry.UserID = emp.AutoID;
            // The wrapper is always built, but it is added only when no entry already has that
            // employee's AutoID as UserID, so adding the same employee twice leaves one entry.
            if (AccessList.Any(e => e.UserID == emp.AutoID) == false)
            {
                AccessList.Add(entry);
            }
        }

        public void RemoveEntry(vmAccessEntity entry)
        {
            // This removes only from the collection and does not check CanRemove. Removing an
            // entry that is not present leaves the collection unchanged.
            AccessList.Remove(entry);
        }


        public class vmAccessEntity : AccessEntityData
        {
            /// <summary>
            /// Snapshot used by IsChanged. It is filled from the incoming data by the data
            /// constructor and left as a fresh AccessEntityData for new entries.
            /// </summary>
            protected AccessEntityData _original;
            public vmAccessEntity(AccessEntityData data)
            {
                _original = new AccessEntityData();
                InterfaceTools.CloneForType(data, _original);
                InterfaceTools.CloneForType(data, this);
                IsNew = false;
            }
            public vmAccessEntity()
            {
                _original = new AccessEntityData();
                HasReadAccess = true;
                IsNew = true;
                IsReadChangeable = IsTreeChangeable = IsLocalAdminChangeable = IsFullChangeable = IsEditChangeable = IsDeleteChangeable = IsAddSessionChangeable = IsAddChangeable = true;
            }
            public string UserText
            {
                get
                {
                    // Returns "<NoAccess>" when no employee in the shared list has this UserID.
                    // SingleOrDefault throws if two employees share that ID.
                    var emp = VMTools.Default.EmployeeList.SingleOrDefault(em => em.Employee.AutoID == UserID);
                    if (emp != null)
                    {
                        return emp.Employee.DisplayName;
                    }
                    else
                    {
                        return "<NoAccess>";
                    }
                }
            }
            /// <summary>
            /// Compares eight Has flags with the snapshot, and DeleteAccess is not among them. For
            /// example, clearing an entry that had only read access flips HasReadAccess from true
            /// to false, so this becomes true.
            /// </summary>
            public bool IsChanged
            {
                get
                {
                    return this.HasAddAccess != _original.HasAddAccess ||
                           this.HasAddSessionAccess != _original.HasAddSessionAccess ||
                           this.HasDeleteAccess != _original.HasDeleteAccess ||
                           this.HasEditAccess != _original.HasEditAccess ||
                           this.HasFullAccess != _original.HasFullAccess ||
                           this.HasLocalAdminAccess != _original.HasLocalAdminAccess ||
                           this.HasReadAccess != _original.HasReadAccess ||
                           this.HasTreeAccess != _original.HasTreeAccess;
                }
            }
            public bool IsNew { get; set; }
            /// <summary>
            /// True only when all eight Is...Changeable flags are true, so one locked flag blocks
            /// removal. Entries created with the parameterless constructor start with every flag
            /// true.
            /// </summary>
            public bool CanRemove
            {
                get
                {
                    return IsAddChangeable &&
                    IsAddSessionChangeable &&
                    IsDeleteChangeable &&
                    IsEditChangeable &&
                    IsFullChangeable &&
                    IsLocalAdminChangeable &&
                    IsReadChangeable &&
                    IsTreeChangeable;
                }
            }

            /// <summary>
            /// Turns off all eight access flags and sets DeleteAccess to true.
            /// </summary>
            public void ClearAccess()
            {
                HasReadAccess = HasTreeAccess = HasLocalAdminAccess = HasFullAccess = HasEditAccess = HasDeleteAccess = HasAddSessionAccess = HasAddAccess = false;
                DeleteAccess = true;
            }

            /// <summary>
            /// Copies the current values into the snapshot, so IsChanged reads false until the next
            /// flag change.
            /// </summary>
            public void WasSaved()
            {
                InterfaceTools.CloneForType(this, _original);
            }
        }
    }
}
