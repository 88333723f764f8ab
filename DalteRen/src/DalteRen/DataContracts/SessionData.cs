/*
 * Carries one recorded work session across the service boundary: its date, start and end, worked
 * hours and pause, texts, wages, and links to an employee, package and customer. Validate checks
 * these values against each other and returns every problem found as a list, without changing the
 * object. The attributes on the properties add required and character-pattern rules. Clone copies
 * the session into a new instance through InterfaceTools.CloneForType.
 */
namespace DalteRen.DataContracts
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using CommonStrings;

    /// <summary>
    /// Transfer capable class representing one session.
    /// </summary>
    [DataContract]
    [Serializable]
    public class SessionData : IValidatableObject
    {
        #region IValidatableObject Member

        /// <summary>
        /// Validates object for plausibility.
        /// </summary>
        /// <param name="validationContext">ValidationContext</param>
        /// <returns>A list of validation errors or null</returns>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            var results = new List<ValidationResult>();

            // The date must be set. A start or end whose date part differs from Date fails, unless
            // that date part is the default one, so times carried without a date pass. Example: a
            // start at 08:00 on the session's day passes, while a start on the next day fails.
            if (this.Date == new DateTime() ||
                (this.StartTime.Date != this.Date.Date && this.StartTime.Date != new DateTime()) ||
                (this.EndTime.Date != this.Date.Date && this.EndTime.Date != new DateTime()))
            {
                results.Add(new ValidationResult(Strings.Error_SessionInvalidDate));
            }

            // The end must be strictly after the start, so two unset times are equal and fail
            // here.
            if (this.EndTime <= this.StartTime)
            {
                results.Add(new ValidationResult(Strings.Error_SessionInvalidTimestamps));
            }

            if (this.Pause < decimal.Zero)
            {
                results.Add(new ValidationResult(Strings.Error_SessionInvalidPause));
            }

            // Hours and pause together may not exceed 24; for example, 20 hours with a 5 hour
            // pause fails.
            if (this.Hours < decimal.Zero || (this.Hours + this.Pause) > 24)
            {
                results.Add(new ValidationResult(Strings.Error_SessionInvalidDuration));
            }

            // Compares the span from start to end, in hours, with hours plus pause using tolerance
            // 0.001, and reports the same duration error as above when CompareFloat returns 1.
            // Example: 08:00 to 12:00 gives 4, which matches 3.5 hours plus a 0.5 pause.
            if (InterfaceTools.CompareFloat(((decimal)(this.EndTime - this.StartTime).TotalHours), this.Hours + this.Pause, 0.001m) == 1)
            {
                results.Add(new ValidationResult(Strings.Error_SessionInvalidDuration));
            }

            // Zero passes; only negative IDs are rejected.
            if (this.EmployeeID < 0)
            {
                results.Add(new ValidationResult(Strings.Error_InvalidEmployee));
            }

            if (!InterfaceTools.IsDescriptionValid(this.Description))
            {
                results.Add(new ValidationResult(Strings.Caption_Description + ": " + Strings.Error_InvalidChar + "(" + InterfaceTools.GetInvalidDescriptionChars(this.Description) + ")", new string[] { Strings.Caption_Description }));
            }

            if (!InterfaceTools.IsMemoValid(this.Memo))
            {
                results.Add(new ValidationResult(Strings.Caption_Memo + ": " + Strings.Error_InvalidChar + "(" + InterfaceTools.GetInvalidDescriptionChars(this.Memo) + ")", new string[] { Strings.Caption_Memo }));
            }

            // A list is always returned, empty when every check passes.
            return results;
        }
        #endregion

        [DataMember]
        public int AutoID { get; set; }

        /// <summary>
        /// Date of the session
        /// </summary>
        [DataMember][Required]
        public DateTime Date { get; set; }

        /// <summary>
        /// When did the session have started
        /// </summary>
        [DataMember][Required]
        public DateTime StartTime { get; set; }

        /// <summary>
        /// When was the session finished
        /// </summary>
        [DataMember][Required]
        public DateTime EndTime { get; set; }

        /// <summary>
        /// How many times did the user worked
        /// </summary>
        [DataMember][Required]
        public decimal Hours { get; set; }

        /// <summary>
        /// How long did the user do a break?
        /// </summary>
        [DataMember][Required]
        public decimal Pause { get; set; }

        /// <summary>
        /// What did the user done?
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "Caption_Description")]
        [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "Error_SessionMissingDescription")]
        [RegularExpression("^[\\w_\\-?!, _/'§&(){}#:;+<>|*€%'^$=\"\\[\\]\\x20-\\x7F\\0.]*$", ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "Error_InvalidName")]
        public string Description { get; set; }


        /// <summary>
        /// Unlike Description, the memo may be empty, and its pattern also admits tab, carriage
        /// return and line feed, so multi-line text passes.
        /// </summary>
        [DataMember]
        [Display(ResourceType = typeof(Strings), Name = "Caption_Memo")]
        [Required(ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "Error_FieldRequired", AllowEmptyStrings = true)]
        [RegularExpression("^[\\w_\\-?!, _/'§&(){}#:;+<>|*€%'$=^\"\\[\\]\\x20-\\x7F\\t\\r\\n\\0.]*$", ErrorMessageResourceType = typeof(Strings), ErrorMessageResourceName = "Error_InvalidMemo")]
        public string Memo { get; set; } = string.Empty;

        /// <summary>
        /// Payment (as a package created)
        /// </summary>
        [DataMember]
        public decimal? WageIntern { get; set; }

        /// <summary>
        /// Cost (for the customer when package billed)
        /// </summary>
        [DataMember]
        public decimal? WageExtern { get; set; }

        /// <summary>
        /// ID of the one who worked
        /// </summary>
        [DataMember]
        public int EmployeeID { get; set; }

        /// <summary>
        /// Nothing in this class keeps this object in step with EmployeeID; both travel as they
        /// were set.
        /// </summary>
        [DataMember]
        public EmployeeData EmployeeData { get; set; }

        [DataMember]
        public string CannotEditReason { get; set; }

        [DataMember]
        public int PackageID { get; set; }

        [DataMember]
        public string PackagePath { get; set; }

        [DataMember]
        public short PackageProgress { get; set; }

        [DataMember]
        public int CustomerID { get; set; }

        [DataMember]
        public string CustomerName { get; set; }

        /// <summary>
        /// Creates a complete copy of this session.
        /// </summary>
        public SessionData Clone()
        {
            // Fills a new instance through InterfaceTools.CloneForType rather than
            // MemberwiseClone.
            SessionData ret = new SessionData();
            InterfaceTools.CloneForType(this, ret);
            return ret;
        }
    }
}
