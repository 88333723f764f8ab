/*
 * Declares a read-only, indexed COM collection of Attachment objects. The indexer takes an object
 * so scripting clients can pass any variant, and FDefaultCollelem makes it the default member, so
 * list(0) works.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [ComVisible(true), Guid("ECD8F13F-E4A4-44A1-AC69-9592743ABE6D"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAttachmentList : IEnumerable
    {
        [DispId(201)]
        int Count { get; }

        /// <summary>
        /// get a node by index number
        /// </summary>
        /// <param name="index">internal index, starting from 0 for the first entry</param>
        /// <returns></returns>
        [DispId(202)]
        Attachment this[object index] { [TypeLibFunc(TypeLibFuncFlags.FDefaultCollelem)] get; }

        /// <summary>
        /// GetEnumerator is redeclared with new so that it can carry these attributes. The custom
        /// marshaler hands COM clients an IEnumVARIANT, which For Each loops use.
        /// </summary>
        [TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FNonBrowsable)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
