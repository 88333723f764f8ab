using System.Collections;
using System.Runtime.InteropServices;
using XTBackend2.Classes;
using static System.Runtime.InteropServices.TypeLibFuncFlags;
using static System.Runtime.InteropServices.UnmanagedType;

namespace XTBackend2.Interfaces
{
    /// <summary>
    /// A set of nodes found by a search; the INodeList members are redeclared to keep their DispIds on this dual interface.
    /// </summary>
    [ComVisible(true), Guid("3F0B6B52-7C1E-4E4B-9D55-2A4C8E61B0D7"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface INodeSelection : INodeList
    {
        [DispId(201)]
        new Node this[object index] { [TypeLibFunc(FDefaultCollelem)] get; }

        [DispId(202)]
        new int Count { get; }

        [TypeLibFunc(FHidden | FNonBrowsable)]
        [return: MarshalAs(CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        new IEnumerator GetEnumerator();

        [DispId(203)]
        new ErrInfo Add(Node node);
    }
}
