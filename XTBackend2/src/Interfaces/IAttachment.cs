using System;
using System.Runtime.InteropServices;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    /// <summary>
    /// The DispIds form the dispatch contract for late-bound clients; changing them breaks existing
    /// scripts.
    /// </summary>
    [ComVisible(true), Guid("E113CFC2-63BF-4DA0-A42B-CCE23079BC91"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAttachment
    {
        #region properties
        /// <summary>
        /// returns the employee who has updated the attachment
        /// </summary>
        [DispId(201)]
        Employee Creator { get; }

        /// <summary>
        /// returns the current version of the attachment
        /// </summary>
        [DispId(202)]
        int Version { get; }

        /// <summary>
        /// returns the last checkin time
        /// </summary>
        [DispId(203)]
        DateTime CheckinTime { get; }

        /// <summary>
        /// gets/sets the attachment type.
        /// </summary>
        [DispId(204)]
        AttachmentType Type { get; set; }

        /// <summary>
        /// gets/sets a comment
        /// </summary>
        [DispId(205)]
        string FileRemark { get; set; }

        /// <summary>
        /// gets/sets a comment to the current version
        /// </summary>
        [DispId(206)]
        string VersionRemark { get; set; }

        /// <summary>
        /// returns the file size of the current version
        /// </summary>
        [DispId(207)]
        int FileSize { get; }

        /// <summary>
        /// returns false when file is unlocked. read-only
        /// </summary>
        [DispId(208)]
        bool Locked { get; }

        /// <summary>
        /// returns the employee who has locked the file. read-only
        /// </summary>
        [DispId(209)]
        Employee LockedBy { get; }
        #endregion properties

        #region methods

        /// <summary>
        /// returns the a list of versions of the attachment
        /// </summary>
        /// <param name="versions">versions to be returned</param>
        [DispId(210)]
        ErrInfo GetVersions(ref IAttachmentList versions);

        /// <summary>
        /// saves the current version to the given disk location
        /// </summary>
        /// <param name="path">path and filename for saving the file</param>
        [DispId(211)]
        ErrInfo SaveTo(string path);

        /// <summary>
        /// locks the file for filesystem based updates
        /// </summary>
        [DispId(212)]
        ErrInfo Lock();

        /// <summary>
        /// unlocks the file
        /// </summary>
        /// <returns></returns>
        [DispId(213)]
        ErrInfo Unlock();

        /// <summary>
        /// inports a new version of the attachment from the given path and assigns the given versionComment
        /// </summary>
        /// <returns></returns>
        [DispId(214)]
        ErrInfo Update(string filePath, string versionComment);

        /// <summary>
        /// deletes the attachment
        /// </summary>
        /// <returns></returns>
        [DispId(215)]
        ErrInfo Delete();
        #endregion methods
        [DispId(216)]
		string FileName { get; }

        /// <summary>
        /// Hidden from type-library browsers but still callable by DispId.
        /// </summary>
        [DispId(217)]
        int AutoID { [TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FNonBrowsable)] get; }
    }
}
