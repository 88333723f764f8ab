/*
 * Saves the node's package and its ListData on the server, passing the two bequeath flags for
 * employees and responsible to EditPackage, then reloads the node's data. Undo reverts the
 * server's last edit-node action and forces the node to refresh. The async forms make the server
 * call on a worker thread and refresh the tree after awaiting it.
 */
using System.Threading.Tasks;
using DalteRen;
using XTViewModel;

namespace XTViewModel.VMCommand
{
    public class PackageEditCommandUI : UICommand
    {
        /// <summary>
        /// Both flags are fixed at construction and passed unchanged on every Execute.
        /// </summary>
        protected bool _doBequeathEmps;

        protected bool _doBequeathResponsible;

        protected UINode _node;

        protected DalteRen.IPackageMethods _packageMethods;

        public PackageEditCommandUI(UINode node, bool doBequeathEmployees, bool doBequeathResponsible)
        {
            _node = node;

            _doBequeathEmps = doBequeathEmployees;
            _doBequeathResponsible = doBequeathResponsible;
        }

        public async Task<bool> ExecuteAsync(int contextHandle)
        {
            DalteRen.IPackageMethods packageMethods = CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods;

            // The package methods are fetched before Task.Run, so only the EditPackage call runs
            // off the calling thread.
            await Task.Run(() =>
            {
                packageMethods.EditPackage(_node.Package, _node.ListData, _doBequeathEmps, _doBequeathResponsible);
            });

            _node.RefreshData(false, false);
            return true;
        }

        public bool Execute(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods.EditPackage(_node.Package, _node.ListData, _doBequeathEmps, _doBequeathResponsible);
            _node.RefreshData(false, false);

            return true;
        }

        public short GetActionID()
        {
            return DalteRen.SharedConst.ACTION_EDITNODE;
        }

        public string GetHeader()
        {
            return CommonStrings.Strings.Header_EditNode;
        }

        public async Task<bool> UndoAsync(int contextHandle)
        {
            await Task.Run(() =>
            {
                CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            });
            _node.ForceRefresh();
            return true;
        }

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
            _node.ForceRefresh();
            return true;
        }
    }
}
