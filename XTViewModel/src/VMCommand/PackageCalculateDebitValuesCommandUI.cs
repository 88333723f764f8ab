using CommonStrings;
using CurrentBackend;
using DalteRen;

namespace XTViewModel.VMCommand 
{
	/// <summary>
	/// Undoable command that either calculates planned hour values for every package below the node
	/// or sets them to zero.
	/// </summary>
	public class PackageCalculateDebitValuesCommandUI : UICommand
	{
		private UINode _node;
        private bool _setToZero;

		// ================================================================
        /// <summary>
        /// Calculates debit values of all packages below the given package.
        /// </summary>
        /// <param name="node">our package.</param>
        /// <param name="setToZero">if set, DebitHourValue is set to 0</param>
		// ----------------------------------------------------------------
		public PackageCalculateDebitValuesCommandUI(UINode node, bool setToZero)
		{
			_node = node;
            _setToZero = setToZero;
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
            // The flag chooses between calculating and clearing.
            CurrentServer.Instance(contextHandle).PackageMethods.CalcDebitValues(_node.Package.AutoID, _setToZero);
			_node.RefreshData(true, true);
            return true;
		}

        // ================================================================
        /// <summary>
        /// Get the description for the action.
        /// Should be overridden.
        /// </summary>
        /// <returns></returns>
        // ----------------------------------------------------------------
        public string GetHeader()
        {
		    // The header follows the same flag, so the undo list tells the two modes apart. Both
		    // modes share one action ID.
		    return _setToZero ? Strings.Header_SetDebitToZero : Strings.Header_CalculateDebitValues;
        }

        /// <summary>
        /// All commands have an ID (in Common.SharedConst).
        /// Every command should return this id.
        /// </summary>
        /// <returns></returns>
        // ----------------------------------------------------------------
        public short GetActionID()
		{ return SharedConst.ACTION_CALCDEBITHOURS; }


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
			_node.RefreshData(true, true);
			return true;
		}
	}
}
