/*
 * Declares the COM-visible dual contract for one employee: login and name, personal and business
 * contact fields, wage, working hours, vacation and hours accounts, a list of substractions, and
 * an archive flag. Field changes sit alongside Edit, Post and Cancel, and actions return an
 * ErrInfo for the caller to inspect.
 */
using System;
using System.Runtime.InteropServices;
using static System.Runtime.InteropServices.ComInterfaceType;
using static System.Runtime.InteropServices.TypeLibFuncFlags;
using XTBackend2.Classes;

namespace XTBackend2.Interfaces
{
    [ComVisible(true),
    Guid("8E76F69F-56ED-4AF1-A6B6-B059A4D0CD73"),
    InterfaceType(InterfaceIsDual)]
    public interface IEmployee: IBaseObject
    {
        //methods
        [DispId(101)]
        ErrInfo Edit();

        [DispId(102)]
        ErrInfo Post();

        [DispId(103)]
        ErrInfo Cancel();

        // properties
        [DispId(201)]
        int AutoID { get; }

        [DispId(202)]
        string LoginName { get; set; }

        [DispId(203)]
        string PreName { get; set; }

        [DispId(204)]
        string SurName { get; set; }

        [DispId(205)]
        DateTime Birthdate { get; set; }

        [DispId(206)]
        string Department { get; set; }

        [DispId(207)]
        string PersonalStreet { get; set; }

        [DispId(208)]
        string PersonalPostalcode { get; set; }

        [DispId(209)]
        string PersonalPlace { get; set; }

        [DispId(210)]
        string PersonalPhone { get; set; }

        [DispId(211)]
        string PersonalMobile { get; set; }

        [DispId(212)]
        string PersonalFax { get; set; }

        [DispId(213)]
        string PersonalMail { get; set; }
        
        [DispId(214)]
        string BusinessPhone { get; set; }

        [DispId(215)]
        string BusinessFax { get; set; }

        [DispId(216)]
        string BusinessMail { get; set; }
        
        [DispId(217)]
        double WageIntern { get; set; }

        [DispId(218)]
        double HoursPerDay { get; set; }

        [DispId(219)]
        double VacationDays { get; set; }
        
        [DispId(220)]
        double VacationAccount { get; set; }

        [DispId(221)]
        double HoursAccount { get; set; }

        [DispId(222)]
        DateTime HoursDate { get; set; }

        /// <summary>
        /// This property has no setter, so AddSubstraction (DispId 226) is the member this
        /// interface offers for adding entries.
        /// </summary>
        [DispId(223)]
        SubstractionList Substractions { get; }

        //methods
        [DispId(224)]
        ErrInfo Delete();

        /// <summary>
        /// Archive (DispId 302) is read-only, so this interface changes the flag through
        /// SetArchive, which reports the result as an ErrInfo.
        /// </summary>
        [DispId(225)]
        ErrInfo SetArchive(Boolean archive);

        [DispId(226)]
        ErrInfo AddSubstraction(Substraction substraction);

        /// <summary>
        /// These members continue in the 300 range after the 200-range block. Any member added
        /// later needs a DispId not used elsewhere in this interface, because two members sharing
        /// one number would clash in the dispatch table.
        /// </summary>
        [DispId(301)]
        string Initial { get; set; }
        
        [DispId(302)]
        bool Archive { get; }

        [DispId(303)]
        string SupplierNumber { get; set; }
        
        [DispId(304)]
        string Remark { get; set; }
        
    }
}
