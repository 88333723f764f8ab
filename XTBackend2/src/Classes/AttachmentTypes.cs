/*
 * Collection of AttachmentType wrappers, indexed by position or by Name. AddCategory and
 * DeleteCategory keep the local list in step with the server. A new type, marked by ID -1, is
 * posted before it is added. Deletion runs the server command first and removes the item locally
 * only if no exception occurred.
 */
using AttachmentsInterface.DataContracts;
using AttachmentsViewModel;
using AttachmentsViewModel.VMCommand;
using AttachmentsViewModel.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using XTBackend2.Helper;
using XTViewModel;

namespace XTBackend2.Classes
{
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [Guid("92ED18AE-0DD6-4702-80CE-21A728DD278E")]
    [ComVisible(true)]
    public class AttachmentTypes : BaseCOM,Interfaces.IAttachmentTypes, IEnumerable
    {
        private List<AttachmentType> _attachmentTypes;

        public AttachmentTypes():this((IEnumerable<UIAttachmentType>)null){ }
        
        internal AttachmentTypes(IEnumerable<UIAttachmentType> data = null)
        {
            _attachmentTypes = data != null ? data.Select(at => new AttachmentType(at)).ToList() : new List<AttachmentType>();
        }

        public AttachmentType this[object index]
        {
            get { return getItem(index); }
        }

        public int Count
        {
            get { return _attachmentTypes.Count; }
        }

        public ErrInfo AddCategory(AttachmentType costCategory)
        {
            try
            {
                // Types that already have an ID are added without a server call. The list does not
                // check for duplicates, so adding the same object twice stores it twice.
                if (costCategory.GetID() == -1)
                {
                    // Post creates on the server only in Create state, which a type made with the
                    // public constructor starts in. A nonzero ErrNo returns early, and the type is
                    // not added.
                    ErrInfo posted = costCategory.Post();
                    if (posted.ErrNo != 0)
                        return posted;
                }
            }
            catch (Exception ex)
            {
                return BackendTools.AssignExceptionToErrInfo(ex);
            }
            _attachmentTypes.Add(costCategory);
            return new ErrInfo();
        }

        public ErrInfo DeleteCategory(AttachmentType costCategory)
        {
            try
            {
                // Unlike AttachmentType.Delete, this path does no Browse-state check.
                UIApplication.ExecuteCommand(new AttachmentTypeDeleteCommandUI(costCategory.GetID()));
            }
            catch (Exception ex)
            {
                return BackendTools.AssignExceptionToErrInfo(ex);
            }
            // List.Remove matches by Equals, which none of these classes override, so only the
            // same instance is removed.
            _attachmentTypes.Remove(costCategory);
            return new ErrInfo();
        }

        public IEnumerator Enumerator
        {
            get { return _attachmentTypes.GetEnumerator(); }
        }

        public IEnumerator GetEnumerator()
        {
            return Enumerator;
        }
        private AttachmentType getItem(object index)
        {
            // Only an exact int or string key matches. An int equal to Count or larger returns
            // null.
            if (index.GetType() == typeof(int))
            {
                var i = Convert.ToInt32(index);
                if (i < _attachmentTypes.Count)
                    return _attachmentTypes[i];
            }
            if (index.GetType() == typeof(string))
            {
                // Name maps to the record's Title, and the comparison is exact and case-sensitive.
                return _attachmentTypes.FirstOrDefault(cc => cc.Name == Convert.ToString(index));
            }
            return null;
        }

    }
}
