using System.Security;
using DalteRen;
using DalteRen.DataContracts;

namespace XTCore.Commands
{
	public partial class AccessNodeChangeCommand
	{
		/// <summary>
		/// Writes back the node rights read before the change (the read rights added to the parents
		/// and the rights cleared below the node stay as Execute left them).
		/// </summary>
		public void Undo()
		{
			UserPackage accessPackage = _app.GetUserPackage(_nodeID);
			if (!accessPackage.AccDescriptor.HasLocalAdminAccess())
			{
				throw new SecurityException(CommonStrings.Strings.Error_Access);
			}
			string logOldData = InterfaceTools.LogThis(_changedAccess.GetDataContract(), typeof(AccessEntityData));
			_originalAccess.SaveChanges();
			if (!accessPackage.IsRoot)
			{
				accessPackage.Parent.SetStrucTimeStamp();
			}
			else
			{
				_app.RefreshProjects(false);
			}
			string logData = InterfaceTools.LogThis(_originalAccess.GetDataContract(), typeof(AccessEntityData));
			_app.GetLog().AddLog(SharedConst.ACTION_EDITNODE, "Undo AccessNodeChangeCommand", Constants.DATATYPE_PACKAGE, _nodeID, logOldData, logData);
		}
	}
}
