/*
 * Defines the dual COM entry point. It exposes logon and logoff, initialisation through Init or
 * InitExt, the top-level collections, user field definitions with their counts, node lookup and
 * creation, and a version string.
 */
using System;
using System.Runtime.InteropServices;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [Guid("B1B10749-F129-4C63-A5AE-DD3A72A09265")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface IXT
    {
        [DispId(201)]
        ErrInfo Logon(String userName, String password);
        [DispId(202)]
        ErrInfo Logoff();
        [DispId(203)]
        Nodes Nodes { get; }
        [DispId(204)]
        ErrInfo Init();
        [DispId(205)]
        void DeInit();
        [DispId(206)]
        Customers Customers { get; }
        [DispId(207)]
        Employees Employees { get; }
        [DispId(208)]
        Contacts Contacts { get; }
        [DispId(209)]
        Hours Hours { get; }

        /// <summary>
        /// User field definitions are fetched by integer id, while NodeFieldCount and
        /// SessionFieldCount report how many of each kind exist.
        /// </summary>
        [DispId(210)]
        FieldDef NodeUserField(int id);
        [DispId(211)]
        FieldDef SessionUserField(int id);
        [DispId(212)]
        int NodeFieldCount { get; }
        [DispId(213)]
        int SessionFieldCount { get; }
        [DispId(214)]
        Groups Groups { get; }
        [DispId(215)]
        CostCategories CostCategories { get; }
        /// <summary>
        /// FRestricted, FHidden and FNonBrowsable keep this getter out of browsers and macro
        /// languages.
        /// </summary>
        [DispId(216)]
        TestEnum TestEnum { [TypeLibFunc(TypeLibFuncFlags.FRestricted | TypeLibFuncFlags.FHidden | TypeLibFuncFlags.FNonBrowsable)] get;  }
        [DispId(217)]
        AttachmentTypes AttachmentTypes { get;  }
        [DispId(218)]
        Node GetNodeForID(Int32 id);
        /// <summary>
        /// Unlike Init, this takes a host address string.
        /// </summary>
        [DispId(219)]
        ErrInfo InitExt(String hostAddress);
        [DispId(220)]
        Node CreateNode(String title);
        [DispId(221)]
        String VersionString { get; }
    }
}
