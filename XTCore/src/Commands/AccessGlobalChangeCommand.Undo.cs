/*
 * Lets a supervisor undo a change of global rights. ReadGlobalAccess turns an employee's loaded
 * global rights into a data contract, and _originalAccess keeps the earlier rights. Undo applies
 * them again through a new AccessControl and logs _newAccess as old data and the restored rights
 * as new data.
 */
using System.Security;
using DalteRen;
using DalteRen.DataContracts;
using XTCore.Access;

namespace XTCore.Commands
{
	public partial class AccessGlobalChangeCommand
	{
		/// <summary>
		/// The employee's global rights as read before the change.
		/// </summary>
		private AccessGlobalData _originalAccess;

		private static AccessGlobalData ReadGlobalAccess(int employeeID)
		{
			AccessControl accControl = new AccessControl(employeeID);
			accControl.FillAccessList();
			return accControl.GetDataContract();
		}

		public string Header
		{
			get { return CommonStrings.Strings.Header_AccessChange; }
		}

		public void Undo()
		{
			if (!_application.Access.IsSupervisor)
			{
				throw new SecurityException(CommonStrings.Strings.Error_Access);
			}
			new AccessControl(_employeeID).ApplyGlobalChanges(_originalAccess);
			_application.GetLog().AddLog(SharedConst.ACTION_CHANGEACCESS, "Undo AccessGlobalChangeCommand", Constants.DATATYPE_ACCESS, _employeeID,
				InterfaceTools.LogThis(_newAccess, typeof(AccessGlobalData)), InterfaceTools.LogThis(_originalAccess, typeof(AccessGlobalData)));
		}
	}
}
