/*
 * Creates a staff member within one read-committed transaction and removes it within another.
 * Execute checks add access and rejects a login already stored as a MITARBEI name. It copies the
 * entered data into an Employee, runs annotation validation and ValidateForInsert, inserts the
 * employee, then each wage and each group membership, and commits. A failure anywhere in the
 * transaction is logged and rethrown. The success log and the cache refreshes come only after the
 * transaction block. Undo acts only when Execute has assigned the entered employee.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.Entity;

using DalteRen;
using DalteRen.Shared;
using DalteRen.Enums;
using DalteRen.DataContracts;
using XTModel;
using XTCore.Employees;

namespace XTCore.Commands
{
   /// <summary>
   /// Undoable creation of a staff member with their wage rates and groups; Undo deletes the
   /// wages, the group memberships and then the employee.
   /// </summary>
   public class EmployeeAddCommand : ICommand
   {
      /// <summary>
      /// The data as passed in; Execute copies it into _enteredEmployee and reads its GroupIDs.
      /// </summary>
      protected EmployeeData _employee;
      /// <summary>
      /// Assigned by Execute before validation; Undo uses it to find and delete the database row.
      /// </summary>
      protected Employees.Employee _enteredEmployee;
      protected XTApplication _app;
      protected WageList _wages;
      /// <summary>
      /// AutoID of the inserted employee, which the wage and group steps use to link to it.
      /// </summary>
      public int NewID;

      public static EmployeeAddCommand Create(XTApplication app, EmployeeData employeeToAdd, ICollection<WageData> wages)
      {
         return new EmployeeAddCommand(app, employeeToAdd, wages);
      }

      public EmployeeAddCommand(XTApplication app, EmployeeData employeeToAdd, ICollection<WageData> wages)
      {
         _employee = employeeToAdd;
         _app = app;
         // The incoming wage collection is wrapped in a WageList once, at construction.
         _wages = new WageList(wages);
      }

      public void Execute()
      {

         if (!_app.Access.StaffColumns.HasAddAccess)
         {
            throw new System.Security.SecurityException(CommonStrings.Strings.Error_Access);
         }
         Entities ent = XTDatabase.XTDatabase.GetContext();
         try
         {
            using (var transaction = ent.Database.BeginTransaction(IsolationLevel.ReadCommitted))
            {

               // The duplicate check runs inside the transaction against the NAME column. Any
               // match at all aborts with Error_DuplicateLogin before anything is inserted.
               int count = ent.MITARBEI.Where(mit => mit.NAME == _employee.Login).Select(mit => mit.NAME).Count();
               if (count > 0)
               {
                  throw new ApplicationException(CommonStrings.Strings.Error_DuplicateLogin);
               }

               _enteredEmployee = new Employees.Employee();
               _enteredEmployee.AssignBaseValues(_employee);

               ICollection<System.ComponentModel.DataAnnotations.ValidationResult> valRes = new List<System.ComponentModel.DataAnnotations.ValidationResult>();
               // validateAllProperties is true, so every property attribute is checked, not only
               // Required ones. The message is built from all collected results.
               if (!System.ComponentModel.DataAnnotations.Validator.TryValidateObject(_enteredEmployee, new System.ComponentModel.DataAnnotations.ValidationContext(_enteredEmployee), valRes, true))
               {
                  throw new System.ComponentModel.DataAnnotations.ValidationException(InterfaceTools.GetValidationText(valRes, typeof(EmployeeData)));
               }

               _enteredEmployee.ValidateForInsert();

               _enteredEmployee.InsertIntoDB(ent);
               // NewID must be read after InsertIntoDB, because the wage and group steps below
               // depend on it.
               NewID = _enteredEmployee.AutoID;

               foreach (WageData wd in _wages)
               {
                  PackageWage pw = new PackageWage(wd);
                  // Each wage is linked to the new employee by NewID as an employee wage; -1 is
                  // passed for the other two arguments.
                  pw.InsertIntoDB(ent,-1, NewID, (int)TableID.EMPLOYEE, -1);
               }

               // The new employee joins its groups, as EmployeeEditCommand adds them.
               foreach (int groupID in _employee.GroupIDs)
               {
                  var group = Employees.Group.GetGroup(groupID);
                  // The group's current member IDs plus NewID are passed as the complete member
                  // list, so existing members stay in the group.
                  group.SetEmployees(ent, group.Employees.Select(em => em.AutoID).Concat(new[] { NewID }).ToList(), _app, SharedConst.ACTION_GROUPSETEMPLOYEES);
               }
               // Pending changes are flushed before Commit so that they are part of the
               // transaction.
               ent.SaveChanges();

               transaction.Commit();
            }
         }
         catch (Exception ex)
         {
            // The entry is keyed with 0, not NewID, and the original exception is rethrown
            // unchanged.
            _app.GetLog().AddLog(SharedConst.ACTION_EMPLOYEEADD, "Exception adding employee: " + ex.ToString(), Constants.DATATYPE_EMPLOYEE, 0, "", "");
            throw;
         }

         string oldData = string.Empty;
         // The new data is the employee's lists, serialized as EmployeeLists.
         string newData = InterfaceTools.LogThis(_enteredEmployee.GetEmployeeLists(), typeof(EmployeeLists));
         string descr = string.Format("Created new Employee: {0}\r\n", InterfaceTools.LogThis(_enteredEmployee));
         _app.GetLog().AddLog(SharedConst.ACTION_EMPLOYEEADD, descr, Constants.DATATYPE_EMPLOYEE, _enteredEmployee.AutoID, oldData, newData);
         // The caches are refreshed only after commit so they never list an employee that was
         // rolled back.
         Employees.Employee.RefreshCache();
         Employees.Group.RefreshCache();
      }

      public void Undo()
      {
         // Undo requires the same add access as Execute.
         if (!_app.Access.StaffColumns.HasAddAccess)
         {
            throw new System.Security.SecurityException(CommonStrings.Strings.Error_Access);
         }
         
         if (_enteredEmployee != null)
         {
            string oldData = InterfaceTools.LogThis(_enteredEmployee.GetEmployeeLists(), typeof(EmployeeLists));
            string descr = string.Format("Undo action: add new employee: {0}\r\n", InterfaceTools.LogThis(_enteredEmployee));
            string newData = string.Empty;
            // The undo is logged before the deletion is attempted, so this entry is written even
            // if the deletion fails.
            _app.GetLog().AddLog(SharedConst.ACTION_EMPLOYEEADD, descr, Constants.DATATYPE_EMPLOYEE, _enteredEmployee.AutoID, oldData, newData);
            Entities ent = XTDatabase.XTDatabase.GetContext();
            try
            {
               using (var transaction = ent.Database.BeginTransaction(IsolationLevel.ReadCommitted))
               {
                  MITARBEI emp = _enteredEmployee.GetDBObj(ent);
                  ent.Entry(emp).Collection(d => d.SAETZE).Load();
                  // ToList copies the wage collection first, so removing rows does not change the
                  // sequence being looped over.
                  foreach (SAETZE sa in emp.SAETZE.ToList())
                  {
                     ent.SAETZE.Remove(sa);
                  }
                  // The group memberships stored by Execute go as well.
                  ent.Entry(emp).Collection(d => d.GROUPS).Load();
                  emp.GROUPS.Clear();
                  _enteredEmployee.DeleteInDB(ent);
                  transaction.Commit();
               }
            }
            catch (Exception ex)
            {
               // The failure is logged under the edit-employee action with the employee's AutoID,
               // then rethrown.
               _app.GetLog().AddLog(SharedConst.ACTION_EDITEMPLOYEE, "Exception unadding employee: " + ex.ToString(), Constants.DATATYPE_EMPLOYEE, _enteredEmployee.AutoID, "", "");
               throw;
            }

            Employees.Employee.RefreshCache();
            Employees.Group.RefreshCache();
         }
      }

      public string Header
      {
         get 
         {
            return CommonStrings.Strings.Header_EmployeeAdd;
         }
      }


      public short GetActionID()
      {
         return SharedConst.ACTION_EMPLOYEEADD;
      }
   }
}
