/*
 * Declares a COM-visible dual service keyed by employee id. GetDay returns the HoursDay for one
 * date, while SetVacation, with its half-day flag, and SetIllness take a start and end date and
 * return an ErrInfo.
 */
using System;
using System.Runtime.InteropServices;
using static System.Runtime.InteropServices.ComInterfaceType;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [ComVisible(true),
   Guid("214F6BA5-5142-4547-9CDD-4757CB60D256"),
   InterfaceType(InterfaceIsDual)]
    public interface IHours
    {
        [DispId(201)]
        HoursDay GetDay(DateTime date, int employeeId);

        [DispId(202)]
        ErrInfo SetVacation(int employeeId, DateTime startDate, DateTime endDate, Boolean halfday);

        [DispId(203)]
        ErrInfo SetIllness(int employeeId, DateTime startDate, DateTime endDate);
    }
}
