/*
 * Exposes the attachments interface by handing each call to the attachments core. Adds, checkouts,
 * deletes and type edits run through XTCallHelper.ExecuteCommand with a command factory, the
 * session application and the core instance. Reads call the core instance or AttachmentType
 * directly. SetSessionData must be called first, because every member except IsAvailable and
 * GetAttachmentTypes uses the stored session.
 */
using System.Linq;
using AttachmentsCore;
using XTCore;

namespace AttachmentsCoreConnector
{
	public class AttachmentsCoreClient : AttachmentsInterface.IAttachments
	{
		/// <summary>
		/// Set only by SetSessionData. Until then it is null and is passed on as null.
		/// </summary>
		protected XTApplication _app;

		/// <summary>
		/// Looked up on each access through GetInstance with the current session. Nothing is cached
		/// in this class.
		/// </summary>
		protected AttachmentsApp AttApp
		{
			get { return AttachmentsApp.GetInstance(_app); }
		}

		public int AddAttachment(AttachmentsInterface.DataContracts.AttachmentInfoData info, byte[] fileData)
		{
			// The returned ID is read back from the same info object after the command runs, so it
			// is whatever value the command left in AutoID.
			XTCallHelper.ExecuteCommand(AttachmentsCore.Commands.AttachmentAddCommand.Create, _app, AttApp, info, fileData);
			return info.AutoID;
		}

		public int AddAttachmentType(AttachmentsInterface.DataContracts.AttachmentTypeData attachmentType)
		{
			XTCallHelper.ExecuteCommand(AttachmentsCore.Commands.AttachmentTypeCreateCommand.Create, _app, AttApp, attachmentType);
			return attachmentType.AutoID;
		}

		public void CheckoutAttachment(int attachmentID, bool undo)
		{
			XTCallHelper.ExecuteCommand(AttachmentsCore.Commands.AttachmentCheckoutCommand.Create, _app, AttApp, attachmentID, undo);
		}

		public void DeleteAttachment(int attachmentID)
		{
			XTCallHelper.ExecuteCommand(AttachmentsCore.Commands.AttachmentDeleteCommand.Create, _app, AttApp, attachmentID);
		}

		public void DeleteAttachmentType(int attachmentTypeId)
		{
			XTCallHelper.ExecuteCommand(AttachmentsCore.Commands.AttachmentTypeDeleteCommand.Create, _app, AttApp, attachmentTypeId);
		}

		public void EditAttachmentType(AttachmentsInterface.DataContracts.AttachmentTypeData attachmentType)
		{
			XTCallHelper.ExecuteCommand(AttachmentsCore.Commands.AttachmentTypeEditCommand.Create, _app, AttApp, attachmentType);
		}

		public System.Collections.Generic.IEnumerable<AttachmentsInterface.DataContracts.AttachmentTypeData> GetAttachmentTypes()
		{
			// Each type is cast to the contract type and passed through Clone. The employee,
			// session and node getters instead return the core's results as they come.
			return AttachmentsCore.Classes.AttachmentType.GetTypes().Select(t => ((AttachmentsInterface.DataContracts.AttachmentTypeData)t).Clone());
		}

		public System.Collections.Generic.IEnumerable<AttachmentsInterface.DataContracts.AttachmentInfoData> GetEmployeeAttachmentInfos(int employeeID)
		{
			return AttApp.GetEmployeeAttachments(employeeID);
		}

		public System.Collections.Generic.IEnumerable<AttachmentsInterface.DataContracts.AttachmentInfoData> GetSessionAttachmentInfos(int sessionID)
		{
			return AttApp.GetSessionAttachments(sessionID);
		}

		public byte[] GetFile(int fileID)
		{
			return AttApp.GetFile(fileID);
		}

		public System.Collections.Generic.IEnumerable<AttachmentsInterface.DataContracts.AttachmentInfoData> GetNodeAttachmentInfos(int nodeID, bool withParents)
		{
			return AttApp.GetNodeAttachments(nodeID, withParents);
		}

		public System.Collections.Generic.IEnumerable<AttachmentsInterface.DataContracts.AttachmentInfoData> GetVersions(int attachmentID)
		{
			return AttApp.GetAttachmentVersions(attachmentID).Select(at => ((AttachmentsInterface.DataContracts.AttachmentInfoData)at).Clone());
		}

		public bool IsAvailable()
		{
			// Static check that does not touch the session, so it works before SetSessionData.
			return AttachmentsApp.IsAvailable;
		}

		public void SetSessionData(object sessionData)
		{
			// `as` yields null for both a null argument and a wrong type. The field is overwritten
			// before the check, so a rejected call also clears any earlier session.
			_app = sessionData as XTApplication;

			if (_app == null)
			{
				throw new System.ArgumentException("SessionData object not correct.");
			}
		}
	}
}
