/*
 * Declares the COM-visible dual collection of Group objects. It offers a count, a variant-indexed
 * item, a For Each enumerator, and AddGroup and DeleteGroup actions that report results through
 * ErrInfo.
 */
using System.Collections;
using System.Runtime.InteropServices;
using static System.Runtime.InteropServices.ComInterfaceType;
using static System.Runtime.InteropServices.TypeLibFuncFlags;
using static System.Runtime.InteropServices.UnmanagedType;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [ComVisible(true),
        Guid("D167B1B3-666D-4A64-9E09-5F936EF442B3"),
        InterfaceType(InterfaceIsDual)]
    public interface IGroups: IEnumerable
    {
        //collection
        [DispId(201)]
        int Count { get; }

        /// <summary>
        /// The index is typed object so a COM caller can pass whatever VARIANT it holds; the getter
        /// is flagged as the default collection element.
        /// </summary>
        [DispId(202)]
        Group this[object index] {[TypeLibFunc(FDefaultCollelem)] get;}
        
        [TypeLibFunc(FHidden | FNonBrowsable)]
        [return: MarshalAs(CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        [DispId(203)]
        ErrInfo AddGroup(Group group);

        [DispId(204)]
        ErrInfo DeleteGroup(Group group);
    }
}
