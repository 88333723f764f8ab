/*
 * Wraps an attachment-type record using the Browse/Edit/Create states inherited from BaseObject.
 * Property setters go through CheckSetter, so they work only after Edit or on an object made with
 * the public constructor. Post then sends a create or an edit command chosen by state and returns
 * to Browse. Delete requires Browse state.
 */
using AttachmentsInterface.DataContracts;
using AttachmentsViewModel.VMCommand;
using AttachmentsViewModel.ViewModel;
using System;
using System.Runtime.InteropServices;
using XTBackend2.Helper;
using XTViewModel;

namespace XTBackend2.Classes
{
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [Guid("943631D3-0014-4BE2-8AAC-48D7B3FECCAC")]
    [ComVisible(true)]
    public class AttachmentType:BaseObject,Interfaces.IAttachmentType
    {
        private UIAttachmentType _data;

        
        /// <summary>
        /// The base constructor sets Browse first, and this constructor then switches to Create.
        /// Objects built internally from an existing record stay in Browse.
        /// </summary>
        public AttachmentType() : this((UIAttachmentType)null) {  _state = ObjectState.Create;}
        internal AttachmentType(UIAttachmentType data = null) {
            // AutoID -1 marks a type that is not yet on the server. AttachmentTypes.AddCategory
            // uses it to decide whether to Post.
            _data = data ?? new UIAttachmentType { AutoID = -1 };
        }
        internal UIAttachmentType UIAttachmentType { get { return _data; } }

        public string Name
        {
            get { return _data.Title; }
            set { CheckSetter(() => _data.Title = value); }
        }

        public string Description
        {
            get { return _data.Description; }
            set { CheckSetter(() => _data.Description = value); }
        }

        public string Memo
        {
            get { return _data.Memo; }
            set { CheckSetter(() => _data.Memo = value); }
        }

        public string Suffixes
        {
            get { return _data.Suffixes; }
            set { CheckSetter(()=>_data.Suffixes=value); }
        }

        public ErrInfo Delete()
        {
            // CheckBrowse runs outside the try, so calling Delete in Edit or Create state throws a
            // COMException instead of returning an ErrInfo.
            CheckBrowse();

            try
            {
                UIApplication.ExecuteCommand(new AttachmentTypeDeleteCommandUI(_data.AutoID));
            }
            catch (Exception ex)
            {
                return BackendTools.AssignExceptionToErrInfo(ex);
            }
            return new ErrInfo();
        }

        public int GetID()
        {
            return _data.AutoID;
        }

        /// <summary>
        /// Browse state sends no command and only resets state. If a command throws, base.Post is
        /// skipped, so the state stays Create or Edit for a retry or Cancel.
        /// </summary>
        public override ErrInfo Post()
        {
            try
            {
                if (_state == ObjectState.Create)
                {
                    UIApplication.ExecuteCommand(new AttachmentTypeCreateCommandUI(_data));
                    return base.Post();
                }
                if (_state == ObjectState.Edit)
                {
                    UIApplication.ExecuteCommand(new AttachmentTypeEditCommandUI(_data));
                    return base.Post();
                }
            }
            catch (Exception ex)
            {
                return BackendTools.AssignExceptionToErrInfo(ex);
            }
            return base.Post();
        }
        
    }
}
