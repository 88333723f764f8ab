/*
 * Declares the COM view of a cost entry. Node and Employee are read-only, while date, category,
 * responsible person, net and gross cost, description and memo are settable. MoveTo reassigns the
 * entry to another node.
 */
using System;
using System.Runtime.InteropServices;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [ComVisible(true), Guid("A9E3B746-D232-4669-9963-2B058B7EA336"), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICost : IBaseObject
    {
        /// <summary>
        /// Edit, Post and Cancel are redeclared with new and keep the DispIds 101 to 103 used by
        /// IBaseObject.
        /// </summary>
        [DispId(101)]
        new ErrInfo Edit();

        [DispId(102)]
        new ErrInfo Post();

        [DispId(103)]
        new ErrInfo Cancel();

        [DispId(201)]
        Node Node { get; }

        [DispId(202)]
        Employee Employee { get; }

        [DispId(203)]
        DateTime Date { get; set; }

        [DispId(204)]
        CostCategory Category { get; set; }

        [DispId(205)]
        Employee Responsible { get; set; }

        [DispId(206)]
        decimal NetCost { get; set; }

        [DispId(207)]
        decimal GrossCost { get; set; }

        [DispId(208)]
        string Description { get; set; }

        [DispId(209)]
        string Memo { get; set; }

        [DispId(301)]
        ErrInfo Delete();

        [DispId(302)]
        ErrInfo MoveTo(Node node);
    }
}
