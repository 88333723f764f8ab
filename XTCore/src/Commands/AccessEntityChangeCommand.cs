/*
 * Lets a supervisor replace one employee's column access rights for a single data type, then saves
 * them and writes an audit log entry. The constructor loads the employee's access list and builds
 * two column lists of the matching kind from it. It applies the incoming contract only to the
 * second list, so the first keeps the stored state for the log. Execute takes snapshots of both
 * lists, checks the supervisor flag of the current application user, then saves and logs.
 */
using XTCore.Access;

using DalteRen;
using XTModel;
using DalteRen.DataContracts;
using DalteRen.Enums;
using System.Security;

using XTDatabase;

namespace XTCore.Commands
{
	public partial class AccessEntityChangeCommand : ICommand
	{
		public AccColumnList _originalAccess;
		public AccColumnList _changedAccess;
		public XTApplication _app;

		#region Constructors
		public static AccessEntityChangeCommand Create(XTApplication app, DataType type, int employeeID, AccessEntityData data)
		{
			return new AccessEntityChangeCommand(app, type, employeeID, data);
		}

		public AccessEntityChangeCommand(XTApplication app, DataType type, int employeeID, AccessEntityData data)
		{
			// The ID is widened to long for AccessControl. FillAccessList runs before any column
			// list is built from access.
			AccessControl access = new AccessControl((long)employeeID);
			access.FillAccessList();

			switch (type)
			{
				case DataType.Customer:
					_originalAccess = new CustomerAccColumnList(access);
					_changedAccess = new CustomerAccColumnList(access);
					break;
				case DataType.Employee:
					_originalAccess = new StaffAccColumnList(access);
					_changedAccess = new StaffAccColumnList(access);
					break;
				case DataType.Package:
					_originalAccess = new PPAccColumnList(access);
					_changedAccess = new PPAccColumnList(access);
					break;
				case DataType.Session:
					_originalAccess = new SessionAccColumnList(access);
					_changedAccess = new SessionAccColumnList(access);
					break;
				case DataType.Cost:
					_originalAccess = new CostAccColumnList(access);
					_changedAccess = new CostAccColumnList(access);
					break;
			}


			_changedAccess.ApplyDataContract(data);
			_app = app;
		}
		#endregion

		#region ICommand Members

		public void Execute()
		{
			//Log Original
			string logOldData = InterfaceTools.LogThis(_originalAccess.GetDataContract());
			string logData = InterfaceTools.LogThis(_changedAccess.GetDataContract());

			// The check uses the logged-in user's rights, not the edited employee's. On failure it
			// throws before SaveChanges, so nothing is stored or logged.
			if (!_app.Access.IsSupervisor)
			{
				throw new SecurityException(CommonStrings.Strings.Error_Access);
			}
			_changedAccess.SaveChanges();


			_app.GetLog().AddLog(SharedConst.ACTION_CHANGEACCESS, "AccessEntityChangeCommand", Constants.DATATYPE_ACCESS, 0, logOldData, logData);
		}

		public string Header
		{
			get
			{
				return CommonStrings.Strings.Header_AccessChange;
			}
		}

		public short GetActionID()
		{
			return SharedConst.ACTION_CHANGETABLEACCESS;
		}

		#endregion
	}
}
