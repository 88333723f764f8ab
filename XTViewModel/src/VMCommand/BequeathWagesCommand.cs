/*
 * Asks the server, through the package methods of the context's server instance, to pass this
 * node's package wages down to its children, then refreshes the node. Undo asks the server to undo
 * its last wages-bequeath action and refreshes the node again.
 */
using System;
using DalteRen;

namespace XTViewModel.VMCommand
{
    /// <summary>
    /// Passes the package's wages down to its child packages on the server.
    /// </summary>
    public class BequeathWagesCommand : UICommand
    {
		protected UINode _node;

		public BequeathWagesCommand(UINode node)
		{
			_node = node;
		}
		public bool Execute(int contextHandle)
		{
            var pm = CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods;
            try
            {
                // A failure here returns false before the refresh runs, so the node keeps showing
                // its old data.
                pm.BequeathWages(_node.Package.AutoID);
            }
            catch (Exception)
            {
                return false;
            }
            _node.RefreshData(false, false);
            return true;
		}
		public bool Undo(int contextHandle)
		{
			// Undo does not catch exceptions.
			CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
			_node.RefreshData(false, false);
			return true;
		}
		public string GetHeader()
		{
			return CommonStrings.Strings.Header_BequeathWages;
		}
		public short GetActionID()
		{
			return SharedConst.ACTION_BEQUEATHWAGES;
		}
	}
}
