/*
 * Defines a dual COM interface for a dated entry with hours, description and memo, using fixed
 * dispatch IDs.
 */
using System;
using System.Runtime.InteropServices;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [Guid("F8E83F0E-BF70-41B5-BD96-7EBE1F8F16CA")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    public interface ISubstraction
    {
        [DispId(201)]
        DateTime Date { get; set; }
        [DispId(202)]
        double Hours { get; set; }
        [DispId(203)]
        string Description { get; set; }
        [DispId(204)]
        string Memo { get; set; }
    }
}
