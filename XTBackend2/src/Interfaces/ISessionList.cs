/*
 * Defines the COM-visible read-only collection of sessions, exposing Count, an indexer and an
 * enumerator.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [Guid("B8AC0F23-589B-48C3-812E-1149917241FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISessionList : IEnumerable
    {
        [DispId(201)]
        int Count { get; }

        /// <summary>
        /// FDefaultCollelem flags this getter as the collection's default element accessor for COM
        /// clients.
        /// </summary>
        [DispId(202)]
        Session this[object index] { [TypeLibFunc(TypeLibFuncFlags.FDefaultCollelem)] get; }

        /// <summary>
        /// The custom marshaler turns the .NET IEnumerator into an IEnumVARIANT so For Each works
        /// from COM; "new" hides IEnumerable.GetEnumerator so the attribute can be attached.
        /// </summary>
        [TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FNonBrowsable)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler,
             MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
