/*
 * A reversible command asks the server, chosen by the context handle, to bequeath the customer of
 * one node's package, and then refreshes that node. Execute and Undo both catch any exception from
 * the server call and return false without refreshing. Undo asks the server to undo the last
 * command carrying this command's action ID.
 */
using System;
using DalteRen;

namespace XTViewModel.VMCommand
{
    public class BequeathCustomerCommand : UICommand
    {
        protected UINode _node;

        public BequeathCustomerCommand(UINode node)
        {
            _node = node;
        }
        public bool Execute(int contextHandle)
        {
            var pm = CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods;
            try
            {
                pm.BequeathCustomer(_node.Package.AutoID);
            }
            catch (Exception)
            {
                return false;
            }
            // The refresh runs only after the server call returns, so a failed call leaves the
            // view as it was.
            _node.RefreshData(false, false);
            return true;
        }

        public bool Undo(int contextHandle)
        {
            try
            {
                CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            }
            catch (Exception)
            {
                return false;
            }
            _node.RefreshData(false, false);
            return true;
        }
        public string GetHeader()
        {
            return CommonStrings.Strings.Header_BequeathCustomer;
        }
        public short GetActionID()
        {
            return SharedConst.ACTION_BEQUEATHCUSTOMER;
        }
    }
}
