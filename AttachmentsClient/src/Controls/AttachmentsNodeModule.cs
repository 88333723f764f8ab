/*
 * Supplies a single, lazily created AttachmentsControl as a subject editor. Each GetUIControl call
 * points that same control at the newly selected reference before returning it, and the persist
 * methods forward to that same instance.
 */
using DalteRen.Modules;
using AttachmentsClient.Controls;

namespace AttachmentsClient.Controls
{
    public class AttachmentsNodeModule : IModuleUI
    {
        AttachmentsControl _control;
        /// <summary>
        /// The control is created on first use by any member, so calling LoadPersist or SavePersist
        /// before GetUIControl also creates it.
        /// </summary>
        AttachmentsControl Control
        {
            get
            {
                if (_control == null)
                {
                    _control = new AttachmentsControl();
                }
                return _control;
            }
        }

        public object GetUIControl(object reference, UIMode mode)
        {
            Control.SetReference(reference);
            return Control;
        }

        public string GetUIHeader(object reference)
        {
            return AttachmentStrings.Strings.Header_Attachments;
        }

        public string GetUIID()
        {
            return "AttachmentsNodeModule";
        }

        public void SaveChanges(object reference)
        {
        }

        UIType IModuleUI.GetType()
        {
            return UIType.SubjectEditor;
        }

        internal void LoadPersist()
        {
            Control.LoadPersist();
        }

        internal void SavePersist()
        {
            Control.SavePersist();
        }
    }
}
