/*
 * Group objects are held in a process-wide dictionary keyed by AUTOID, filled from the GROUPS
 * table together with each group's member IDs, and rebuilt on read once it is older than ten
 * minutes. GetGroup and GetGroups read through LoadCache under a shared lock. UpdateInDB and
 * InsertIntoDB save a row and then replace that one cache entry through ReloadGroup, while
 * DeleteInDB ages the cache so the next read rebuilds it. Member employees load lazily per
 * instance from the MITARBEI relation, and SetEmployees brings that relation into line with a
 * requested ID set and logs before and after values.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.IO;
using System.Linq;
using XTBaseData;
using XTDatabase;
using DalteRen.DataContracts;
using XTModel;

namespace XTCore.Employees
{
    public class Group : GroupData
    {
        /// <summary>
        /// Null means not loaded yet. The Employees property and GetEmployees load it on first use,
        /// and RefreshEmployees sets it back to null.
        /// </summary>
        private List<Employee> _employees;
        public List<Employee> Employees
        {
            get
            {
                if (_employees == null)
                {
                    LoadEmployees();
                }
                return _employees;
            }
        }

        /// <summary>
        /// groupsCache is shared by all instances. cacheTime starts at type initialisation, but the
        /// null check still forces the first load.
        /// </summary>
        protected static Dictionary<int, Group> groupsCache = null;
        private static DateTime cacheTime = DateTime.UtcNow;
        /// <summary>
        /// Serialises LoadCache, ReloadGroup and RefreshCache so they cannot interleave on
        /// groupsCache.
        /// </summary>
        private static object cacheLock = new object();

        public Group(GROUPS data, IEnumerable<int> empIDs)
        {
            SetDataFromDB(data);
            EmployeeIDs = empIDs;
        }
        public Group()
        {
            // -1 marks a group that is not in the database yet; InsertIntoDB overwrites it with
            // the generated key.
            AutoID = -1;
        }

        public Group(GroupData baseObj)
        {
            AssignBaseValues(baseObj);
        }

        protected static Dictionary<int, Group> LoadCache()
        {
            lock (cacheLock)
            {
                // Entries older than ten minutes are rebuilt from the database; the new dictionary
                // replaces the old one only once it is full.
                if (groupsCache == null || cacheTime + new TimeSpan(0, 10, 0) < DateTime.UtcNow)
                {
                    Entities context = XTDatabase.XTDatabase.GetContext();
                    var grs = from gr in context.GROUPS
                              select new
                              {
                                  dataObj = gr,
                                  EmpIDs = from em in gr.MITARBEI
                                           select em.MITARBEITERID
                              };
                    // Runs the query once, so the dictionary can be sized from the row count
                    // before it is filled.
                    var grsList = grs.ToList();
                    var cache = new Dictionary<int, Group>(grsList.Count);
                    foreach(var g in grsList)
                    {
                        cache.Add(g.dataObj.AUTOID, new Group(g.dataObj,g.EmpIDs));
                    }
                    groupsCache = cache;
                    cacheTime = DateTime.UtcNow;
                }
                return groupsCache;
            }
        }

        public static void ReloadGroup(int groupID, Entities context)
        {
            lock (cacheLock)
            {
                // With no cache there is nothing to patch, and the next LoadCache reads the fresh
                // row anyway.
                if (groupsCache != null)
                {
                    // Include fetches the MITARBEI members in the same query, so their IDs are
                    // available for the new Group.
                    var grp = context.GROUPS.Include("MITARBEI").FirstOrDefault(gr => gr.AUTOID == groupID);
                    if (grp == null)
                        throw new InvalidDataException("Group with ID " + groupID + " cannot be found in database!");
                    // The indexer adds or overwrites, so this handles a freshly inserted group as
                    // well as an updated one. cacheTime is left unchanged.
                    groupsCache[groupID] = new Group(grp, grp.MITARBEI.Select(em => em.MITARBEITERID));
                }
            }
        }

        public static Group GetGroup(int groupID)
        {
            Group gr;
            // The dictionary indexer throws KeyNotFoundException for an unknown ID; it does not
            // return null.
            gr = LoadCache()[groupID];
            return gr;
        }

        public static ICollection<Group> GetGroups()
        {
            // This hands back the value collection of the dictionary current at this moment; a
            // later LoadCache or RefreshCache replaces that dictionary, not its contents.
            return LoadCache().Values;
        }

        public static void RefreshCache()
        {
            lock (cacheLock)
            {
                // The null check in LoadCache then forces a rebuild on the next read, whatever
                // cacheTime says.
                groupsCache = null;
            }
        }

        private void SetDataFromDB(GROUPS data)
        {
            AutoID = data.AUTOID;
            Name = data.NAME;
            Description = data.DESCRIPTION;
            Memo = data.MEMO;
        }

        private void InternalDBUpdate(GROUPS data)
        {
            data.NAME = Name;
            data.DESCRIPTION = Description;
            data.MEMO = Memo;
        }

        public void UpdateInDB(Entities context=null)
        {
            if (context == null)
            {
                context = XTDatabase.XTDatabase.GetContext();
            }
            var grp = context.GROUPS.FirstOrDefault(gr => gr.AUTOID == AutoID);
            if (grp == null)
            {
                // A Group that was never inserted still has AutoID -1, so it ends up here.
                throw new ApplicationException(CommonStrings.Strings.Error_DataNotFound + " GroupID: " + AutoID);
            }
            InternalDBUpdate(grp);
            context.SaveChanges();
            // Reuses the same context, so the reloaded entry reflects the changes just saved.
            ReloadGroup(AutoID, context);
        }

        public void InsertIntoDB(Entities context=null)
        {
            if (context == null)
            {
                context = XTDatabase.XTDatabase.GetContext();
            }
            var grp = new GROUPS();
            InternalDBUpdate(grp);
            context.GROUPS.Add(grp);
            context.SaveChanges();
            // SaveChanges has filled in the database-generated key on grp, and the cache entry is
            // stored under that key.
            AutoID = grp.AUTOID;
            ReloadGroup(AutoID, context);
        }

        public void DeleteInDB(Entities context=null)
        {
            if(context==null)
            {
                context = XTDatabase.XTDatabase.GetContext();
            }
            var grp = GetDBObj(context);
            context.GROUPS.Remove(grp);
            context.SaveChanges();
            // MinValue makes the ten-minute age check true, so the next LoadCache rebuilds and the
            // deleted group drops out.
            cacheTime = DateTime.MinValue;
        }

        private GROUPS GetDBObj(Entities context)
        {
            // Find looks among the entities the context already tracks before it queries by
            // primary key.
            return context.GROUPS.Find(AutoID);
        }

        public void AssignBaseValues(GroupData baseObj)
        {
            // Copies each instance field that reflection reports for GroupData, public and
            // non-public, from baseObj. Fields declared in Group itself, such as _employees, are
            // untouched.
            foreach (var field in (typeof(GroupData)).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
            {
                field.SetValue(this, field.GetValue(baseObj));
            }
        }

        private void LoadEmployees()
        {
            Entities context = XTDatabase.XTDatabase.GetContext();
            LoadEmployees(context);
        }

        public IEnumerable<DalteRen.DataContracts.EmployeeData> GetEmployees()
        {
            Entities context = XTDatabase.XTDatabase.GetContext();
            return GetEmployees(context);
        }

        public IEnumerable<DalteRen.DataContracts.EmployeeData> GetEmployees(Entities context)
        {
            if (_employees == null)
            {
                LoadEmployees(context);
            }
            List<DalteRen.DataContracts.EmployeeData> employees = new List<DalteRen.DataContracts.EmployeeData>();
            // Callers get clones in a new list, not the Employee objects held in _employees.
            employees.AddRange(from em in Employees select ((DalteRen.DataContracts.EmployeeData)em).Clone());
            return employees;
        }

        internal void SetEmployees(Entities context, IEnumerable<int> empIDs, XTApplication app, short actionId)
        {
            // Snapshot taken before the change, for the log entry written at the end.
            string origValues = DalteRen.InterfaceTools.LogThis(this, typeof(GroupData));
            var dataGroup = context.GROUPS.Include("MITARBEI").FirstOrDefault(gr => gr.AUTOID == AutoID);

            // Requested IDs with no MITARBEI row are dropped here without error.
            var data = from mi in context.MITARBEI
                       where empIDs.Contains(mi.MITARBEITERID)
                       select mi;

            var dataIDs = data.Select(mi => mi.MITARBEITERID).ToList();
            // Example: the group holds {1,2,3} and {2,3,4} is requested, all existing. idsToAdd is
            // {4} and idsToRemove is {1}.
            var idsToAdd = dataIDs.Except(dataGroup.MITARBEI.Select(mi => mi.MITARBEITERID)).ToList();
            var idsToRemove = dataGroup.MITARBEI.Select(mi => mi.MITARBEITERID).ToList().Except(dataIDs).ToList();
            data.Where(mi => idsToAdd.Contains(mi.MITARBEITERID)).ToList().ForEach(mi => dataGroup.MITARBEI.Add(mi));
            // ToList copies the matches first, so the collection is not modified while it is being
            // enumerated.
            dataGroup.MITARBEI.Where(mi=> idsToRemove.Contains(mi.MITARBEITERID)).ToList().ForEach(mi => dataGroup.MITARBEI.Remove(mi));
            context.SaveChanges();
            // Reloads so that _employees and EmployeeIDs match the saved relation before the
            // after-snapshot is taken.
            LoadEmployees(context);
            string newValues = DalteRen.InterfaceTools.LogThis(this, typeof(GroupData));
            app.GetLog().AddLog(actionId, "Set employee in group ", Constants.DATATYPE_GROUP, AutoID, origValues, newValues);
        }

        internal void LoadEmployees(Entities context)
        {
            _employees = new List<Employee>();
         // FirstOrDefault yields null when no GROUPS row has this AutoID. The code below then
         // leaves the list empty and sets EmployeeIDs to null.
         IEnumerable<int> empIds = context.GROUPS.Where(gr => gr.AUTOID == AutoID).Select(gr => (from mi in gr.MITARBEI select mi.MITARBEITERID)).FirstOrDefault();
            List<int> empIdList;
            if (empIds!=null)
            {
                empIdList = empIds.ToList();
            }
            else
            {
                empIdList = null;
            }
            // One Employee.GetEmployee call per member ID, in the order the query returned them.
            _employees.AddRange(empIdList?.Select(empID => Employee.GetEmployee(empID)) ?? Enumerable.Empty<Employee>());
          
            EmployeeIDs = empIdList;
        }

        public void RefreshEmployees()
        {
            // Only this instance's list is cleared; the next access reloads it, and the cached
            // EmployeeIDs stay as they are.
            _employees = null;
        }
    }
}
