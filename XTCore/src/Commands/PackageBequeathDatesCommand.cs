/*
 * Implements an undoable command that pushes a package's start and target dates down its subtree.
 * Execute loads the package, logs the action, and gives a fresh context and a read-committed
 * transaction to ConNode.BequeathDates together with _dictOriginalValues. Undo later reads that
 * dictionary back as package ID to (start, target) pairs and writes each pair back in one
 * transaction, logging a before and after snapshot per package. Undo relies on _node, which only
 * Execute sets, so Execute must run first. Failures in either method are logged against the
 * package and rethrown.
 */
using System;
using System.Collections.Generic;
using XTCore.ConClasses;
using System.Data;
using XTDatabase;
using System.Data.Entity;
using XTModel;
using CommonStrings;
using DalteRen;
using DalteRen.DataContracts;

namespace XTCore.Commands
{
    public class PackageBequeathDatesCommand : ICommand
    {
        private int _packageID;
        private UserPackage _node;
        private XTApplication _app;

        public static PackageBequeathDatesCommand Create(XTApplication app, int packageID)
        {
            return new PackageBequeathDatesCommand(app, packageID);
        }

        /// <summary>
        /// Keyed by package ID. Undo restores Item1 into StartDate and Item2 into TargetDate, so
        /// this instance holds exactly one snapshot for one Undo.
        /// </summary>
        protected Dictionary<int, Tuple<DateTime?, DateTime?>> _dictOriginalValues = new Dictionary<int, Tuple<DateTime?, DateTime?>>();

        public PackageBequeathDatesCommand(XTApplication app, int packageID)
        {
            _packageID = packageID;
            _app = app;
        }

        public void Execute()
        {
            
            // Cached in _node because Undo and both catch blocks use it for the log text and
            // AutoID.
            _node = _app.GetUserPackage(_packageID);
            _app.GetLog().AddLog(GetActionID(), "Bequeath dates for Package: " + _node.Path.ToString(), Constants.DATATYPE_PACKAGE, _node.AutoID, "", "");

            try
            {
                var dataCtrl = new ConNode(_node);
                Entities ctx = XTDatabase.XTDatabase.GetContext();
                {
                    // Disposing the transaction without reaching Commit rolls it back, so an
                    // exception from BequeathDates or SaveChanges leaves no partial date changes.
                    using (DbContextTransaction transaction = ctx.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        dataCtrl.BequeathDates(ctx, _dictOriginalValues);
                        ctx.SaveChanges();
                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                // _node is assigned before the try, so it is available here even when the context
                // or transaction fails.
                _app.GetLog().AddLog(GetActionID(), "Exception beqeathing dates: " + ex.ToString(), Constants.DATATYPE_PACKAGE, _node.AutoID, "", "");
                throw;
            }
        }

        public void Undo()
        {
            _app.GetLog().AddLog(GetActionID(), "Undo Bequeath Dates for node: " + _node.Path.ToString(), Constants.DATATYPE_PACKAGE, _node.AutoID, "", "");

            try
            {
                Entities ctx = XTDatabase.XTDatabase.GetContext();
                {
                    using (DbContextTransaction transaction = ctx.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                    {

                        // Each entry is one package whose dates were changed. Entries are restored
                        // one by one, all inside the same transaction.
                        foreach (var dictValue in _dictOriginalValues)
                        {
                            var pack = _app.GetUserPackage(dictValue.Key);

                            //in this undo, the pack exists for sure!

                            string beforeLog = InterfaceTools.LogThis(pack, typeof(PackageData));

                            pack.StartDate = dictValue.Value.Item1;
                            pack.TargetDate = dictValue.Value.Item2;

                            // Writes into the shared ctx. The single ctx.SaveChanges after the
                            // loop persists all packages together, so either every package is
                            // restored or none is.
                            pack.SaveChanges(ctx, false, false);

                            string afterLog = InterfaceTools.LogThis(pack, typeof(PackageData));

                            _app.GetLog().AddLog(GetActionID(), "Undo action: Bequeath dates", Constants.DATATYPE_PACKAGE, pack.AutoID, beforeLog, afterLog);
                        }

                        ctx.SaveChanges();
                        transaction.Commit();
                    }
                }
            }
            catch (Exception ex)
            {
                _app.GetLog().AddLog(GetActionID(), "Exception undoing bequeathing dates: " + ex.ToString(), Constants.DATATYPE_PACKAGE, _node.AutoID, "", "");
                throw;
            }
        }

        public string Header
        {
            get { return Strings.Header_BequeathDates; }
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_BEQUEATHDATES;
        }
    }
}
