/*
 * Declares the COM view of a cost category, with a name, an Offset, a description and a memo. It
 * is edited through Edit, Post and Cancel.
 */
using System.Runtime.InteropServices;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [ComVisible(true), Guid("58E59B9F-4B3D-45DE-8193-555CEFEBC675"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICostCategory : IBaseObject
    {
        [DispId(101)]
        new ErrInfo Edit();

        [DispId(102)]
        new ErrInfo Post();

        [DispId(103)]
        new ErrInfo Cancel();

        [DispId(301)]
        string Name { get; set; }

        [DispId(302)]
        double Offset { get; set; }

        [DispId(303)]
        string Description { get; set; }

        [DispId(304)]
        string Memo { get; set; }

        /// <summary>
        /// Delete is hidden from type library browsers, while AutoID stays visible.
        /// </summary>
        [DispId(305), TypeLibFunc(TypeLibFuncFlags.FHidden)]
        ErrInfo Delete();

        [DispId(306)]
        int AutoID { get; }
    }
}
