/*
 * Sends a customer and its wage list to the server in one edit call. Undo asks the server to undo
 * its last customer-edit action, then reloads the customer list through VMTools so the restored
 * values show.
 */
using DalteRen;
using DalteRen.DataContracts;
using DalteRen.Shared;

namespace XTViewModel.VMCommand
{
    /// <summary>
    /// Saves a customer and its wage list on the server.
    /// </summary>
    public class CustomerEditCommandUI : UICommand
    {
        private CustomerData customerToEdit;
        private WageList wages;

        public CustomerEditCommandUI(CustomerData customer, WageList wages)
        {
            customerToEdit = customer;
            this.wages = wages;
        }

        public bool Execute(int contextHandle)
        {
			// Execute does not reload the customers; only Undo does.
			CurrentBackend.CurrentServer.Instance(contextHandle).CustomerMethods.EditCustomer(customerToEdit, wages);
			return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_CUSTOMEREDIT;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_CustomerEdit;
        }

        public bool Undo(int contextHandle)
        {
            // Only the action ID is passed, not this customer, so the server picks which edit to
            // revert.
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            VMTools.Default.RefreshCustomers();
            return true;
        }
    }
}
