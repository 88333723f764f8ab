using AttachmentsInterface.DataContracts;
using System.Linq;
using DalteRen;
using XTViewModel;

namespace AttachmentsViewModel.ViewModel
{
    /// <summary>
    /// UI class wrapper for the AttachmentInfoData.
    /// </summary>
    public class UIAttachmentInfo: AttachmentInfoData
    {
        /// <summary>
        /// Gets a UI-specific scaled value for FileSize.
        /// </summary>
        public string FileSizeUI
        {
            get
            {
                return InterfaceTools.FileSizeToString(FileSize);
            }
        }

        /// <summary>
        /// Given an attachment data object, creates a UI attachment info wrapper for it.
        /// </summary>
        /// <param name="data">The object to wrap.</param>
        /// <returns>An UI attachment information object.</returns>
        public static UIAttachmentInfo GetForData(AttachmentInfoData data)
        {
            return InterfaceTools.GetDownCastedClone(data, typeof(AttachmentInfoData), typeof(UIAttachmentInfo)) as UIAttachmentInfo;
        }

        public string EditorName
        {
            get
            {
                // SingleOrDefault throws if two employees share this ID; when no employee matches,
                // the result is an empty string rather than null.
                return VMTools.Default.AllEmployees.SingleOrDefault(em => em.Employee.AutoID == EmployeeID)
                    ?.Employee?.DisplayName ?? string.Empty;
            }
        }

        public string CheckedOutName
        {
            get
            {
                // The same lookup as EditorName but by checkout employee, so when nothing is
                // checked out the result is an empty string.
                return VMTools.Default.AllEmployees.SingleOrDefault(em => em.Employee.AutoID == CheckoutEmployeeID)
                    ?.Employee?.DisplayName ?? string.Empty;
            }
        }

        /// <summary>
        /// Uses the file name and file type to assign an attachment type, blind to what was provided before.
        /// </summary>
        public void DeductFileType()
        {
            // Removing every dot turns "report.PDF" into "PDF"; a name with no extension gives an
            // empty string, which matches only an empty suffix.
            var extension = System.IO.Path.GetExtension(FileName).Replace(".", "");

            // The first type whose suffix list contains the extension wins, so the order of the
            // types decides any overlap.
            foreach (var type in VMAttTools.Default.AttachmentTypes)
            {
                // Both sides are lower-cased, so "PDF" matches "pdf".
                if (type.SuffixList.Select((string s) => s.ToLowerInvariant()).Contains(extension.ToLowerInvariant()))
                {
                    FileTypeId = type.AutoID;
                    // If nothing matches, FileTypeId keeps its previous value.
                    return;
                }
            }
        }
    }
}
