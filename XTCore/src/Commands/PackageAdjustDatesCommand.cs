/*
 * Runs an undoable command that changes the start and target dates of a package and its subtree
 * inside one ReadCommitted transaction. Execute loads the package, logs the action, wraps it in a
 * ConNode and passes the shared _dictOriginalValues to ConNode.AdjustDates. Undo then writes back
 * every recorded (start, target) pair. Undo relies on that dictionary, so it must run on the same
 * instance after Execute; if the dictionary is empty, Undo restores nothing and commits an empty
 * transaction.
 */
using System;
using System.Collections.Generic;
using XTCore;
using XTCore.ConClasses;
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Enums;
using XTModel;
using System.Data.Entity;
using System.Security;

namespace XTCore.Commands
{
    public class PackageAdjustDatesCommand : ICommand
    {
  
        private int _packageID;
        private XTApplication _app;

        public string Header 
        {
            get { return CommonStrings.Strings.Header_AdjustDates; }
        }

        public static PackageAdjustDatesCommand Create (XTApplication app, int packageID)
        {
            return new PackageAdjustDatesCommand(app, packageID);
        }

        /// <summary>
        /// Maps a package ID to its (StartDate, TargetDate) pair. Only ConNode.AdjustDates fills
        /// it, during Execute, and only Undo reads it.
        /// </summary>
        protected Dictionary<int, Tuple<DateTime?, DateTime?>> _dictOriginalValues = new Dictionary<int, Tuple<DateTime?, DateTime?>>();

        public PackageAdjustDatesCommand (XTApplication app, int packageID)
        {
            _packageID = packageID;
            _app = app;
        }

        #region ICommand Member
      
        public void Execute()
        {
            // The package is loaded before the try so that the catch block can log its AutoID. An
            // exception from this lookup or from the first log call is therefore not written to
            // the exception log.
            UserPackage node = _app.GetUserPackage(_packageID, null);
            _app.GetLog().AddLog(GetActionID(), "Adjust dates for Package: " + node.Path.ToString(), 
                                    Constants.DATATYPE_PACKAGE, node.AutoID, "", "");          

            try
            {
                ConNode cancelNode = new ConNode(node);
                Entities ent = XTDatabase.XTDatabase.GetContext(); 
            
                // AdjustDates and SaveChanges share one transaction. If either one throws, the
                // using block disposes the transaction without Commit, so none of the date changes
                // are kept.
                using (var dbTran = ((DbContext)ent).Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    cancelNode.AdjustDates(ent, _dictOriginalValues);
                   ((DbContext)ent).SaveChanges();
                    dbTran.Commit();
                }
            }
            catch (Exception ex)
            {
                _app.GetLog().AddLog(GetActionID(), "Exception adjusting dates: " + ex.ToString(),
                                   Constants.DATATYPE_PACKAGE, node.AutoID, "", "");
                // A bare throw rethrows the exception with its original stack trace after it has
                // been logged.
                throw;
            }
        }

        public short GetActionID() 
        {
            return SharedConst.ACTION_ADJUSTDATES;
        }

        #endregion

        public void Undo()
        {
            UserPackage node = _app.GetUserPackage(_packageID, null);
            _app.GetLog().AddLog(GetActionID(), "Undo adjust Dates for node: " + node.Path.ToString(), 
                                    Constants.DATATYPE_PACKAGE, node.AutoID, "", "");

            try
            {
                Entities ent = XTDatabase.XTDatabase.GetContext();

                using (var dbTran = ((DbContext)ent).Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    // Both dates are written back as they were stored, nulls included, so a
                    // package that had no start date gets it cleared again.
                    foreach (var item in _dictOriginalValues)
                    {
                        UserPackage childNode =_app.GetUserPackage( item.Key, null);
                        // The package data are captured before and after the change so that each
                        // log entry holds an old/new pair.
                        String oldData = InterfaceTools.LogThis(childNode, typeof(PackageData));

                        childNode.StartDate = item.Value.Item1;
                        childNode.TargetDate = item.Value.Item2;
                        // This only stages the change in the shared context. The context's
                        // SaveChanges and Commit after the loop make all restorations take effect
                        // together.
                        childNode.SaveChanges(ent, false, false);
                        
                        String newData = InterfaceTools.LogThis(childNode, typeof(PackageData));
                        _app.GetLog().AddLog(SharedConst.ACTION_BEQUEATHWAGES, "Undo action: Adjust dates",
                                                Constants.DATATYPE_PACKAGE, childNode.AutoID, oldData, newData);
                    }
                   ((DbContext)ent).SaveChanges();
                    dbTran.Commit();
                }
            }
            catch (Exception ex)
            {
                _app.GetLog().AddLog(GetActionID(), "Exception undoing adjusting dates: " + ex.ToString(),
                                   Constants.DATATYPE_PACKAGE, node.AutoID, "", "");
                throw;
            }
        }
    }
}
