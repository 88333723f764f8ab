/*
 * Adds a customer together with its wage rows as an undoable command. Execute checks add access
 * and builds a Customer from the supplied data. It validates that Customer with data annotations,
 * then inserts it and each wage inside one ReadCommitted transaction and writes a before/after
 * audit entry. Undo deletes the customer that Execute stored in _enteredCustomer and logs that
 * deletion. The customer cache is refreshed after each successful change.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data;
using System.Linq;
using CommonStrings;

namespace XTCore.Commands
{
    public class CustomerAddCommand : ICommand
    {
        #region "Declarations"

        /// <summary>
        /// The caller's data object; Execute writes the newly assigned AutoID back into it after
        /// the insert, so the caller's instance ends up carrying the database ID.
        /// </summary>
        protected DalteRen.DataContracts.CustomerData _customer;
        /// <summary>
        /// Set by Execute and read by Undo; while it is null, Undo does nothing.
        /// </summary>
        protected Customer _enteredCustomer;
        protected XTApplication _app;
        protected IEnumerable<DalteRen.DataContracts.WageData> _wages;
        protected IEnumerable<DalteRen.DataContracts.WageData> _originalwages;
        #endregion
        #region Constructors

        /// <summary>
        /// Only stores references; access checks, validation and database work all wait until
        /// Execute.
        /// </summary>
        public CustomerAddCommand(XTApplication app, DalteRen.DataContracts.CustomerData customerToAdd, IEnumerable<DalteRen.DataContracts.WageData> wages)
        {
            _customer = customerToAdd;
            _app = app;
            _wages = wages;
        }

        #endregion

        #region Other Methods

        public void Execute()
        {
            // Checked first, so a caller without add access gets the exception before any context
            // is created or data is validated.
            if (!_app.Access.CustomerColumns.HasAddAccess)
            {
                throw new System.Security.SecurityException(Strings.Error_Access);
            }

            var entities = XTDatabase.XTDatabase.GetContext();
            _enteredCustomer = new Customer();
            _enteredCustomer.AssignBaseValues(_customer);
            ICollection<ValidationResult> results = new List<ValidationResult>();
            // Passing true validates every annotated property, not just required ones; a failure
            // throws here, before any transaction starts, so nothing is written.
            if (!Validator.TryValidateObject(_enteredCustomer, new ValidationContext(_enteredCustomer), results, true))
            {
                throw new ValidationException(DalteRen.InterfaceTools.GetValidationText(results, typeof(DalteRen.DataContracts.CustomerData)));
            }

            try
            {
                // If an exception escapes before Commit, disposing the uncommitted transaction
                // rolls back the customer insert and any wage inserts together.
                using (var dbContextTransaction = entities.Database.BeginTransaction(IsolationLevel.ReadCommitted))
                {
                    // The snapshot object is still empty here, so the logged "before" state is an
                    // empty customer list.
                    var bef = new DalteRen.DataContracts.CustomerLists();
                    string befvalue = DalteRen.InterfaceTools.LogThis(bef,typeof(DalteRen.DataContracts.CustomerLists));
                    _enteredCustomer.InsertIntoDB(entities);

                    // AutoID is read after InsertIntoDB, so the wage inserts below and the log
                    // entry use the generated key.
                    _customer.AutoID = _enteredCustomer.AutoID; //simplfiy working
                    var dbcustomer = _enteredCustomer.GetDBObj(entities);
                    entities.Entry(dbcustomer).Collection(d => d.SAETZE).Load();

                    //new wages
                    new DalteRen.Shared.WageList(_wages);
                    foreach (DalteRen.DataContracts.WageData wag in _wages)
                    {
                        PackageWage pw = new PackageWage(wag);
                        // Each wage is tied to the new customer by passing its AutoID as the last
                        // argument; the customer commands all use the same -1, -1, 7 arguments for
                        // customer wages.
                        pw.InsertIntoDB(entities, -1, -1, 7, _enteredCustomer.AutoID);
                    }
                    // SaveChanges must run before Commit so the pending wage rows are written
                    // inside the transaction.
                    entities.SaveChanges();
                    dbContextTransaction.Commit();
                    
                    // The same object logged as "before" is reused after the commit, now filled
                    // with the saved customer and wages; befvalue was already captured as a
                    // string, so it is unaffected.
                    bef.Customer = _enteredCustomer;
                    bef.Wages = _wages.ToList();
                    string aftvalue = DalteRen.InterfaceTools.LogThis(bef, typeof(DalteRen.DataContracts.CustomerLists));
                    string details = $"Created new Customer: {DalteRen.InterfaceTools.LogThis(_enteredCustomer)}\r\nWages: {DalteRen.InterfaceTools.LogThis(_wages,typeof(DalteRen.DataContracts.WageData))}\r\n";
                    _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_CUSTOMERADD, "Add new Customer", Constants.DATATYPE_CUSTOMER, _enteredCustomer.AutoID, befvalue, aftvalue);
                }
            }
            catch (Exception e)
            {
                // Records the full exception text, then rethrows with throw; to keep the original
                // stack trace.
                _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_CUSTOMERADD, "Exception saving new customer: " + e.ToString(), Constants.DATATYPE_CUSTOMER, _enteredCustomer.AutoID, String.Empty, String.Empty);
                throw;
            }

            // Reached only on success, because the catch block always rethrows.
            Customer.RefreshCache();
        }

        public void Undo()
        {
            if (!_app.Access.CustomerColumns.HasAddAccess)
            {
                throw new System.Security.SecurityException(Strings.Error_Access);
            }

            // Null means Execute never got as far as creating the customer, so there is nothing to
            // remove.
            if (_enteredCustomer != null)
            {
                string bef = DalteRen.InterfaceTools.LogThis(new DalteRen.DataContracts.CustomerLists{Customer =_enteredCustomer, Wages = _wages.ToList()}, typeof(DalteRen.DataContracts.CustomerLists));
                // Runs without a transaction and passes null instead of a context, unlike the
                // insert in Execute.
                _enteredCustomer.DeleteInDB(null);
                string details = $"Undo action: 'add new customer': {DalteRen.InterfaceTools.LogThis(_enteredCustomer)}\r\n";
                string aft = String.Empty;
                // Logged under the delete action, with the stored snapshot as "before" and an
                // empty "after".
                _app.GetLog().AddLog(DalteRen.SharedConst.ACTION_CUSTOMERDEL, details, Constants.DATATYPE_CUSTOMER, _enteredCustomer.AutoID, bef, aft);
                Customer.RefreshCache();
            }

        }

        #endregion Other Methods
        #region ICommand Members

        public string Header { get { return Strings.Header_CustomerAdd; } }

        /// <summary>
        /// Returns the same action constant that Execute uses for its log entries.
        /// </summary>
        public short GetActionID()
        {
            return DalteRen.SharedConst.ACTION_CUSTOMERADD;
        }

        #endregion
    }
}
