/*
 * Defines the COM-visible read-only collection of Substraction items, exposing Count, an indexer
 * and an enumerator.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using XTBackend2.Classes;
using System.Collections;
using System.Runtime.CompilerServices;

namespace XTBackend2.Interfaces
{
    [Guid("48C2DA02-5FCE-46A3-8552-D81553F95954")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISubstractionList : IEnumerable
    {
        [DispId(201)]
        int Count { get; }

        /// <summary>
        /// FDefaultCollelem flags this getter as the default collection element accessor for COM
        /// clients.
        /// </summary>
        [DispId(202)]
        Substraction this[object index] { [TypeLibFunc(TypeLibFuncFlags.FDefaultCollelem)] get; }

        /// <summary>
        /// The custom marshaler wraps the IEnumerator as IEnumVARIANT for COM enumeration; "new"
        /// hides IEnumerable.GetEnumerator so the attribute applies.
        /// </summary>
        [TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FNonBrowsable)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler,
             MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
