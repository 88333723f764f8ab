using System;
using System.Security;
using System.Threading.Tasks;
using CommonStrings;
using CurrentBackend;
using DalteRen;
using DalteRen.DataContracts;

namespace XTViewModel.VMCommand 
{
	/// <summary>
	/// Undoable command that creates the package held by the node, under its parent or as a
	/// top-level project.
	/// </summary>
	public class PackageCreateCommandUI : UICommand
	{
		protected UINode _node;

		// ================================================================
        /// <summary>
        /// Creates a package, given by the arguments of the constructor.
        /// </summary>
        /// <param name="node">Node of the package, which will be created. Its parent (if any) is the package under which it will be hooked.</param>
		// ----------------------------------------------------------------
		public PackageCreateCommandUI(UINode node)
		{ _node = node; }


        // ================================================================
        /// <summary>
        /// Get the description for the action.
        /// Should be overridden.
        /// </summary>
        /// <returns></returns>
        // ----------------------------------------------------------------
        public string GetHeader()
		{
			return Strings.Header_PackageAdd;
		}


        // ================================================================
        /// <summary>
        /// All commands have an ID (in Common.SharedConst).
        /// Every command should return this id.
        /// </summary>
        /// <returns></returns>
		// ----------------------------------------------------------------
		public short GetActionID()
		{ return SharedConst.ACTION_CREATEPACKAGE; }


        // ================================================================
        /// <summary>
        /// Do the work in the server
        /// Should be overridden.
        /// </summary>
        /// <param name="contextHandle"></param>
        // ----------------------------------------------------------------
        public async Task<bool> ExecuteAsync(int contextHandle)
        {
			var packageMethods = CurrentServer.Instance(contextHandle).PackageMethods;
			// This stays -1 only if AddPackage throws, and then the assignment at the end is never
			// reached.
			int newPackageID = -1;

			if (_node.Parent != null)
			{
				// Add rights are checked on the parent package before any server call. On failure
				// nothing is created.
				if (!_node.Parent.ListData.AccessPackage.HasAddAccess) throw new SecurityException(Strings.Error_Access);
				// The server call runs off the calling thread. The lambda writes the new ID into
				// the captured local.
				await Task.Run(() => newPackageID = packageMethods.AddPackage(_node.Parent.Package.AutoID, _node.Package, _node.ListData));
				// The parent is marked as having children before SyncChilds, so the new child is
				// loaded.
				_node.Parent.Package.HasChilds = true;
                _node.Parent.SyncChilds();
            }
			else
            {
				// Top-level packages are governed by the column-level add right rather than by a
				// parent package.
				if (!LocalContext.Instance(contextHandle).Tools.Columns.PackageColumns.HasAddAccess) throw new SecurityException(Strings.Error_Access);
				// -1 as the parent ID marks a top-level package for AddPackage.
				await Task.Run(() =>  newPackageID = packageMethods.AddPackage(-1, _node.Package, _node.ListData));
				RootNode.GetInstance(contextHandle).SyncProjects();
            }
            // The ID is set only after the node lists have been synced.
            _node.Package.AutoID = newPackageID;
            return true;
		}


	    public async Task<bool> UndoAsync(int contextHandle)
	    {
			// Only a parent is refreshed. After undoing a top-level creation, the project list is
			// not resynced here.
			await Task.Run(() => CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID()));
			if (_node.Parent != null) _node.Parent.ForceRefresh();
			return true;
	    }

        /// <summary>
        /// Do the work in the server
        /// Should be overridden.
        /// </summary>
        /// <param name="contextHandle"></param>
        // ----------------------------------------------------------------
        public bool Execute(int contextHandle)
		{
			var packageMethods = CurrentServer.Instance(contextHandle).PackageMethods;
			int newPackageID = -1;

			if (_node.Parent != null)
			{
				if (!_node.Parent.ListData.AccessPackage.HasAddAccess) throw new SecurityException(Strings.Error_Access);
				newPackageID = packageMethods.AddPackage(_node.Parent.Package.AutoID, _node.Package, _node.ListData);
				_node.Parent.Package.HasChilds = true;
                _node.Parent.SyncChilds();
            }
			else
            {
				if (!LocalContext.Instance(contextHandle).Tools.Columns.PackageColumns.HasAddAccess) throw new SecurityException(Strings.Error_Access);
                newPackageID = packageMethods.AddPackage(-1, _node.Package, _node.ListData);
				RootNode.GetInstance(contextHandle).SyncProjects();
            }
            _node.Package.AutoID = newPackageID;
            return true;
		}


        /// <summary>
        /// Call the corresponding undo function of the server.
        /// Should be overridden.
        /// </summary>
        /// <param name="contextHandle"></param>
        /// <returns></returns>
        // ----------------------------------------------------------------
        public bool Undo(int contextHandle)
		{
			CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
			if (_node.Parent != null) _node.Parent.ForceRefresh();
			return true;
		}
	}
}
