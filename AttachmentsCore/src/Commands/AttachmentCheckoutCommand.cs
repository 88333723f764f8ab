/*
 * Marks the newest version of an attachment as being edited by the login user, or clears that
 * mark, through CHECKOUTEMPID. The undo flag chooses which of the two Execute performs, and Undo
 * performs the other.
 */
using System;
using System.Linq;
using System.Security;
using AttachmentsCore.Classes;
using AttachmentsInterface.DataContracts;
using XTCore.Commands;
using DalteRen;
using XTModel;

namespace AttachmentsCore.Commands
{
    public class AttachmentCheckoutCommand : ICommand
    {
        private const short LogActionCheckout = 4808;
        private const short LogActionCheckin = 4809;

        private bool _undo;
        private AttachmentsApp _app;
        private int _attID;

        public static AttachmentCheckoutCommand Create(AttachmentsApp app, int attachmentID, bool undo) {
            return new AttachmentCheckoutCommand(app, attachmentID, undo);
        }

        public AttachmentCheckoutCommand(AttachmentsApp app, int attachmentID, bool undo)
        {
            _undo = undo;
            _app = app;
            _attID = attachmentID;
        }

        public string Header {
            get {
                if(!_undo)
                    return AttachmentStrings.Strings.Caption_StartEdit;
                return AttachmentStrings.Strings.Caption_CancelEdit;
            }
        }

        /// <summary>
        /// Without edit rights, only a supervisor clearing the mark may go on. A mark held by
        /// another user blocks both directions unless the login user is a supervisor. The change is
        /// saved at once.
        /// </summary>
        private void PerformOperation(bool undo)
        {
            var context = XTDatabase.XTDatabase.GetContext();
            ATTACHMENT att = context.ATTACHMENT.SingleOrDefault(att2 => att2.AUTOID == _attID && att2.ISNEWEST == "Y");
            if (!_app.CanEdit(new AttachmentInfo(att), context))
                if (!undo || !_app.XTApp.Access.IsSupervisor)
                    throw new SecurityException(CommonStrings.Strings.Error_Access);
            if (!_app.XTApp.Access.IsSupervisor && att.CHECKOUTEMPID > 0 && att.CHECKOUTEMPID != _app.XTApp.LoginUser.AutoID)
                throw new ApplicationException(AttachmentStrings.Strings.Error_AttachmentCheckedOut);
            if (undo) {
                att.CHECKOUTEMPID = null;
            } else {
                att.CHECKOUTEMPID = _app.XTApp.LoginUser.AutoID;
            }
            context.SaveChanges();
        }

        public void Execute() {
            PerformOperation(_undo);
        }

        /// <summary>
        /// The code follows the direction chosen at construction: checkout when _undo is false,
        /// checkin otherwise.
        /// </summary>
        public short GetActionID()
        {
            if(!_undo)
                return LogActionCheckout;
            return LogActionCheckin;
        }

        public void Undo() {
            PerformOperation(!_undo);
        }
    }
}
