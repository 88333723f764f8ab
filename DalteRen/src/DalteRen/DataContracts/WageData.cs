/*
 * Describes an internal and external wage pair that is valid from ValidFrom to ValidUntil, and
 * exposes that period through ITimePeriod. Validate reports an inverted period, and bounds outside
 * the shared minimum and maximum dates.
 */
namespace DalteRen.DataContracts
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel.DataAnnotations;
    using System.Runtime.Serialization;
    using CommonStrings;
    using DalteRen.TimePeriod;

    [DataContract]
    [Serializable()]
    public class WageData : IValidatableObject, ITimePeriod, ICloneable
    {
        #region IValidatableObject Member

        /// <summary>
        /// Validate ValidFrom, ValidUntil
        /// </summary>
        /// <param name="validationContext">ValidationContext</param>
        /// <returns>array with error or null</returns>
        public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
        {
            List<ValidationResult> results = new List<ValidationResult>();

            // Equal bounds pass. All three checks run, so one call can report several errors.
            if (this.ValidUntil < this.ValidFrom)
            {
                results.Add(new ValidationResult(Strings.Error_WageStartNotAfterEnd));
            }

            // SharedConst.MINDATE and MAXDATE set the outer range that a wage period may cover.
            if (this.ValidFrom < SharedConst.MINDATE)
            {
                results.Add(new ValidationResult(Strings.Error_WageInvalidStart));
            }

            if (this.ValidUntil > SharedConst.MAXDATE)
            {
                results.Add(new ValidationResult(Strings.Error_WageInvalidEnd));
            }

            return results;
        }
        #endregion

        [DataMember]
        public int AutoID { get; set; }
        /// <summary>
        /// Wage
        /// </summary>
        [DataMember]
        public decimal? WageIntern { get; set; }

        /// <summary>
        /// Cost
        /// </summary>
        [DataMember]
        public decimal? WageExtern { get; set; }

        [DataMember]
        public DateTime ValidFrom { get; set; }

        [DataMember]
        public DateTime ValidUntil { get; set; }

        public WageData Clone()
        {
            WageData ret = new WageData();
            InterfaceTools.CloneForType(this, ret);
            return ret;
        }

        /// <summary>
        /// This is reachable only through an ICloneable reference, since it is implemented
        /// explicitly. It copies with MemberwiseClone, not through CloneForType as the public Clone
        /// does.
        /// </summary>
        object ICloneable.Clone()
        {
            return this.MemberwiseClone();
        }

    }
}
