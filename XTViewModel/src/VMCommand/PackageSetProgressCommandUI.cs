/*
 * Sets a package's progress through the backend, then redraws the node. The progress value is not
 * written into the local package. The display depends on RefreshData(true) after both Execute and
 * Undo. Undo sends this command's action ID to the server's undo.
 */
using CommonStrings;
using DalteRen;
using XTViewModel;

namespace XTViewModel.VMCommand
{
    public class PackageSetProgressCommandUI : UICommand
    {
        private UINode _node;

        private int _progress;

        public PackageSetProgressCommandUI(UINode node, int progress)
        {
            _node = node;
            _progress = progress;
        }

        public bool Execute(int contextHandle)
        {
            var db = CurrentBackend.CurrentServer.Instance(contextHandle);

            db.PackageMethods.SetNodeProgress(_node.Package.AutoID, _progress);

            _node.RefreshData(true);

            return true;
        }

        public string GetHeader() => Strings.Header_SetNodeProgress;

        public short GetActionID() => SharedConst.ACTION_SETNODEPROGRESS;

        public bool Undo(int contextHandle)
        {
            CurrentBackend.CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());

            _node.RefreshData(true);

            return true;
        }
    }
}
