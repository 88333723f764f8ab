/*
 * Defines a COM interface whose only member is an enumerator, marshaled as IEnumVARIANT for COM
 * clients.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using XTBackend2.Classes;
using System.Collections;
using System.Runtime.CompilerServices;


namespace XTBackend2.Interfaces
{
    [Guid("87DD5EEA-E146-4729-B9D9-66D905E64A42")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ITestEnum
    {
        /// <summary>
        /// The member is hidden and non-browsable, so type library browsers do not list it; the
        /// interface does not inherit IEnumerable, so "new" is not needed.
        /// </summary>
        [TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FNonBrowsable)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler,
             MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();
    }
}
