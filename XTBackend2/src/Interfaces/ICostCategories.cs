using System.Collections;
using System.Runtime.InteropServices;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    /// <summary>
    /// Count and the indexer keep DispIds 201 and 202, as in the other collections.
    /// </summary>
    [ComVisible(true), Guid("58AFC531-8512-4891-8B7C-2BBFA58E9C48"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICostCategories : IEnumerable
    {
        [DispId(201)]
        int Count { get; }

        /// <summary>
        /// get an object by index number
        /// </summary>
        /// <param name="index">internal index, starting from 0 for the first entry</param>
        /// <returns></returns>
        [DispId(202)]
        CostCategory this[object index] { [TypeLibFunc(TypeLibFuncFlags.FDefaultCollelem)] get; }

        /// <summary>
        /// Gives COM For Each support through IEnumVARIANT.
        /// </summary>
        [TypeLibFunc(TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FNonBrowsable)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        /// <summary>
        /// adds an existing cost category to a node
        /// </summary>
        /// <param name="costCategory">cost category to be added</param>
        [DispId(203)]
        ErrInfo AddCategory(CostCategory costCategory);

        /// <summary>
        /// removes a cost category from a node
        /// </summary>
        /// <param name="costCategory">cost category to be removed</param>
        [DispId(204)]
        ErrInfo DeleteCategory(CostCategory costCategory);
    }
}
