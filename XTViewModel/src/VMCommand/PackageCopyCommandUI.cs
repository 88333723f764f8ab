/*
 * Copies one node's package under a target package, or to the top level when the target is null,
 * and then resyncs the affected children on the given dispatcher. Execute returns false without
 * calling the server when there is no node to copy. Otherwise it stores the ID the server returns
 * in CopyID. Undo does nothing and reports false.
 */
using DalteRen;
using System.Windows.Threading;

namespace XTViewModel.VMCommand
{
    public class PackageCopyCommandUI : UICommand
    {
		protected UINode _target;
		protected TreeNodeBase _oldParent;
		protected UINode _nodeToCopy;
		protected bool _copyAccess;
		protected Dispatcher _dispatcher;

		public PackageCopyCommandUI(UINode target, UINode nodeToCopy, bool copyAccess, Dispatcher dispatcher)
		{
			_target = target;
			_nodeToCopy = nodeToCopy;
			_copyAccess = copyAccess;
            _dispatcher = dispatcher;
		}
		public bool Execute(int contextHandle)
		{
			if (_nodeToCopy == null)
			{
				return false;
			}

            UINode targetNode = null;
            int newarentID;
            // A null target means a top-level copy, which is sent to the server with -1 as the
            // parent ID.
            if (_target == null)
            {
                newarentID = -1;
            }
            else
            {
                targetNode = _target;
                newarentID = targetNode.Package.AutoID;
            }

            var pm = CurrentBackend.CurrentServer.Instance(contextHandle).PackageMethods;
            CopyID = pm.CopyPackage(newarentID, _nodeToCopy.Package.AutoID, _copyAccess);
            // The resync is handed to the dispatcher through RunOrInvoke. A top-level copy resyncs
            // the projects of the root for this context instead of a target node's children.
            _dispatcher.RunOrInvoke(() =>
            {
                if (targetNode != null)
                {
                    targetNode.SyncChilds(false);
                }
                else
                {
                    RootNode.GetInstance(contextHandle).SyncProjects();
                }

                // The parent of the copied node is also resynced; a node without a parent is
                // skipped.
                _nodeToCopy.Parent?.SyncChilds(false);
            });
            return true;
		}
		public bool Undo(int contextHandle)
		{
			return false;
		}
		public string GetHeader()
		{
			return CommonStrings.Strings.Header_CopyNode;
		}
		public short GetActionID()
		{
			return SharedConst.ACTION_COPYNODE;
		}

        /// <summary>
        /// Holds the ID returned by CopyPackage. It stays at the default 0 until an Execute call
        /// reaches the server.
        /// </summary>
        public int CopyID { get; set; }
    }
}
