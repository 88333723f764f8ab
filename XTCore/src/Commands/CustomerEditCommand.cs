/*
 * Edits a customer's base data and wages as an undoable command. The constructor loads the
 * customer's current record and wages as the original snapshot, so the snapshot reflects
 * construction time, not the moment Execute runs. Execute validates the changed data and updates
 * the base record in a transaction. It replaces the wage rows there only when the new list differs
 * from the original, then logs before and after states. Undo writes the original record back and
 * always replaces the wages with the original list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using CommonStrings;
using DalteRen.DataContracts;
using XTModel;

namespace XTCore.Commands
{
    public class CustomerEditCommand : ICommand
    {
        #region "Declarations"

        /// <summary>
        /// Loaded in the constructor by the changed customer's AutoID, so both objects refer to the
        /// same database row.
        /// </summary>
        private Customer _originalCustomer;

        private DalteRen.DataContracts.CustomerData _customer;

        private XTApplication _app;
        protected IEnumerable<DalteRen.DataContracts.WageData> _wages;
        /// <summary>
        /// Captured at construction; Undo restores exactly these rows, even if the data changed
        /// between construction and Execute.
        /// </summary>
        protected IEnumerable<DalteRen.DataContracts.WageData> _originalwages;
        #endregion

        #region Constructors

        public CustomerEditCommand(XTApplication app, DalteRen.DataContracts.CustomerData changedCustomer, IEnumerable<DalteRen.DataContracts.WageData> wages)
        {
            // changedCustomer.AutoID must identify an existing customer, because the original
            // snapshot and its wages are read from it here.
            _originalCustomer = Customer.GetCustomer(changedCustomer.AutoID);
            _customer = changedCustomer;
            _app = app;
            _wages = wages;
            _originalwages = _originalCustomer.GetWages();

        }

        #endregion

        #region Other Methods

        public void Execute()
        {
            if(!_app.Access.CustomerColumns.HasEditAccess)
            {
                throw new System.Security.SecurityException(Strings.Error_Access);
            }

            // A fresh Customer is built from the changed data so that validation and the update
            // work on model objects, not on the incoming contract.
            Customer newCustomer = new Customer();
            newCustomer.AssignBaseValues(_customer);
            ICollection<ValidationResult> results = new List<ValidationResult>();
            // Every annotated property is checked; an invalid customer throws before the log text
            // is built or any database work starts.
            if(!Validator.TryValidateObject(newCustomer, new ValidationContext(newCustomer), results, true))
            {
                throw new ValidationException(DalteRen.InterfaceTools.GetValidationText(results, typeof(DalteRen.DataContracts.CustomerData)));
            }

            // Both texts are built before the transaction, so they hold the pre-edit values
            // whether or not the save succeeds.
            string details = $"Edit Customer\r\nOld: {DalteRen.InterfaceTools.LogThis(_originalCustomer)}\r\nNew: {DalteRen.InterfaceTools.LogThis(newCustomer)}\r\n";
            string bef = DalteRen.InterfaceTools.LogThis(new DalteRen.DataContracts.CustomerLists() { Customer = _originalCustomer, Wages = _originalwages.ToList() }, typeof(DalteRen.DataContracts.CustomerLists));
            var entities = XTDatabase.XTDatabase.GetContext();
            try
            {
                using (var dbContextTransaction = entities.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    //BaseData
                    newCustomer.UpdateInDB(entities);

                    //Wages
                    if (!new DalteRen.Shared.WageList(_originalwages).ListIsEqualTo(_wages)) //wages have changed, so update in db
                    {
                        // Reached only when ListIsEqualTo reports a difference; with equal lists,
                        // only the base data is saved and existing wage rows stay untouched.
                        var dbcustomer = newCustomer.GetDBObj(entities);
                        entities.Entry(dbcustomer).Collection(d => d.SAETZE).Load();
                        // Iterates over a copy, so removing entries cannot alter the collection
                        // being enumerated.
                        foreach (SAETZE sa in dbcustomer.SAETZE.ToList()) 
                        {
                            // Wages are replaced wholesale rather than merged. For example, old
                            // rows A and B with a new list of B and C delete both A and B, then
                            // insert B and C.
                            entities.SAETZE.Remove(sa); 
                        }

                        new DalteRen.Shared.WageList(_wages);
                        foreach (DalteRen.DataContracts.WageData wag in _wages)
                        {
                            PackageWage pw = new PackageWage(wag);
                            // Inserted with the customer's unchanged AutoID, so the new rows
                            // belong to the same customer as the rows just removed.
                            pw.InsertIntoDB(entities, -1, -1, 7, _customer.AutoID);
                        }
                    }
                    // SaveChanges runs in both branches, so the base-data update is written even
                    // when the wages are unchanged.
                    entities.SaveChanges();
                    dbContextTransaction.Commit();
                }
            }
            catch (Exception e)
            {
                // On failure, the success entry below is never written; the rethrow preserves the
                // original stack trace.
                _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_CUSTOMEREDIT, "Exception saving customer change: " + e.ToString(), Constants.DATATYPE_CUSTOMER, _customer.AutoID, String.Empty, String.Empty);
                throw;
            }
            // The "after" snapshot is built only once the commit has succeeded.
            string aft = DalteRen.InterfaceTools.LogThis(new DalteRen.DataContracts.CustomerLists() { Customer = newCustomer, Wages = _wages.ToList() }, typeof(DalteRen.DataContracts.CustomerLists));


            _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_CUSTOMEREDIT, details, Constants.DATATYPE_CUSTOMER, _originalCustomer.AutoID, bef, aft);

        }
        /// <summary>
        /// No null guard is needed here, because the constructor always loads the original
        /// snapshot; Undo can therefore run whether or not Execute has.
        /// </summary>
        public void Undo()
        {
            if (!_app.Access.CustomerColumns.HasEditAccess)
            {
                throw new System.Security.SecurityException(Strings.Error_Access);
            }
            // Directions are reversed from Execute: "before" is the edited state and "after" is
            // the original being restored.
            string bef = DalteRen.InterfaceTools.LogThis(new DalteRen.DataContracts.CustomerLists() { Customer = _customer, Wages = _wages.ToList() }, typeof(DalteRen.DataContracts.CustomerLists));
            string aft = DalteRen.InterfaceTools.LogThis(new DalteRen.DataContracts.CustomerLists() { Customer = _originalCustomer, Wages = _originalwages.ToList() }, typeof(DalteRen.DataContracts.CustomerLists));


            // This entry is written before the transaction, so it exists even if the restore then
            // fails.
            _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_CUSTOMEREDIT,  $"Undo action: Edit customer ", Constants.DATATYPE_CUSTOMER, _customer.AutoID, bef, aft);

            var entities = XTDatabase.XTDatabase.GetContext();
            try
            {
                using (var dbContextTransaction = entities.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    // The original record is written back over whatever Execute stored.
                    _originalCustomer.UpdateInDB(entities);

                    var dbcustomer = _originalCustomer.GetDBObj(entities);
                    entities.Entry(dbcustomer).Collection(d => d.SAETZE).Load();
                    // Unlike Execute, Undo does not compare wage lists; it always deletes the
                    // current rows and re-inserts the original list.
                    foreach (SAETZE sa in dbcustomer.SAETZE.ToList())
                    {
                        entities.SAETZE.Remove(sa);
                    }

                    new DalteRen.Shared.WageList(_originalwages);
                    foreach (WageData wag in _originalwages)
                    {
                        PackageWage pw = new PackageWage(wag);
                        // Keyed to the same customer ID as the removed rows, so the restored wages
                        // replace them under one customer.
                        pw.InsertIntoDB(entities, -1, -1, 7, _customer.AutoID);
                    }
                    entities.SaveChanges();
                    // Commit after SaveChanges; an exception before this point leaves the
                    // transaction uncommitted, so it is rolled back on dispose.
                    dbContextTransaction.Commit();
                }

            }
            catch (Exception e)
            {
                // Logs the exception text and rethrows, so the caller still sees the failure.
                _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_CUSTOMEREDIT, "Exception undoing customer edit: " + e.ToString(), Constants.DATATYPE_CUSTOMER, _customer.AutoID, String.Empty, String.Empty);
                throw;
            }


        }
        #endregion Other Methods
        #region ICommand Members

        public string Header{ get { return Strings.Header_CustomerEdit; } }

        public short GetActionID()
        {
            return DalteRen.SharedConst.ACTION_CUSTOMEREDIT; 
        }

        #endregion
    }
}
