/*
 * Recalculates the debit hours and debit cost of a package tree through CalculateDebitValues,
 * passing the setToZero flag through. Before that, Execute checks local admin access and records
 * each node's DebitHours and DebitCost. Undo refuses to run if the data or structure timestamp is
 * not Ok. Otherwise it writes the recorded values back recursively, saves the context and logs the
 * package data before and after.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Security;
using XTModel;
using DalteRen;
using DalteRen.Enums;

namespace XTCore.Commands
{
    public class PackageCalcDebitValuesCommand : ICommand
    {
        private XTApplication _app;
        private int _nodeID;
        private bool _setToZero = false;
        /// <summary>
        /// Maps a package ID to its (DebitHours, DebitCost) pair before Execute.
        /// </summary>
        IDictionary<int, Tuple<decimal, decimal>> _originalValues = new Dictionary<int, Tuple<decimal, decimal>>();

        public static PackageCalcDebitValuesCommand Create(XTApplication app, int nodeID, bool setToZero)
        {
            return new PackageCalcDebitValuesCommand(app, nodeID, setToZero);
        }

        public PackageCalcDebitValuesCommand (XTApplication app, int nodeID, bool setToZero)
        {
            _app = app;
            _nodeID = nodeID;
            _setToZero = setToZero;
        }

        public string Header
        {
            get { return CommonStrings.Strings.Header_CalculateDebitValues; }
        }

        /// <summary>
        /// A node whose timestamp check reports NodeDataNewer is reloaded with RefreshData before
        /// its values are read. Any other result is recorded as it stands.
        /// </summary>
        private void CollectOriginalValues(Package node, IDictionary<int, Tuple<decimal, decimal>> originalValues)
        {
            if (node.CheckDataTimeStamp(null) == TimeStampResult.NodeDataNewer)
                node.RefreshData(null, false);

            originalValues.Add(node.AutoID, new Tuple<decimal, decimal>(node.DebitHours, node.DebitCost));
            // Recurses in preorder over every descendant. A duplicate ID, for example from a
            // second Execute on the same instance, makes Dictionary.Add throw.
            node.Childs.ForEach(child => CollectOriginalValues(child, originalValues));
        }

        #region ICommand Member

        public void Execute()
        {
            UserPackage node = _app.GetUserPackage(_nodeID, null);

            if (!node.AccDescriptor.HasLocalAdminAccess())
                throw new SecurityException(CommonStrings.Strings.Error_Access);

            // The snapshot is taken only after the access check passes, so a refused Execute
            // records nothing.
            CollectOriginalValues(node, _originalValues);

            try
            {
                Entities ent = XTDatabase.XTDatabase.GetContext();
                // No explicit transaction is opened here; the context's SaveChanges writes the
                // recalculated values directly.
                node.CalculateDebitValues(ent, _setToZero);
                ((DbContext)ent).SaveChanges();
            }
            catch (Exception ex)
            {
                _app.GetLog().AddLog(SharedConst.ACTION_CALCDEBITHOURS, "Exception calculation debit values: " + ex.ToString(),
                    Constants.DATATYPE_PACKAGE, _nodeID, "", "");
                throw;
            }

        }

        public short GetActionID() 
        {
            return SharedConst.ACTION_CALCDEBITHOURS;
        }

        /// <summary>
        /// Values are set in preorder but saved in postorder. For root A with child B, the order
        /// is: A's values set, B's set, B saved, then A saved. Nodes without an entry, such as
        /// children added after Execute, are still saved unchanged.
        /// </summary>
        private void RestoreValues(UserPackage node, Entities ent, IDictionary<int, Tuple<decimal, decimal>> originalValues)
        {
            if (originalValues.ContainsKey(node.AutoID))
            {
                node.DebitHours = originalValues[node.AutoID].Item1;
                node.DebitCost = originalValues[node.AutoID].Item2;
            }
            node.Childs.ForEach(child => RestoreValues(child, ent, originalValues));
            node.SaveChanges(ent, false, true);
        }

        public void Undo()
        {
            UserPackage node = _app.GetUserPackage(_nodeID, null);
            String oldData = InterfaceTools.LogThis(node, typeof(DalteRen.DataContracts.PackageData));

            // Both the data timestamp and the structure timestamp must be Ok; otherwise nothing is
            // restored.
            if (node.CheckDataTimeStamp(null) != TimeStampResult.Ok ||
                node.CheckStrucTimeStamp(null, false) != TimeStampResult.Ok)
                throw new ApplicationException(CommonStrings.Strings.Error_DataOutdated);

            try
            {
                Entities ent = XTDatabase.XTDatabase.GetContext();
                RestoreValues(node, ent, _originalValues);
                ((DbContext)ent).SaveChanges();

                // The after-image and the success entry are written only if the restore and
                // SaveChanges did not throw.
                String newData = InterfaceTools.LogThis(node, typeof(DalteRen.DataContracts.PackageData));
                _app.GetLog().AddLog(SharedConst.ACTION_CALCDEBITHOURS, 
                                        "Calc DebitValues", Constants.DATATYPE_PACKAGE, _nodeID, oldData, newData);

            }
            catch (Exception ex)
            {
                _app.GetLog().AddLog(SharedConst.ACTION_CALCDEBITHOURS, "Exception undoing calculation debit values: " + ex.ToString(), 
                                            Constants.DATATYPE_PACKAGE, _nodeID, "", "");
                throw;
            }
        }
	
        #endregion

     
    }
}
