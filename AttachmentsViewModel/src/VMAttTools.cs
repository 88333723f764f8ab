using AttachmentsInterface.DataContracts;
using AttachmentsViewModel.ViewModel;
using System.Collections.Generic;
using System.Linq;

namespace AttachmentsViewModel
{
    /// <summary>
    /// UI wrapper that stores information about attachments, such as the types of attachments available.
    /// </summary>
    public class VMAttTools
    {
        public static VMAttTools _defaultInstance = new VMAttTools();
        private List<UIAttachmentType> _typeStore;
        private int _handle;

        public static VMAttTools Default
        {
            get { return _defaultInstance; }
        }

        /// <summary>
        /// Gets stored attachment types.
        /// Switches to the server if there is no data locally.
        /// </summary>
        /// <returns>An UI collection of the currently stored attachment types.</returns>
        public IEnumerable<UIAttachmentType> AttachmentTypes
        {
            get
            {
                // Loaded from the server only once; later reads return this cached list until
                // Refresh clears it.
                if (_typeStore == null)
                {
                    // The handle is never assigned, so this always asks the default server
                    // instance.
                    _typeStore = AttachmentsCurrentServer.Instance(_handle).Server.GetAttachmentTypes()
                        .Select((AttachmentTypeData type) =>
                        {
                            return UIAttachmentType.GetForData(type);
                        }).ToList();
                }
                return _typeStore;
            }
        }

        /// <summary>
        /// Empties the current list of types 
        /// and forces a query from the server.
        /// </summary>
        public void Refresh()
        {
            // Call this after any change to types on the server, or readers keep seeing the old
            // list.
            _typeStore = null;
        }
    }
}
