using System.Collections;
using System.Runtime.InteropServices;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    /// <summary>
    /// The parameter is named costCategory but takes an AttachmentType.
    /// </summary>
    [ComVisible(true), Guid("F1F09305-CD00-4216-AE02-CD598CD26628"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAttachmentTypes : IEnumerable
    {
        #region methods
        /// <summary>
        /// adds an existing attachment type to a node
        /// </summary>
        /// <param name="costCategory">attachment type to be added</param>
        [DispId(203)]
        ErrInfo AddCategory(AttachmentType costCategory);

        /// <summary>
        /// removes an attachment type from a node
        /// </summary>
        /// <param name="costCategory">attachment type to be removed</param>
        [DispId(204)]
        ErrInfo DeleteCategory(AttachmentType costCategory);
        #endregion methods

        /// <summary>
        /// DispIds 201 and 202 match the other collection interfaces.
        /// </summary>
        [DispId(201)]
        int Count { get; }

        /// <summary>
        /// get an object by index number
        /// </summary>
        /// <param name="index">internal index, starting from 0 for the first entry</param>
        /// <returns></returns>
        [DispId(202)]
        AttachmentType this[object index] { [TypeLibFunc(TypeLibFuncFlags.FDefaultCollelem)] get; }

        /// <summary>
        /// Gives COM For Each support through IEnumVARIANT.
        /// </summary>
        [TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FNonBrowsable)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

    }
}
