/*
 * Declares the COM-visible dual collection of Customer objects: a count, an item fetched by a
 * variant index, a For Each enumerator, and AddCustomer, which reports its outcome through an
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
    Guid("BC336BEC-3710-4CB3-A1AA-87E5D350E9EF"),
    InterfaceType(InterfaceIsDual)]
    public interface ICustomers: IEnumerable
    {
        //collection
        [DispId(201)]
        int Count { get; }

        /// <summary>
        /// The index is typed object so a COM caller can pass any VARIANT it holds. The getter is
        /// flagged as the default collection element in the type library.
        /// </summary>
        [DispId(202)]
        Customer this[object index] {[TypeLibFunc(FDefaultCollelem)] get;}
    
        [TypeLibFunc(FHidden | FNonBrowsable)]
        [return: MarshalAs(CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        [DispId(203)]
        ErrInfo AddCustomer(Customer customer);

    }
}
