/*
 * Declares the COM view of an attachment type: name, description, memo and suffixes, with Edit,
 * Post and Cancel for changes.
 */
using System.Runtime.InteropServices;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [ComVisible(true), Guid("83A08499-D32B-4A6B-9DCA-9D26180D79C4"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAttachmentType : IBaseObject
    {
        /// <summary>
        /// Edit, Post and Cancel are redeclared with new and keep IBaseObject's DispIds 101 to 103.
        /// </summary>
        [DispId(101)]
        new ErrInfo Edit();

        [DispId(102)]
        new ErrInfo Post();

        [DispId(103)]
        new ErrInfo Cancel();

        [DispId(201)]
        string Name { get; set; }

        [DispId(202)]
        string Description { get; set; }

        [DispId(301)]
        string Memo { get; set; }

        [DispId(302)]
        string Suffixes { get; set; }

        /// <summary>
        /// Delete and GetID are hidden from type library browsers but can still be called.
        /// </summary>
        [DispId(303), TypeLibFunc(TypeLibFuncFlags.FHidden)]
        ErrInfo Delete();

        [DispId(304), TypeLibFunc(TypeLibFuncFlags.FHidden)]
        int GetID();
    }
}
