/*
 * Holds Attachment wrappers for COM callers, built either from view-model records or from server
 * data contracts converted with UIAttachmentInfo.GetForData. Items are reached by position or file
 * name through the indexer, or by enumeration.
 */
using AttachmentsInterface.DataContracts;
using AttachmentsViewModel.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using XTViewModel;

namespace XTBackend2.Classes
{
    [ClassInterfaceAttribute(ClassInterfaceType.None)]
    [Guid("9EAA36CD-F705-4EEF-A90A-D5393F69718B")]
    [ComVisible(true)]
    public class AttachmentList : BaseCOM, Interfaces.IAttachmentList, IEnumerable
    {
        /// <summary>
        /// The field is protected so that Attachments can append to it and replace it on Refresh.
        /// </summary>
        protected List<Attachment> _attachments;

        public AttachmentList():this((IEnumerable<UIAttachmentInfo>)null){ }
        
        internal AttachmentList(IEnumerable<UIAttachmentInfo> data = null)
        {
            // Null data gives an empty list.
            _attachments = data != null ? data.Select(a => new Attachment(a)).ToList() : new List<Attachment>();
        }

        internal AttachmentList(IEnumerable<AttachmentInfoData> data)
        {
            // This overload has no null check, so data must not be null.
            _attachments = data.Select(a => new Attachment(UIAttachmentInfo.GetForData(a))).ToList();
        }

        public Attachment this[object index]
        {
            get { return getItem(index); }
        }

        public int Count
        {
            get { return _attachments.Count; }
        }

        public IEnumerator Enumerator
        {
            get { return _attachments.GetEnumerator(); }
        }

        public IEnumerator GetEnumerator()
        {
            return Enumerator;
        }

        private Attachment getItem(object index)
        {
            // Only a boxed int or string is matched exactly, so any other type, such as a long,
            // returns null. An int equal to Count or larger also returns null: with Count 2, index
            // 2 gives null.
            if (index.GetType() == typeof(int))
            {
                var i = Convert.ToInt32(index);
                if (i < _attachments.Count)
                    return _attachments[i];
            }
            if (index.GetType() == typeof(string))
            {
                // Returns the first attachment whose FileName equals the key exactly, which is
                // case-sensitive, or null if none does.
                return _attachments.FirstOrDefault(a => a.FileName == Convert.ToString(index));
            }
            return null;
        }
    }
}
