/*
 * Undoes a change of table rights. Only a supervisor may do it; the rights held in _originalAccess
 * are saved back, and the log records the changed rights as old data and the restored rights as
 * new data.
 */
using System.Security;
using DalteRen;
using DalteRen.DataContracts;

namespace XTCore.Commands
{
	public partial class AccessEntityChangeCommand
	{
		/// <summary>
		/// Writes back the rights read before the change.
		/// </summary>
		public void Undo()
		{
			if (!_app.Access.IsSupervisor)
			{
				throw new SecurityException(CommonStrings.Strings.Error_Access);
			}
			string logOldData = InterfaceTools.LogThis(_changedAccess.GetDataContract(), typeof(AccessEntityData));
			_originalAccess.SaveChanges();
			string logData = InterfaceTools.LogThis(_originalAccess.GetDataContract(), typeof(AccessEntityData));
			_app.GetLog().AddLog(SharedConst.ACTION_CHANGEACCESS, "Undo AccessEntityChangeCommand", Constants.DATATYPE_ACCESS, 0, logOldData, logData);
		}
	}
}
