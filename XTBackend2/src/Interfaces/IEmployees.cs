/*
 * Extends IEmployeeList with the Boolean flags ShowActual and ShowArchive and with an AddEmployee
 * action that returns an ErrInfo. It also restates the collection members under the same DispIds.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using static System.Runtime.InteropServices.ComInterfaceType;
using static System.Runtime.InteropServices.TypeLibFuncFlags;
using static System.Runtime.InteropServices.UnmanagedType;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [ComVisible(true),
    Guid("F5FAD782-FC4D-4560-880F-4DBF78423573"),
    InterfaceType(InterfaceIsDual)]
    public interface IEmployees: IEmployeeList
    {
        [DispId(301)]
        Boolean ShowActual { get; set; }

        [DispId(302)]
        Boolean ShowArchive { get; set; }   

        [DispId(303)]
        ErrInfo AddEmployee(Employee employee);

        //collection
        [DispId(201)]
        new int Count { get; }

        /// <summary>
        /// A COM interface exported from .NET does not include the members of its base .NET
        /// interface. Count, the indexer and GetEnumerator are therefore redeclared with new and
        /// identical DispIds, so they stay reachable through IEmployees.
        /// </summary>
        [DispId(202)]
        new Employee this[object index] {[TypeLibFunc(FDefaultCollelem)] get;}

        [TypeLibFunc(FHidden | FNonBrowsable)]
        [return: MarshalAs(CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();
    }
}
