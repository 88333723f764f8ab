/*
 * Deletes a customer on the server by the AutoID held in the given customer object, then reloads
 * the shared customer list through VMTools. Undo asks the server to undo its last customer-delete
 * action and reloads the list again.
 */
using DalteRen;
using DalteRen.DataContracts;

namespace XTViewModel.VMCommand
{
    /// <summary>
    /// Deletes a customer by its ID and reloads the customer list.
    /// </summary>
    public class CustomerDeleteCommandUI : UICommand
    {
        private CustomerData customerToDelete;

        public CustomerDeleteCommandUI(CustomerData customer)
        {
            customerToDelete = customer;
        }

        public bool Execute(int contextHandle)
        {
            // Only AutoID is sent, so the object must already carry the stored record's ID, such
            // as the one CustomerAddCommandUI writes back after an add.
            CurrentBackend.CurrentServer.Instance(contextHandle).CustomerMethods.DeleteCustomer(customerToDelete.AutoID);
            VMTools.Default.RefreshCustomers();
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_CUSTOMERDEL;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_DeleteCustomer;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            VMTools.Default.RefreshCustomers();
            return true;
        }
    }
}
