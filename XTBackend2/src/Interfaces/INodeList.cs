/*
 * Declares a COM-visible dual collection of Node objects with a variant-indexed item, a count, a
 * For Each enumerator and an Add action returning ErrInfo. Unlike the other collections here, the
 * indexer takes DispId 201 and Count 202, so callers binding by number must use these ids.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using XTBackend2.Classes;
using static System.Runtime.InteropServices.ComInterfaceType;
using static System.Runtime.InteropServices.TypeLibFuncFlags;
using static System.Runtime.InteropServices.UnmanagedType;

namespace XTBackend2.Interfaces
{
    /// <summary>
    /// Contains a set of nodes.
    /// </summary>
    [ComVisible(true), Guid("511DF628-95D8-4A82-AA09-370EFDB55556"),InterfaceType(InterfaceIsDual)]
    public interface INodeList: IEnumerable
    {
        //indexer
        [DispId(201)]
        Node this[object index] {[TypeLibFunc(FDefaultCollelem)] get;}

        //properties
        [DispId(202)]
        int Count { get; }

        /// <summary>
        /// GetEnumerator is redeclared with new so its result can be marshaled to COM as an
        /// IEnumVARIANT.
        /// </summary>
        [TypeLibFunc(FHidden | FNonBrowsable)]
        [return: MarshalAs(CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        [DispId(203)]
        ErrInfo Add(Node node);
    }
}
