/*
 * Declares a read-only, indexed COM collection of Contact objects. The object-typed indexer is the
 * default member, so scripting clients can write contacts(0).
 */
using System.Collections;
using System.Runtime.InteropServices;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [ComVisible(true), Guid("413F81C8-3664-4AA9-BB08-FCD42D3E106F"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IContactList : IEnumerable
    {
        [DispId(201)]
        int Count { get; }

        /// <summary>
        /// get a contact by index number
        /// </summary>
        /// <param name="index">internal index, starting from 0 for the first entry</param>
        /// <returns></returns>
        [DispId(202)]
        Contact this[object index] { [TypeLibFunc(TypeLibFuncFlags.FDefaultCollelem)] get; }

        /// <summary>
        /// Redeclared with new to add marshaling. The EnumeratorToEnumVariantMarshaler turns the
        /// .NET enumerator into an IEnumVARIANT, so For Each works from COM.
        /// </summary>
        [TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FNonBrowsable)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
