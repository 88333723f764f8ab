using System.Collections.Generic;
using CommonStrings;
using CurrentBackend;
using DalteRen;

namespace XTViewModel.VMCommand 
{
	/// <summary>
	/// Undoable command that hands the given employee and group editors of a package down to its
	/// sub-packages on the server.
	/// </summary>
	public class PackageBequeathEditorsCommandUI : UICommand
	{
		private UINode _node;
		private IEnumerable<int> _employeeIDs;
		private IEnumerable<int> _groupIDs;

		// ================================================================
        /// <summary>
        /// Bequeaths the given editors (employees and groups) of a package.
        /// </summary>
        /// <param name="node">Package, whose editors will be bequeathed</param>
		/// <param name="employeeIDs">IDs of the employees</param>
		/// <param name="groupIDs">IDs of the groups</param>
		// ----------------------------------------------------------------
		public PackageBequeathEditorsCommandUI(UINode node, IEnumerable<int> employeeIDs, IEnumerable<int> groupIDs)
		{
			_node = node;
			// The sequences are stored unevaluated. A deferred query would only be enumerated when
			// Execute runs.
			_employeeIDs = employeeIDs;
			_groupIDs = groupIDs;
		}


        // ================================================================
        /// <summary>
        /// Do the work in the server
        /// Should be overridden.
        /// </summary>
        /// <param name="contextHandle"></param>
        // ----------------------------------------------------------------
        public bool Execute(int contextHandle)
		{
			CurrentServer.Instance(contextHandle).PackageMethods.BequeathEmployeesGroups(_node.Package.AutoID, _employeeIDs, _groupIDs);
			// The refresh runs after the server call so that the sub-packages show the inherited
			// editors.
			_node.RefreshData(true, true);
            return true;
		}


        /// <summary>
        /// All commands have an ID (in Common.SharedConst).
        /// Every command should return this id.
        /// </summary>
        /// <returns></returns>
		// ----------------------------------------------------------------
		public short GetActionID()
		{ return SharedConst.ACTION_BEQUEATHEMPLOYEES; }


        /// <summary>
        /// Get the description for the action.
        /// Should be overridden.
        /// </summary>
        /// <returns></returns>
        // ----------------------------------------------------------------
        public string GetHeader()
		{
			return Strings.Header_BequeathEditors;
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
			// Undo reverts the most recent server command with this action ID and then reloads the
			// same subtree. That only matches if no other command of this kind came in between.
			CurrentServer.Instance(contextHandle).Server.UndoLastCommand(GetActionID());
			_node.RefreshData(true, true);
			return true;
		}
	}
}
