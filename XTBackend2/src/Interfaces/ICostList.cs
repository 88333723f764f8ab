/*
 * Declares the COM-visible dual interface for a read-only collection of Cost items. Early-bound
 * and late-bound clients use it to read the size, fetch one item by a variant index and iterate
 * the items.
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
    Guid("C3392FA2-CC9F-4133-8207-573B158B9E8D"),
    InterfaceType(InterfaceIsDual)]
    public interface ICostList: IEnumerable
    {
        //collection
        [DispId(201)]
        int Count { get; }

        [DispId(202)]
        Cost this[object index] {[TypeLibFunc(FDefaultCollelem)] get;}
    
        /// <summary>
        /// The new modifier hides IEnumerable.GetEnumerator so the return value can carry the
        /// marshaler that hands COM clients an IEnumVARIANT for For Each.
        /// </summary>
        [TypeLibFunc(FHidden | FNonBrowsable)]
        [return: MarshalAs(CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
