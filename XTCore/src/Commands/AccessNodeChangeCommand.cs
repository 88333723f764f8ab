/*
 * Changes one employee's access code on a package tree node and keeps the tree around it
 * consistent. The constructor loads the node's descriptor twice for that employee and applies the
 * incoming contract only to the second copy, so the first stays the pre-edit state for the log.
 * Execute fetches the node again and requires local admin rights on it. It then saves the new
 * descriptor and bumps a structure timestamp. Next it grants read access on each ancestor that
 * lacks it, and clears all descendants' codes when the new type is empty.
 */
using XTCore.Access;
using DalteRen;
using XTModel;
using DalteRen.DataContracts;
using System.Security;
using XTDatabase;

namespace XTCore.Commands
{
	public partial class AccessNodeChangeCommand : ICommand
	{
		#region Fields
		protected AccessPackage _originalAccess;
		protected AccessPackage _changedAccess;

		protected int _nodeID;
		protected XTApplication _app;
		#endregion

		#region Constructors
		protected AccessControl _accessControl;


		public static AccessNodeChangeCommand Create(XTApplication app, int employeeID, int nodeID, AccessEntityData data)
		{
			return new AccessNodeChangeCommand(app, employeeID, nodeID, data);
		}

		public AccessNodeChangeCommand(XTApplication app, int employeeID, int nodeID, AccessEntityData data)
		{
			_accessControl = new AccessControl(employeeID);
			_accessControl.FillAccessList();

			_originalAccess = app.GetUserPackage(nodeID).GetAccDescriptor(_accessControl);
			_changedAccess = app.GetUserPackage(nodeID).GetAccDescriptor(_accessControl);

			_changedAccess.ApplyDataContract(data);
			_app = app;
			_nodeID = nodeID;
		}
		#endregion

		/// <summary>
		/// Depth-first walk: every descendant of node, at any depth, gets its nodeCode emptied and
		/// saved for the same employee. A leaf has no Childs, which ends the recursion.
		/// </summary>
		public void RemoveAccFromChilds(UserPackage node)
		{
			foreach (UserPackage child in node.Childs)
			{
				AccessPackage childAccess = child.GetAccDescriptor(_accessControl);

				childAccess.nodeCode = string.Empty;
				childAccess.SaveChanges();

				//recurse
				RemoveAccFromChilds(child);
			}
		}

		#region ICommand Members
		public void Execute()
		{
			//Refresh node from database to avoid changes since the last time we have edited
			UserPackage accessPackage = _app.GetUserPackage(_nodeID);

			//Log original access
			string logOldData = InterfaceTools.LogThis(_originalAccess.GetDataContract(), typeof(AccessEntityData));

			if (!accessPackage.AccDescriptor.HasLocalAdminAccess())
			{
				throw new SecurityException(CommonStrings.Strings.Error_Access);
			}

			//Save access of entity
			_changedAccess.SaveChanges();

			//Set new Strucstamp
			if (!accessPackage.IsRoot)
			{
				accessPackage.Parent.SetStrucTimeStamp();
			}
			else
			{
				_app.RefreshProjects(false);
			}


			//Parenttree should always have read rights
			UserPackage parent = accessPackage;
			// The walk starts at the edited node but checks only its ancestors. For a node C under
			// B under root A, the loop tests B, then A, and stops once parent is A.
			while (!parent.IsRoot)
			{
				AccessPackage parentAcc = parent.Parent.GetAccDescriptor(_accessControl);

				if (!parentAcc.HasReadAccess())
				{
					parentAcc.nodeCode += Constants.ACC_READ;
					parentAcc.SaveChanges();
				}

				parent = parent.Parent;
			}

			if (_changedAccess.typ == string.Empty)
			{
				RemoveAccFromChilds(accessPackage);
			}

			//log new data
			string logData = InterfaceTools.LogThis(_changedAccess.GetDataContract(), typeof(AccessEntityData));
			_app.GetLog().AddLog(SharedConst.ACTION_EDITNODE, "AccessNodeChangeCommand", Constants.DATATYPE_PACKAGE, _nodeID, logOldData, logData);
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
			return SharedConst.ACTION_EDITNODERIGHTS;
		}

		#endregion
	}
}
