/*
 * Declares the COM-visible dual view of one employee's hours on one date, the type IHours.GetDay
 * returns. It holds debit, credit, vacation, illness and special hours plus a remark, and its Date
 * and Employee are read-only.
 */
using System;
using System.Runtime.InteropServices;
using static System.Runtime.InteropServices.ComInterfaceType;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [ComVisible(true),
    Guid("78DC133E-EFA6-4C68-B7B8-B9D1844AAE0C"),
    InterfaceType(InterfaceIsDual)]
    public interface IHoursDay
    {
        [DispId(201)]
        DateTime Date { get; }

        [DispId(202)]
        Employee Employee { get; }

        [DispId(203)]
        double DebitHours { get; set; }

        /// <summary>
        /// CreditHours has no setter, unlike the other hour values of the day.
        /// </summary>
        [DispId(204)]
        double CreditHours { get; }

        [DispId(205)]
        double VacationHours{ get; set; }

        [DispId(206)]
        double IllHours { get; set; }

        [DispId(207)]
        double SpecialHours { get; set; }

        [DispId(208)]
        string Remark { get; set; }
    }
}
