/*
 * Saves an edited package node and can undo the edit. The constructor looks up the live
 * UserPackage, clones its path as a pre-edit reference and records employee and group IDs across
 * the subtree. It also prepares a PackageSetStateCommand when the node state differs. Execute
 * checks the timestamp, edit access, parent debit limits and caption uniqueness, then applies and
 * validates the new values. In one transaction it passes progress, bill type and responsible
 * person down to descendants as needed, sets groups and employees, and saves; the state command
 * runs after commit. Undo restores assignments and progress, saves the cloned path and the
 * children, and undoes the state command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.Data.Entity;
using System.Data;

using DalteRen;
using DalteRen.Shared;
using DalteRen.Enums;
using DataType = DalteRen.Enums.DataType;
using DalteRen.DataContracts;
using XTModel;

namespace XTCore.Commands
{
   public class PackageEditCommand : ICommand
   {
      /// <summary>
      /// Cloned in the constructor. Execute and Undo read its last package as the node before the
      /// edit and compare it with the live node.
      /// </summary>
      protected PackagePath _originalPath;
      protected UserPackage _package;
      protected PackageLists _lists;
      protected PackageData _changed;
      /// <summary>
      /// Created only when the node state changes; when it is null, Execute and Undo skip it.
      /// </summary>
      protected PackageSetStateCommand _setStateCommand;
      protected bool _bequeathNewEmpoyees;
      protected bool _bequeathResponsible;
      protected XTApplication _app;

      /// <summary>
      /// Recursively sets each descendant's bill type to its parent's, which ends up as the edited
      /// node's value throughout the subtree. A child is logged only when its value differs, but
      /// recursion always continues through all children.
      /// </summary>
      private void SetBillTypeForChilds(UserPackage node)
      {
         foreach (UserPackage c in node.Childs)
         {
            if (c.Billtype != node.Billtype)
            {
               string oldData = InterfaceTools.LogThis(c, typeof(PackageData));
               c.Billtype = node.Billtype;
               string newData = InterfaceTools.LogThis(c, typeof(PackageData));
               _package.Application.GetLog().AddLog(SharedConst.ACTION_EDITNODE, "Edit child bill type", Constants.DATATYPE_PACKAGE, c.AutoID, oldData, newData);
            }
            SetBillTypeForChilds(c);
         }
      }

      public static PackageEditCommand Create(XTApplication application, PackageData changedPackage, PackageLists changedLists, bool bequeathNewEmployess = false,bool bequeathResponsible = false)
      {
         return new PackageEditCommand(application, changedPackage, changedLists, bequeathNewEmployess, bequeathResponsible);
      }


      /// <summary>
      /// Filled by CollectEmployeeIds and CollectGroupIds in the constructor and read back by
      /// ApplyEmployeeIds and ApplyGroupIds in Undo.
      /// </summary>
      Dictionary<int, ICollection<int>> childpackageEmployees = new Dictionary<int, ICollection<int>>();
      Dictionary<int, ICollection<int>> childpackageGroups = new Dictionary<int, ICollection<int>>();
      public PackageEditCommand(XTApplication application, PackageData changedPackage, PackageLists changedLists, bool bequeathNewEmployess = false, bool bequeathResponsible = false)
      {
         _app = application;
         _package = application.GetUserPackage(changedPackage.AutoID);
         // The path is cloned before Execute assigns any new values to the node.
         _originalPath = (PackagePath)_package.Path.Clone();
         _changed = changedPackage;
         _lists = changedLists;
         _bequeathNewEmpoyees = bequeathNewEmployess;
         _bequeathResponsible = bequeathResponsible;
         // A changed state is handled by a separate command, which Execute runs after the
         // transaction.
         if (_package.NodeState != changedPackage.NodeState)
         {
            _setStateCommand = new PackageSetStateCommand(application,_package.AutoID, changedPackage.NodeState);
         }
         // Snapshot of employee and group assignments in the subtree, taken before the edit, used by
         // Undo to reset them.
         _package.CollectEmployeeIds(childpackageEmployees);
         _package.CollectGroupIds(childpackageGroups);
      }

      /// <summary>
      /// Checks the change in debit hours and cost against the parent. A return value of
      /// decimal.MaxValue means the change is accepted; any other value is added to the current
      /// debit and shown in the error as the limit. For example, with a current debit of 10 and a
      /// returned 5, the message reads &gt;15.
      /// </summary>
      private void CheckDebitDiff()
      {
         // Only the differences are passed to the parent; a decrease gives a negative change.
         decimal hoursChange = _changed.DebitHours - _package.DebitHours;
         decimal costChange = _changed.DebitCost - _package.DebitCost;

         decimal addableHours = _package.Parent.CanAddDebitHours(hoursChange);
         if (addableHours != decimal.MaxValue)
         {
            throw new ValidationException(InterfaceTools.GetColName(DataType.Package, (int)ColumnsPackage.DEBITHOURS) + ": " + CommonStrings.Strings.Error_ValueTooHigh + "(>" + InterfaceTools.DurationToStr(addableHours + _package.DebitHours, false) + ")");
         }

         decimal addableCost = _package.Parent.CanAddDebitCost(costChange);
         if (addableCost != decimal.MaxValue)
         {
            throw new ValidationException(InterfaceTools.GetColName(DataType.Package, (int)ColumnsPackage.DEBITCOST) + ": " + CommonStrings.Strings.Error_ValueTooHigh + "(>" + Convert.ToString(addableCost + _package.DebitCost) + ")");
         }
      }

      private void SetChildprogress(UserPackage node)
      {
         foreach (UserPackage c in node.Childs)
         {
            if (c.Progress != node.Progress)
            {
               string oldData = InterfaceTools.LogThis(c, typeof(PackageData));
               c.Progress = node.Progress;
               string newData = InterfaceTools.LogThis(c, typeof(PackageData));
               _package.Application.GetLog().AddLog(SharedConst.ACTION_EDITNODE, "Edit child package progress", Constants.DATATYPE_PACKAGE, c.AutoID, oldData, newData);
            }
            SetChildprogress(c);
         }
      }

      private void BequeathResponsible(UserPackage package)
      {
         foreach (UserPackage c in package.Childs)
         {
            if (c.ResponsibleID != package.ResponsibleID)
            {
               string oldData = InterfaceTools.LogThis(c, typeof(PackageData));
               c.ResponsibleID = package.ResponsibleID;
               string newData = InterfaceTools.LogThis(c, typeof(PackageData));
               _package.Application.GetLog().AddLog(SharedConst.ACTION_EDITNODE, "Edit child package responsible", Constants.DATATYPE_PACKAGE, c.AutoID, oldData, newData);
            }

            BequeathResponsible(c);
         }
      }

      public void Execute()
      {
         string oldData = InterfaceTools.LogThis(_package.GetListData(),typeof(PackageLists));

         // Any result other than OK aborts before anything is assigned or saved.
         if (_package.CheckDataTimeStamp() != TimeStampResult.OK)
         {
            throw new ApplicationException(CommonStrings.Strings.Error_DataOutdated + ": " + _package.Path.ToString());
         }

         if (!_package.AccDescriptor.HasEditAccess())
         {
            throw new System.Security.SecurityException(CommonStrings.Strings.Error_Access);
         }

         // A root has no parent, so debit limits are checked only for non-root nodes.
         if (!_package.IsRoot)
         {
            CheckDebitDiff();
         }

         // The caption is compared case-insensitively, among all projects for a root or among
         // siblings otherwise, and the node itself is excluded by AutoID. For example, renaming to
         // 'Alpha' fails if a sibling is named 'ALPHA'.
         bool nameExists = (_package.IsRoot ? _app.GetProjects() : _package.Parent.Childs).Any(si => si.Caption.ToLowerInvariant() == _changed.Caption.ToLowerInvariant() && !(si.AutoID == _changed.AutoID));

         if (nameExists)
         {
            throw new ApplicationException(string.Format(CommonStrings.Strings.Error_DuplicateValue, _changed.Caption));
         }


         // The new values go onto the live node here, before validation and before any database
         // work.
         _package.AssignListData(_lists);
         _package.AssignBaseValues(_changed);

         _package.Memo = InterfaceTools.RemoveNullFromString(_package.Memo);
         _package.Description = InterfaceTools.RemoveNullFromString(_package.Description);
         _package.Caption = InterfaceTools.RemoveNullFromString(_package.Caption);

         ICollection<ValidationResult> valRes;
         if (!_package.TryValidate(out valRes))
         {
            throw new ValidationException(InterfaceTools.GetValidationText(valRes, typeof(PackageData)));
         }



         Entities ent = XTDatabase.XTDatabase.GetContext();
         try
         {
            using (var transaction = ent.Database.BeginTransaction(IsolationLevel.ReadCommitted))
            {

               // Starts true when either inheritance option is set. It also turns true when
               // progress or bill type is pushed to children, and is then passed to SaveChanges.
               bool writeTimestamp = _bequeathNewEmpoyees || _bequeathResponsible;
               
               UserPackage origPackackage = _originalPath.Packages.Last();

               if (origPackackage.Progress != _package.Progress)
               {
                  if (!_package.IsRoot)
                  {
                     // The parent's progress is recalculated within the same transaction as this
                     // change.
                     _package.Parent.CalculateProgress(ent);
                  }

                  SetChildprogress(_package);
                  writeTimestamp = true;
               }

               //Changed bill type is passed to all childs if nothing has been prepared or billed yet
               if (origPackackage.Billtype != _package.Billtype && 
                   origPackackage.PreparedHours == 0 && origPackackage.BilledHours == 0 &&
                   origPackackage.PreparedCost == 0 && origPackackage.BilledCost == 0)
               {
                  SetBillTypeForChilds(_package);
                  writeTimestamp = true;
               }
               _package.SetNodeGroupsEmployees(ent, _lists.Groups.Select(gr => gr.AutoID), _lists.Employees.Select(em => em.AutoID), _bequeathNewEmpoyees, true);
               if (_bequeathResponsible)
               {
                  BequeathResponsible(_package);
               }
               // The node is saved, its timestamp set, hours and billing recalculated and the
               // whole path saved. A single SaveChanges then flushes everything before Commit.
               _package.SaveChanges(ent, writeTimestamp);
               _package.SetDataTimeStamp(ent);
               _package.CalculateHours(false, ent);
               _package.SetBilled(ent);
               _package.Path.SaveChanges(ent);

               ent.SaveChanges();
               transaction.Commit();
            }

            // The state command runs after Commit, outside this transaction. If it throws, the
            // package edit stays committed and the catch below logs the exception and rethrows it.
            if (_setStateCommand != null)
            {
               _setStateCommand.Execute();
            }

            string newData = InterfaceTools.LogThis(_package.GetListData(),typeof(PackageLists));
            _package.Application.GetLog().AddLog(SharedConst.ACTION_EDITNODE, "Edit Package", Constants.DATATYPE_PACKAGE, _package.AutoID, oldData, newData);
         }
         catch (Exception ex)
         {
            _package.Application.GetLog().AddLog(SharedConst.ACTION_EDITNODE, "Exception saving package: " + ex.ToString(), Constants.DATATYPE_PACKAGE, _package.AutoID, "", "");
            throw;
         }
      }

      public void Undo()
      {
         Entities ent = XTDatabase.XTDatabase.GetContext();
         try
         {
            using (var transaction = ent.Database.BeginTransaction(IsolationLevel.ReadCommitted))
            {

               string oldData = InterfaceTools.LogThis(_package.GetListData(), typeof(PackageLists));
               string descr = string.Format("Undo edit Package. Original Data: {0} at {1}\r\nChanged Data {2} at {3}", InterfaceTools.LogThis(_originalPath.Packages.Last(), typeof(PackageData)), _originalPath.Packages.Last().Path.ToString(), InterfaceTools.LogThis(_package, typeof(PackageData)), _package.Path.ToString());

               // Resets employee and group assignments across the subtree to the snapshot taken in
               // the constructor.
               _package.ApplyEmployeeIds(childpackageEmployees);
               _package.ApplyGroupIds(childpackageGroups);

               UserPackage origPackackage = _originalPath.Packages.Last();
               //if progress was changed - restore to original
               if(origPackackage.Progress != _package.Progress)
               {
                  _package.Progress = origPackackage.Progress;

                  //Recalculate parent progress
                  if (!_package.IsRoot)
                  {
                     // The parent's progress is recalculated only after this node's progress has
                     // been restored.
                     _package.Parent.CalculateProgress(ent);
                  }
               }

               
               // The cloned path is saved instead of the live one, followed by each direct child.
               _originalPath.SaveChanges(ent, true);
               foreach (var c in _package.Childs)
               {
                  c.SaveChanges(ent, true);
               }
               ent.SaveChanges();
               transaction.Commit();
               _package.RefreshAll(ent);
               _package.RefreshData(ent, true);

               string newData = InterfaceTools.LogThis(_package.GetListData(), typeof(PackageLists));
               _package.Application.GetLog().AddLog(SharedConst.ACTION_EDITNODE, "Undo action: Edit package", Constants.DATATYPE_PACKAGE, _package.AutoID, oldData, newData);
            }

            // The state is undone last, after the transaction, from the old states the command
            // stored itself.
            if (_setStateCommand != null)
            {
               _setStateCommand.Undo();
            }
         }
         catch (Exception ex)
         {
            _package.Application.GetLog().AddLog(SharedConst.ACTION_EDITNODE, "Exception saving package: " + ex.ToString(), Constants.DATATYPE_PACKAGE, _package.AutoID, "", "");
            throw;
         }
      }

      public string Header
      {
         get 
         {
            return CommonStrings.Strings.Header_EditNode;
         }
      }


      public short GetActionID()
      {
         return SharedConst.ACTION_EDITNODE;
      }
   }
}
