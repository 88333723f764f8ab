/*
 * Declares a COM-visible dual, read-only collection of Employee objects with a count, a
 * variant-indexed item and a For Each enumerator. IEmployees extends it with two flags and
 * AddEmployee.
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
    Guid("D9B4F9CF-BFA6-40D7-A893-053E0BB12C40"),
    InterfaceType(InterfaceIsDual)]
    
    public interface IEmployeeList: IEnumerable
    {
        //collection
        [DispId(201)]
        int Count { get; }

        [DispId(202)]
        Employee this[object index] {[TypeLibFunc(FDefaultCollelem)] get;}
    
        /// <summary>
        /// The new modifier hides IEnumerable.GetEnumerator so the return can carry the marshaler
        /// that hands COM an IEnumVARIANT.
        /// </summary>
        [TypeLibFunc(FHidden | FNonBrowsable)]
        [return: MarshalAs(CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
