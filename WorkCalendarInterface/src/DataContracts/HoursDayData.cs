/*
 * Holds one employee's hour figures for one date, split into debit, credit, vacation, ill and
 * special hours, plus a remark. GetMonthHours returns a collection of these, and SaveDay takes one
 * back.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Runtime.Serialization;

namespace WorkCalendarInterface.DataContracts
{
    [DataContract]
    public class HoursDayData
    {
        [DataMember]
        public int AutoID { get; set; }
        [DataMember]
        public DateTime Date { get; set; }
        [DataMember]
        public int EmployeeID { get; set; }
        [DataMember]
        public decimal DebitHours { get; set; }
        [DataMember]
        public decimal CreditHours { get; set; }
        [DataMember]
        public decimal VacationHours { get; set; }
        [DataMember]
        public decimal IllHours { get; set; }
        [DataMember]
        public decimal SpecialHours { get; set; }
        /// <summary>
        /// The remark gets a localized caption and a regular-expression check that reports failures
        /// with a localized error text.
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(CommonStrings.Strings), Name = "Caption_Remark")]
        [RegularExpression(@"^[\w_\-?!, _/'§&(){}#:;+<>|*€%'$=^""\[\]\x20-\x7F\t\r\n\0.]*$", ErrorMessageResourceType = typeof(CommonStrings.Strings), ErrorMessageResourceName = "Error_InvalidMemo")]
        public string Remark { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field, and each one is a value type or an immutable string,
        /// so the copy can be edited without changing the original.
        /// </summary>
        public HoursDayData Clone()
        {
            return this.MemberwiseClone() as HoursDayData;
        }
    }
}
