using System;
using System.Collections;
using System.Runtime.InteropServices;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    /// <summary>
    /// Inherits Count, the indexer and the enumerator from IAttachmentList.
    /// </summary>
    [ComVisible(true), Guid("ECBAD7FE-4CBE-43AF-B2E3-619E903E627D"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAttachments : IAttachmentList, IEnumerable
    {
        /// <summary>
        /// adds a new attachment from a given file path and filename
        /// </summary>
        /// <param name="filePath">the physical path to add</param>
        /// <param name="fileName">the desired name within the system</param>
        /// <param name="attachmentType">atachmentType object</param>
        /// <param name="remark">a file remark</param>
        /// <param name="memo">a memo to the attachment</param>
        /// <param name="versionMemo">comment to the first version</param>
        [DispId(213)]
        ErrInfo AddAttachment(string filePath, string fileName, AttachmentType attachmentType, string remark, string memo, string versionMemo);

        /// <summary>
        /// refreshes the list of attachments to the server data
        /// </summary>
        /// <returns></returns>
        [DispId(301)]
        void Refresh();
    }
}
