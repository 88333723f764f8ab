/*
 * Copies the parent package's start and target dates onto a node's package, sends the edited
 * package to the server, and refreshes the node. Execute and Undo act only when the node's list
 * data grants edit access and the node is not the root; otherwise they return false and change
 * nothing.
 */
using DalteRen;

namespace XTViewModel.VMCommand
{
    public class PackageInheritDatesCommandUI : UICommand
    {
        private UINode _node;

        public PackageInheritDatesCommandUI(UINode node)
        {
            _node = node;
        }

        public bool Execute(int contextHandle)
        {
            if (_node.ListData.AccessPackage.HasEditAccess && !(_node.isRoot))
            {
                // The dates are set on the node's own package object before EditPackage sends that
                // object to the server.
                _node.Package.StartDate = _node.Parent.Package.StartDate;
                _node.Package.TargetDate = _node.Parent.Package.TargetDate;
                CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods.EditPackage(_node.Package, _node.ListData, false, false);
                _node.RefreshData(false, false);
                return true;
            }
            return false;
        }

        public short GetActionID()
        {
            return SharedConst.ACTION_INHERITDATES;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_InheritDates;
        }

        public bool Undo(int contextHandle)
        {
            if (_node.ListData.AccessPackage.HasEditAccess && !(_node.isRoot))
            {
                // Undo requests the last edit-node action rather than the action ID that
                // GetActionID returns, and then forces a full refresh of the node.
                CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(SharedConst.ACTION_EDITNODE);
                _node.ForceRefresh();
                return true;
            }
            return false;
        }
    }
}
