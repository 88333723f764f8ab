using System;
using CommonStrings;
using CurrentBackend;
using DalteRen;

namespace XTViewModel.VMCommand 
{
	/// <summary>
	/// Undoable command that has the server recalculate the dates of a package from its children,
	/// then refreshes that node.
	/// </summary>
	public class PackageAdjustDatesCommandUI : UICommand
	{
		protected UINode _node;

		// ================================================================
        /// <summary>
        /// Adjust Package dates according to the values in child.
        /// Affects one or more child packages.
        /// </summary>
        /// <param name="node">The parent package. other Packages will be calculated accordingly.</param>
		// ----------------------------------------------------------------
		public PackageAdjustDatesCommandUI(UINode node)
		{ _node = node; }



        /// <summary>
        /// Do the work in the server
        /// Should be overridden.
        /// </summary>
        /// <param name="contextHandle"></param>
        // ----------------------------------------------------------------
        public bool Execute(int contextHandle)
		{
			CurrentServer.Instance(contextHandle).PackageMethods.AdjustDates(_node.Package.AutoID);
			_node.RefreshData(false, true);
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
			// A failed server undo is returned as false and the node is not refreshed, so the
			// caller can leave the command on its stack.
			try
			{
				CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
			}
			catch (Exception)
			{
				return false;
			}
			_node.RefreshData(false, true);
			return true;
		}

		// ----------------------------------------------------------------------------------------
        #region interface implementations
        // ----------------------------------------------------------------------------------------

        /// <summary>
        /// Get the description for the action.
        /// Should be overridden.
        /// </summary>
        /// <returns></returns>
        // ----------------------------------------------------------------
        public string GetHeader()
		{
			return Strings.Header_AdjustDates;
		}


        /// <summary>
        /// All commands have an ID (in Common.SharedConst).
        /// Every command should return this id.
        /// </summary>
        /// <returns></returns>
		// ----------------------------------------------------------------
		public short GetActionID()
		{ return SharedConst.ACTION_ADJUSTDATES; }


        #endregion
	}
}
