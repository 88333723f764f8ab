/*
 * Deletes a customer as an undoable command. Execute checks delete access and refuses when any
 * ARBPAK row still references the customer. Otherwise it loads the customer and its wages into
 * fields, logs that snapshot and deletes the record. Undo re-inserts the stored customer and each
 * saved wage in one ReadCommitted transaction. The fields _deletedCustomer and _originalwages
 * carry the snapshot from Execute to Undo.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using CommonStrings;
using XTModel;

namespace XTCore.Commands
{
    public class CustomerDeleteCommand : ICommand
    {
        #region "Declarations"

        protected XTCore.Customer _deletedCustomer;

        /// <summary>
        /// Starts as the constructor argument; a successful Undo replaces it with the re-inserted
        /// record's AutoID, so a repeated Execute targets the restored row.
        /// </summary>
        protected int _customerID;

        protected XTApplication _app;
        /// <summary>
        /// Filled by Execute before the delete and replayed by Undo; Undo reads it only when
        /// _deletedCustomer is set, and Execute sets both together.
        /// </summary>
        protected ICollection<DalteRen.DataContracts.WageData> _originalwages;
        #endregion


        #region Constructors

        public CustomerDeleteCommand(XTApplication app, int customerID)
        {
            _customerID = customerID;
            _app = app;
        }

        #endregion

        #region Other Methods

        public void Execute()
        {
            if (!_app.Access.CustomerColumns.HasDeleteAccess)
            {
                throw new System.Security.SecurityException(Strings.Error_Access);
            }

            
            // Uses its own context and only tests for existence; if any row matches, the exception
            // below is thrown before anything is loaded, logged or deleted.
            var arbpak = XTDatabase.XTDatabase.GetContext().ARBPAK.Any(arb => arb.CUSTOMERID == _customerID);

            if ( arbpak)
            {
                throw new ApplicationException(Strings.Error_CustomerUsedByNode);
            }

            // The customer and its wages are captured before deletion, because Undo can only
            // rebuild the record from these fields.
            _deletedCustomer = Customer.GetCustomer(_customerID);
            _originalwages = _deletedCustomer.GetWages();

            //baseData log
            string bef = DalteRen.InterfaceTools.LogThis(new DalteRen.DataContracts.CustomerLists { Customer = _deletedCustomer, Wages = _originalwages.ToList() }, typeof(DalteRen.DataContracts.CustomerLists));

            string details = $"Delete Customer: {DalteRen.InterfaceTools.LogThis(_deletedCustomer)}\r\n";

            // delete
            _deletedCustomer.DeleteInDB(null);

            string aft = String.Empty;

            // No transaction or catch surrounds the delete, so if DeleteInDB throws, no log entry
            // is written and the cache is not refreshed.
            _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_CUSTOMERDEL, details, Constants.DATATYPE_CUSTOMER, _deletedCustomer.AutoID, bef, aft);


            Customer.RefreshCache();
        }


        public void Undo() 
        {
            if (!_app.Access.CustomerColumns.HasDeleteAccess)
            {
                throw new System.Security.SecurityException(Strings.Error_Access);
            }

            // A null customer means Execute did not load the customer, so Undo does nothing.
            if (_deletedCustomer != null)
            {
                string bef = string.Empty;
                // The snapshot directions are the reverse of Execute's: "before" is empty and
                // "after" holds the restored customer and wages.
                string  aft = DalteRen.InterfaceTools.LogThis(new DalteRen.DataContracts.CustomerLists { Customer = _deletedCustomer, Wages = _originalwages.ToList() }, typeof(DalteRen.DataContracts.CustomerLists));

                string details = $"Undo action: Delete customer: {DalteRen.InterfaceTools.LogThis(_deletedCustomer)}\r\n";
                details = $"Restoring Customer Wages. CustomerID: {_deletedCustomer.AutoID} Original Data: {DalteRen.InterfaceTools.LogThis(_originalwages,typeof(DalteRen.DataContracts.WageData))}";


                // This entry is written before the restore runs, so it exists even if the restore
                // fails; a failure then adds a separate exception entry.
                _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_CUSTOMERDEL, details, Constants.DATATYPE_CUSTOMER, _deletedCustomer.AutoID, bef, aft);

                var entities = XTDatabase.XTDatabase.GetContext();
                try
                {
                    using (var dbContextTransaction = entities.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                    {
                        // The customer is inserted first so that its AutoID is available for the
                        // wage rows below.
                        _deletedCustomer.InsertIntoDB(entities);

                        var dbcustomer = _deletedCustomer.GetDBObj(entities);
                        entities.Entry(dbcustomer).Collection(d => d.SAETZE).Load();

                        foreach (DalteRen.DataContracts.WageData wag in _originalwages)
                        {
                            PackageWage pw = new PackageWage(wag);
                            // Wages are re-created from the saved data with the same arguments
                            // that the add command uses, keyed to the re-inserted customer's
                            // AutoID.
                            pw.InsertIntoDB(entities, -1, -1, 7, _deletedCustomer.AutoID);
                        }


                        entities.SaveChanges();
                        // Commit follows SaveChanges; if either throws, the disposed transaction
                        // rolls back both the customer and its wages.
                        dbContextTransaction.Commit();
                        // Updated only after a successful commit, because a failed restore must
                        // leave the previous ID in place.
                        _customerID = _deletedCustomer.AutoID;

                    }
                }
                catch (Exception e)
                {
                    // Records the exception text and rethrows, so the caller still sees the
                    // failure.
                    _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_CUSTOMERDEL, "Exception undoing customer delete: " + e.ToString(), Constants.DATATYPE_CUSTOMER, _deletedCustomer.AutoID, String.Empty, String.Empty);
                    throw;
                }
            }

        }
        #endregion Other Methods
        #region ICommand Members

        public string Header { get { return Strings.Header_DeleteCustomer; } }

        public short GetActionID()
        {
            return DalteRen.SharedConst.ACTION_CUSTOMERDEL;
        }

        #endregion
    }
}
