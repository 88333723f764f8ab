/*
 * A reversible command creates a customer, together with its wage entries, on the server chosen by
 * the context handle, and then reloads the shared customer list. Undo asks the server to undo the
 * last customer-add action and reloads that list again.
 */
using System.Collections.Generic;
using DalteRen;
using DalteRen.DataContracts;

namespace XTViewModel.VMCommand
{
    public class CustomerAddCommandUI : UICommand
    {
        private CustomerData customerToAdd;
        private IEnumerable<WageData> wages;

        public CustomerAddCommandUI(CustomerData customer, IEnumerable<WageData> wages)
        {
            customerToAdd = customer;
            this.wages = wages;
        }

        public bool Execute(int contextHandle)
        {
            int customerID = CurrentBackend.CurrentServer.Instance(contextHandle).CustomerMethods.AddCustomer(customerToAdd, wages);
            // The server's new ID is written back into the object that was passed in, so any
            // caller still holding that customer sees its assigned AutoID.
            customerToAdd.AutoID = customerID;
            VMTools.Default.RefreshCustomers();
            return true;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_CUSTOMERADD;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_CustomerAdd;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            VMTools.Default.RefreshCustomers();
            return true;
        }
    }
}
