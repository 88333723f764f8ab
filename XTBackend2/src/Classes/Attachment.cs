/*
 * Wraps one attachment record for COM callers, reading its metadata straight from the record and
 * letting a few fields be edited in place. Delete, Lock, Unlock and Update pass command objects to
 * UIApplication.ExecuteCommand, while GetVersions and SaveTo read directly from the attachment
 * server at index 0. Every operation returns an ErrInfo: an empty one on success, or one built by
 * BackendTools.AssignExceptionToErrInfo when a call throws. Creator, LockedBy and Type build a new
 * wrapper on each read by searching the cached employee and attachment-type lists.
 */
using AttachmentsViewModel;
using AttachmentsViewModel.VMCommand;
using AttachmentsViewModel.ViewModel;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using XTBackend2.Helper;
using XTViewModel;

namespace XTBackend2.Classes
{
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [Guid("565E9BD0-A49D-4A8A-A385-AB2FB729E88F")]
    [ComVisible(true)]
    public class Attachment: BaseCOM, Interfaces.IAttachment
    {
        /// <summary>
        /// The wrapped record, which is never null after construction. Setters change only this
        /// in-memory record, and Update passes the same record to NewVersionCommandUI.
        /// </summary>
        private UIAttachmentInfo _data;

        public Attachment():this(null){ }
        internal Attachment(UIAttachmentInfo data = null) {
            // A null record becomes an empty one with AutoID -1, which Delete refuses as "Empty
            // attachment" because it only deletes IDs above 0.
            _data = data ?? new UIAttachmentInfo { AutoID = -1 };
        }
        public int AutoID
        {
            get { return _data.AutoID; }
        }

        public Employee Creator
        {
            // Matches EmployeeID against each cached employee's AutoID. If none matches,
            // FirstOrDefault gives null and that null goes into the Employee constructor.
            get { return new Employee(VMTools.Default.AllEmployees.FirstOrDefault(e => e.Employee.AutoID == _data.EmployeeID)); }
        }

        public int Version
        {
            get { return _data.VersionNr; }
        }


        public DateTime CheckinTime
        {
            get { return _data.StorageTime; }
        }

        public int FileSize
        {
            get { return (int)_data.FileSize; }
        }

        public bool Locked
        {
            // A nonzero CheckoutEmployeeID means the attachment is checked out, and 0 means it is
            // free.
            get { return _data.CheckoutEmployeeID != 0; }
        }

        public Employee LockedBy
        {
            // This is the same lookup as Creator, but by CheckoutEmployeeID. For an unlocked
            // attachment it searches for ID 0.
            get { return new Employee(VMTools.Default.AllEmployees.FirstOrDefault(e => e.Employee.AutoID == _data.CheckoutEmployeeID)); }
        }


        public string FileName
        {
            get { return _data.FileName; }
        }

        public AttachmentType Type
        {
            get { return new AttachmentType(VMAttTools.Default.AttachmentTypes.FirstOrDefault(at => at.AutoID == _data.FileTypeId)); }
            // Only the ID of the given type is stored, so value must not be null.
            set { _data.FileTypeId = value.GetID(); }
        }

        public string FileRemark
        {
            get { return _data.Remark; }
            set { _data.Remark = value; }
        }
        public string VersionRemark { get { return _data.VersionComment; } set { _data.VersionComment = value; } }

        public ErrInfo Delete()
        {
            // IDs of 0 or below, including the -1 of an empty record, are rejected without any
            // server call.
            if (_data.AutoID > 0)
            {
                try
                {
                    UIApplication.ExecuteCommand(new AttachmentDeleteCommandUI(_data.AutoID));
                }
                catch (Exception ex)
                {
                    return BackendTools.AssignExceptionToErrInfo(ex);
                }
            }
            else
            {
                return new ErrInfo(42,"Empty attachment",0,"");
            }
            return new ErrInfo();
        }

        public ErrInfo GetVersions(ref Interfaces.IAttachmentList versions)
        {
            try
            {
                // versions is replaced only on success. If the server call throws, the caller's
                // reference keeps its old value.
                versions = new AttachmentList(AttachmentsCurrentServer.Instance(0).Server.GetVersions(_data.AutoID));
            }
            catch (Exception ex)
            {
                return BackendTools.AssignExceptionToErrInfo(ex);
            }
            return new ErrInfo();
        }

        public ErrInfo Lock()
        {
            try
            {
                // Lock and Unlock send the same checkout command and differ only in this flag:
                // false here, true in Unlock.
                UIApplication.ExecuteCommand(new AttachmentsViewModel.VMCommand.AttachmentCheckoutCommandUI(_data.AutoID, false));
            }
            catch (Exception ex)
            {
                return BackendTools.AssignExceptionToErrInfo(ex);
            }
            return new ErrInfo();
        }

        public ErrInfo SaveTo(string path)
        {
            try
            {
                // The content is fetched by FileID, not AutoID. WriteAllBytes creates the target
                // or overwrites an existing file.
                var file = AttachmentsCurrentServer.Instance(0).Server.GetFile(_data.FileID);
                System.IO.File.WriteAllBytes(path, file);
            }
            catch (Exception ex)
            {
                return BackendTools.AssignExceptionToErrInfo(ex);
            }
            return new ErrInfo();
        }

        public ErrInfo Unlock()
        {
            try
            {
                UIApplication.ExecuteCommand(new AttachmentsViewModel.VMCommand.AttachmentCheckoutCommandUI(_data.AutoID, true));
            }
            catch (Exception ex)
            {
                return BackendTools.AssignExceptionToErrInfo(ex);
            }
            return new ErrInfo();
        }

        public ErrInfo Update(string filePath, string versionComment)
        {
            if (System.IO.File.Exists(filePath))
                try
                {
                    byte[] file = System.IO.File.ReadAllBytes(filePath);

                    // The record is updated before the command runs, and a failing command leaves
                    // these changes in place. For example, VersionNr 3 stays 4 even if
                    // ExecuteCommand throws.
                    _data.FileSize = file.LongLength;
                    _data.EmployeeID = VMTools.Default.UserID;
                    // The time is stored as UTC, and CheckinTime returns it unchanged.
                    _data.StorageTime = DateTime.UtcNow;
                    _data.VersionNr++;
                    _data.VersionComment = versionComment;
                    UIApplication.ExecuteCommand(new AttachmentsViewModel.VMCommand.NewVersionCommandUI(_data, file));
                }
                catch (Exception ex)
                {
                    return BackendTools.AssignExceptionToErrInfo(ex);
                }
            else
                return new ErrInfo(42, "File does not exists.", 0, "");
            return new ErrInfo();
        }
    }
}
