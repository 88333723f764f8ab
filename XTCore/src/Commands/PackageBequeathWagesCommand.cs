/*
 * Makes ConNode bequeath a package's wages to its descendants inside one ReadCommitted
 * transaction. Before doing so, Execute stores cloned wage lists for the package and every
 * descendant in _dictOriginalWages. Undo gives each recorded package its stored list back through
 * SetWages. It saves everything in one transaction and logs list data before and after for each
 * package. Undo depends on the snapshot from Execute on the same instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XTCore;
using XTCore.ConClasses;
using XTModel;
using System.Data.Entity;
using DalteRen;
using DalteRen.DataContracts;

namespace XTCore.Commands
{
    public class PackageBequeathWagesCommand : ICommand
    {
        protected XTApplication _app;
        protected int _packageID;

        public static PackageBequeathWagesCommand Create(int packageID, XTApplication app)
        {
            return new PackageBequeathWagesCommand(packageID, app);
        }

        /// <summary>
        /// Maps a package ID to the Clone() results of its wages, not to the package's own wage
        /// objects.
        /// </summary>
        protected Dictionary<int, List<PackageWage>> _dictOriginalWages = new Dictionary<int, List<PackageWage>>();
        
        public PackageBequeathWagesCommand (int packageID, XTApplication app)
        {
            _packageID = packageID;
            _app = app;
        }

        /// <summary>
        /// Recurses over descendants only; Execute adds the root itself before calling this. A
        /// duplicate ID makes Dictionary.Add throw.
        /// </summary>
        protected void CollectChildWages (UserPackage node)
        {
            foreach (UserPackage childNode in node.Childs)
            {
                List<PackageWage> originalWages = new List<PackageWage>();
                childNode.Wages.ToList().ForEach(wg => originalWages.Add(wg.Clone()));
                _dictOriginalWages.Add(childNode.AutoID, originalWages);
                CollectChildWages(childNode);
            }
        }
       
        #region ICommand Member
       
        public void Execute()
        {
            UserPackage node = _app.GetUserPackage(_packageID, null);
            _app.GetLog().AddLog(GetActionID(), "Bequeath Wages for children of node: " + node.Path.ToString(), 0, 0, "", "");

            List<PackageWage> wages = new List<PackageWage>(); 
            node.Wages.ToList().ForEach(wg => wages.Add(wg.Clone()));
            // The root's wages are recorded first, so Undo also restores the package the wages
            // were taken from.
            _dictOriginalWages.Add(node.AutoID, wages);
            CollectChildWages(node);

            ConNode cancelNode = new ConNode(node); 
            Entities ent = XTDatabase. XTDatabase.GetContext(); 

            try
            {
                // BequeathWages and SaveChanges share the transaction. Without Commit, disposing
                // it discards every change.
                using (var dbTran = ((DbContext)ent).Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {
                    cancelNode.BequeathWages(ent);
                    ((DbContext)ent).SaveChanges();
                    dbTran.Commit();
                }
            }
            catch (Exception ex)
            {
                node.Application.GetLog().AddLog(SharedConst.ACTION_BEQUEATHWAGES, "Exception beqeathing wages: " + ex.ToString(),
                    Constants.DATATYPE_PACKAGE, node.AutoID, "", "");
                throw;
            }

        }

        public void Undo()
        {
            Entities ent = XTDatabase.XTDatabase.GetContext();             
            UserPackage node = _app.GetUserPackage(_packageID, null);

            try
            {
                using (var dbTran = ((DbContext)ent).Database.BeginTransaction(System.Data.IsolationLevel.ReadCommitted))
                {

                    // Each package that was snapshotted, root included, gets its full wage list
                    // replaced. Wages added after Execute are not kept as separate entries.
                    foreach (var item in _dictOriginalWages)
                    {
                        UserPackage childNode = _app.GetUserPackage(item.Key, null);

                        String oldData = InterfaceTools.LogThis(childNode.GetListData(false), typeof(PackageLists));

                        childNode.SetWages(item.Value);
                        // Staged only; the context's SaveChanges and Commit after the loop apply
                        // all restorations at once.
                        childNode.SaveChanges(ent, false, false);

                        String newData = InterfaceTools.LogThis(childNode.GetListData(false), typeof(PackageLists));

                        _app.GetLog().AddLog(SharedConst.ACTION_BEQUEATHWAGES, "Undo action: Bequeath wages",
                                                Constants.DATATYPE_PACKAGE, childNode.AutoID, oldData, newData);
                    }
                    ((DbContext)ent).SaveChanges();
                    dbTran.Commit();
                }

            }
            catch (Exception ex)
            {
                node.Application.GetLog().AddLog(SharedConst.ACTION_BEQUEATHWAGES, "Exception undoing beqeathing wages: " + ex.ToString(),
                    Constants.DATATYPE_PACKAGE, node.AutoID, "", "");
                throw;
            }
        }

        public string Header
        {
            get { return CommonStrings.Strings.Header_BequeathWages; }
        }

        public short GetActionID() 
        {
            return SharedConst.ACTION_BEQUEATHWAGES;
        }

        #endregion


    }

}
