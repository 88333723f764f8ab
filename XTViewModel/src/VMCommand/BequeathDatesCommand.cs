/*
 * A reversible command asks the server, chosen by the context handle, to bequeath the dates of one
 * node's package, and then refreshes that node. Undo asks the server to undo the last command with
 * this action ID and returns false if that call throws.
 */
using System;
using DalteRen;

namespace XTViewModel.VMCommand
{
    public class BequeathDatesCommand : UICommand
    {
        protected UINode _node;

        public BequeathDatesCommand(UINode node)
        {
            _node = node;
        }
        public bool Execute(int contextHandle)
        {
            // Execute catches nothing, so an exception from the server call reaches the caller and
            // skips the refresh.
            var pm = CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods;
            pm.BequeathDates(_node.Package.AutoID);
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
            return CommonStrings.Strings.Header_BequeathDates;
        }
        public short GetActionID()
        {
            return SharedConst.ACTION_BEQUEATHDATES;
        }
    }
}
