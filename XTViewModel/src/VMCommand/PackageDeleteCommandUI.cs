/*
 * Deletes a package node on the server through the package methods of the given context, then
 * refreshes the tree around it. Undo asks the server to revert its last delete-node action and
 * refreshes the parent. Each step has a blocking form and an async form; the async forms run the
 * server call on a worker thread before touching the tree.
 */
using System.Threading.Tasks;
using DalteRen;
using XTViewModel;

namespace XTViewModel.VMCommand
{
    public class PackageDeleteCommandUI : UICommand
    {
        private UINode _nodeToDelete;
        public PackageDeleteCommandUI(UINode nodeToDelete)
        {
            _nodeToDelete = nodeToDelete;
        }

        public async Task<bool> ExecuteAsync(int contextHandle)
        {
            DalteRen.IPackageMethods packageMethods = CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods;
            await Task.Run(() => { packageMethods.DeletePackage(_nodeToDelete.Package.AutoID); });
            SyncTree(contextHandle);
            return true;
        }

        public void SyncTree(int contextHandle = 0)
        {
            // When the node has no parent, the root's project list for that context is resynced
            // instead.
            if (_nodeToDelete.Parent != null)
                _nodeToDelete.Parent.SyncChilds(false);
            else
                RootNode.GetInstance(contextHandle).SyncProjects();
        }

        public bool Execute(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods.DeletePackage(_nodeToDelete.Package.AutoID);
            SyncTree(contextHandle);
            return true;
        }

        public short GetActionID()
        {
            return DalteRen.SharedConst.ACTION_DELETENODE;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_DeleteNode;
        }

        public async Task<bool> UndoAsync(int contextHandle)
        {
            await Task.Run(() =>
            {
                CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            });
            // If there is no parent, nothing is refreshed after undo.
            _nodeToDelete.Parent?.ForceRefresh();
            return true;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            _nodeToDelete.Parent?.ForceRefresh();
            return true;
        }
    }
}
