/*
 * Defines the dual COM interface for a session record, giving both vtable and IDispatch clients
 * fixed dispatch IDs. The IDs are grouped in ranges: edit actions (101–103), data properties
 * (201–210) and record operations (301–304).
 */
using System;
using System.Runtime.InteropServices;
using XTBackend2.Classes;
using System.Runtime.CompilerServices;

namespace XTBackend2.Interfaces
{
    [Guid("1620D7A8-E904-4C19-B023-75D0EDAE1719")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISession : IBaseObject
    {
        /// <summary>
        /// Edit, Post, Cancel, Delete and MoveTo report their outcome through a returned ErrInfo.
        /// </summary>
        [DispId(101)]
        ErrInfo Edit();
        [DispId(102)]
        ErrInfo Post();
        [DispId(103)]
        ErrInfo Cancel();

        [DispId(201)]
        int AutoID{ get; }
        [DispId(202)]
        Node Node { get; }
        [DispId(203)]
        Employee Employee { get; }
        [DispId(204)]
        DateTime Date { get; set; }
        [DispId(205)]
        DateTime StartTime { get; set; }
        [DispId(206)]
        DateTime EndTime { get; set; }
        [DispId(207)]
        double Hours { get; set; }
        [DispId(208)]
        double Pause { get; set; }
        [DispId(209)]
        string Description { get; set; }
        [DispId(210)]
        string Memo { get; set; }

        [DispId(301)]
        ErrInfo Delete();
        [DispId(302)]
        ErrInfo MoveTo(Node node);

        /// <summary>
        /// IndexerName renames the indexer from the default "Item" to UserField in metadata, so COM
        /// clients see it under that name; the object key accepts any VARIANT.
        /// </summary>
        [IndexerName("UserField")]
        [DispId(303)]
        string this[object id] { get; set; }

        [DispId(304)]
        Attachments Attachments { get; }
    }
}
